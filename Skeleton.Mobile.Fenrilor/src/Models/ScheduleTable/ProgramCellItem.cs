/*
 * Schedule-table cell for one festival programme item, either a screening or a public event. The
 * constructor fixes the cell's time span, using the supplied fake start or end when given. It then
 * fills ColorTags from the sections or categories the item belongs to. BelongsToY decides which
 * venue row or day row the cell sits in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Models.ScheduleTable
{
    class ProgramCellItem : AbsScheduleItem
    {
        private readonly List<Section> sections;
        private readonly List<Category> categories;
        public ProgramCellItem(IFestivalProgramItem item, List<Section> sections, List<Category> categories, DateTime? fakeStart, DateTime? fakeEnd, bool isYesterdayStart = false, bool isTomorrowEnd = false)
        {
            Model = item;
            this.sections = sections;
            this.categories = categories;
            // Fake bounds let the caller clip an item. Without a fake end, the end is Start plus
            // the duration: 20:00 plus 95 minutes gives 21:35.
            StartTime = fakeStart ?? Model.Start;
            EndTime = fakeEnd ?? Model.Start.AddMinutes(Model.DurationMinutes);
            DisplayName = Model.Title;
            // Uses the model's real start, not StartTime, so the label keeps the true time even
            // when the cell is clipped.
            Description = Model.Start.ToString(StringExtensions.LocalizeResx("Common_TimeFormat")) ?? "";
            IsYesterdayStart = isYesterdayStart;
            IsTomorrowEnd = isTomorrowEnd;
            LoadFilterColors();
        }

        private void LoadFilterColors()
        {
            // Screenings are coloured by section ids and public events by category names. Other
            // models, and null or empty lists, leave ColorTags unset.
            if (Model is Screening screening && screening.Event.SectionIds is { Count: > 0 } sectionIds)
            {
                ColorTags = new Color[sectionIds.Count];
                // Sorts the model's own list in place, giving a fixed colour order. The array is
                // sized to the full count, but only the first five slots are filled, and slots
                // with no matching section keep the default Color.
                sectionIds.Sort((x, y) => x.CompareTo(y));
                int resultingLength = Math.Min(5, sectionIds.Count);
                for (int i = 0; i < resultingLength; i++)
                {
                    Section section = sections.FirstOrDefault(a => a.Id == sectionIds[i]);
                    if (section != null)
                    {
                        ColorTags[i] = section.Color.GetColorFromPortableColor();
                    }
                }
            }
            else if (Model is PublicEvent publicEvent && publicEvent.Categories is { Count: > 0 } categoryNames)
            {
                ColorTags = new Color[categoryNames.Count];
                categoryNames.Sort();
                int resultingLength = Math.Min(5, categoryNames.Count);
                for (int i = 0; i < resultingLength; i++)
                {
                    // Categories are matched by display name rather than by id.
                    Category category = categories.FirstOrDefault(a => a.DisplayName == categoryNames[i]);
                    if (category != null)
                    {
                        ColorTags[i] = category.Color.GetColorFromPortableColor();
                    }
                }
            }
        }

        public override bool BelongsToY(IAxisItem axisItem)
        {
            if (axisItem is VenueAxisItem venueAxisItem && Model?.VenueModel?.Id == venueAxisItem.Id)
            {
                return true;
            }
            else if (axisItem is DateAxisItem dateAxisItem && (StartTime.Hour < HourMidnightShift ? StartTime.AddDays(-1).Day : StartTime.Day) == dateAxisItem.Start?.Day)
            {
                return true;
            }

            return false;
        }

        public override string DisplayName { get; }
        public override string Description { get; }
        public override IAxisItem StartXItem { get; set; }
        public override IAxisItem EndXItem { get; set; }
        public IFestivalProgramItem Model { get; private set; }
        public override DateTime StartTime { get; }
        public override DateTime EndTime { get; }
        public override bool IsYesterdayStart { get; }
        public override bool IsTomorrowEnd { get; }

        public override Color[] ColorTags { get; protected set; }
        public override string Icon { get; protected set; }
    }
}
