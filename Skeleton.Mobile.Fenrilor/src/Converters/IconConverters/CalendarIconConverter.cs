using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.IconConverters
{
    /// <summary>
    /// Toolbar icon of an item in my schedule (remove) or not in it (add).
    /// </summary>
    public class CalendarIconConverter : BoolToIconConverter
    {
        protected override string NoActiveIcon => "calendar_add_icon.png";
        protected override string ActiveIcon => "calendar_remove_icon.png";
    }
}
