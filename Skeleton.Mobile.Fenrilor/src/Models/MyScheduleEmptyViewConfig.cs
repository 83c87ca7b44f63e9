/*
 * Settings for an empty schedule view covering two tiles, festival program and public events: for
 * each tile, the font family, icon and title of its menu entry, plus whether the tile is shown.
 */
namespace Skeleton.Mobile.Fenrilor.Models
{
    public class MyScheduleEmptyViewConfig
    {
        public string FestivalProgramMenuItemFontFamily { get; set; }
        public string FestivalProgramMenuItemIcon { get; set; }
        public string FestivalProgramMenuItemTitle { get; set; }
        public bool IsFestivalProgramTileVisible { get; set; }

        public string PublicEventsMenuItemFontFamily { get; set; }
        public string PublicEventsMenuItemIcon { get; set; }
        public string PublicEventsMenuItemTitle { get; set; }
        public bool IsPublicEventsTileVisible { get; set; }
    }
}
