/*
 * Adapts a screening into a schedule table cell. It supplies the times, title, time text, axis
 * matching and section color tags that the cell's base type exposes. The constructor fixes every
 * value except ColorTags, which LoadSectionColors fills in asynchronously after the constructor
 * has returned. BelongsToY decides which row the cell goes in, either a venue row or a day row,
 * depending on the kind of axis item it is given.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Tools;
using System;

namespace Skeleton.Mobile.Fenrilor.Models.ScheduleTable
{
    class ScreeningCellItem : AbsScheduleItem
    {
        public ScreeningCellItem(Screening screening, DateTime? fakeStart, DateTime? fakeEnd, bool isYesterdayStart = false, bool isTomorrowEnd = false)
        {
            Model = screening;

            // Passed start and end times replace the screening's own times, so a cell can show
            // only part of a screening. Without an override, the end is the start plus the
            // duration: a 20:00 start with 90 minutes gives 21:30. The Description always formats
            // Model.Start, so an overridden start does not change the text.
            StartTime = fakeStart ?? Model.Start;
            EndTime = fakeEnd ?? Model.Start.AddMinutes(Model.DurationMinutes);

            DisplayName = Model.Event.MainTitle;
            Description = Model.Start.ToString("Common_TimeFormat".LocalizeResx()) ?? "";

            IsYesterdayStart = isYesterdayStart;
            IsTomorrowEnd = isTomorrowEnd;

            LoadSectionColors();
        }
        
        /// <summary>
        /// This is async void and is started from the constructor without being awaited. ColorTags
        /// therefore begins as null or partly filled, and entries appear one by one as each color
        /// lookup finishes.
        /// </summary>
        async void LoadSectionColors()
        {
            var sectionIds = Model.Event.SectionIds;
            if (sectionIds?.Count > 0)
            {
                // The array has one slot per section, but only the first five are filled. With 8
                // sections, slots 5 to 7 keep the default Color value.
                ColorTags = new Xamarin.Forms.Color[sectionIds.Count];

                // This sorts the event's own SectionIds list in place, not a copy. For example,
                // [7, 2, 5] becomes [2, 5, 7], and the colors follow ascending section id.
                sectionIds.Sort((x, y) => x.CompareTo(y));

                var sectionMaxCount = Math.Min(5, sectionIds.Count);
                for (int i = 0; i < sectionMaxCount; i++)
                {
                    ColorTags[i] = await SectionColorFactory.GetColor(sectionIds[i]);
                }
            }
        }

        public override bool BelongsToY(IAxisItem axisItem)
        {
            bool belongs = false;

            // Only venue and date axis items can match. Any other axis item leaves belongs as
            // false.
            if (axisItem is VenueAxisItem venueItem)
            {
                belongs = Model?.VenueModel?.Id == venueItem.Id;
            }
            else if (axisItem is DateAxisItem dateItem)
            {
                // Before HourMidnightShift the cell counts as the previous day; only the day of the
                // month is compared, so dates a month apart match.
                belongs = dateItem.Start?.Day == (StartTime.Hour < HourMidnightShift ? StartTime.AddDays(-1).Day : StartTime.Day);
            }

            return belongs;
        }

        public override string DisplayName { get; }

        public override string Description { get; }

        public override IAxisItem StartXItem{ get; set; }

        public override IAxisItem EndXItem { get; set; }

        public Screening Model { get; private set; }

        public override DateTime StartTime { get; }

        public override DateTime EndTime { get; }
        
        public override bool IsYesterdayStart { get; }

        public override bool IsTomorrowEnd { get; }

        public override Xamarin.Forms.Color[] ColorTags { get; protected set; }

        public override string Icon { get; protected set; }
    }
}
