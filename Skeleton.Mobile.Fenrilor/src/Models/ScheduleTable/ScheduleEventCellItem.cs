/*
 * Schedule-table cell for a personal schedule entry that wraps an item view model. The constructor
 * takes the span from fake bounds, or from the model's OrderDate and duration. It picks an icon
 * from the model's concrete type. Title and description are read from the model on each access,
 * and placement is by day row only.
 */
using System;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Models.ScheduleTable
{
    class ScheduleEventCellItem : AbsScheduleItem
    {
        public ScheduleEventCellItem(IScheduleItemViewModel model, DateTime? fakeStart, DateTime? fakeEnd, bool isYesterdayStart = false, bool isTomorrowEnd = false)
        {
            Model = model;
            StartTime = fakeStart ?? Model.OrderDate;
            // A null duration counts as zero, so such an item ends at the moment it starts.
            EndTime = fakeEnd ?? Model.OrderDate.AddMinutes(Model.DurationMinutes ?? 0);
            IsYesterdayStart = isYesterdayStart;
            IsTomorrowEnd = isTomorrowEnd;
            Icon = GetIcon(model);
        }

        private string GetIcon(IScheduleItemViewModel model)
        {
            // The checks run in order and the first matching type wins. A model of none of these
            // types gets a null icon.
            if (model is AbsMyProgramItemViewModel)
            {
                return filmIcon;
            }

            if (model is MyEventItemViewModel)
            {
                return myEventIcon;
            }

            if (model is HotelStayItemViewModel)
            {
                return hotelIcon;
            }

            if (model is TravelItemViewModel)
            {
                return travelIcon;
            }

            if (model is TransferItemViewModel)
            {
                return transferIcon;
            }
            
            if (model is MeetingItemViewModel)
            {
                return meetingIcon;
            }
            
            if (model is PublicEventItemViewModel)
            {
                return publicEventIcon;
            }

            return null;
        }

        /// <summary>
        /// Unlike ProgramCellItem there is no venue check, so this cell never matches a venue row.
        /// A start hour below HourMidnightShift places the cell in the previous day's row.
        /// </summary>
        public override bool BelongsToY(IAxisItem axisItem)
        {
            if (axisItem is DateAxisItem dateAxisItem && (StartTime.Hour < HourMidnightShift ? StartTime.AddDays(-1).Day : StartTime.Day) == dateAxisItem.Start?.Day)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read through Model on each access, so assigning a new Model changes the text shown.
        /// </summary>
        public override string DisplayName => Model.NotificationTitle;
        public override string Description => Model.NotificationMessage;
        public override IAxisItem StartXItem { get; set; }
        public override IAxisItem EndXItem { get; set; }
        public override DateTime StartTime { get; }
        public override DateTime EndTime { get; }
        public override bool IsYesterdayStart { get; }
        public override bool IsTomorrowEnd { get; }

        public IScheduleItemViewModel Model { get; set; }

        public override Color[] ColorTags { get; protected set; }
        public override string Icon { get; protected set; }
    }
}
