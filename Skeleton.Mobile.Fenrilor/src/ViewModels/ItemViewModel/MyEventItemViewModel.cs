/*
 * Presents a user-created event as a schedule entry. It supplies name, venue, from/to text, a
 * combined date range, notification text, ordering by start time and a length in minutes. IsBought
 * and the ticketing, calendar, delete and navigation visibility flags are all fixed to false.
 * IsInMySchedule reads and writes straight through to the model, and IsOverlapping combines it
 * with CouldOverlap. Instances come only from the static factory, because the constructor is
 * private. OpenDetail hands this view model itself to the detail page.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    public class MyEventItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        #region Fields

        /// <summary>
        /// Resolved once by the static initializer and shared by every instance.
        /// </summary>
        private static string DateFormat = "Common_DateTimeFormat".LocalizeResx();
        #endregion

        #region Props
        private bool couldOverlap;
        public bool IsUpcoming { get; }
        public int Id { get; }
        public ScheduleItemType Type => ScheduleItemType.Event;


        public string NotificationTitle => string.IsNullOrEmpty(model.Name) ? "Notification_EventTitle".LocalizeResx() : model.Name;

        public string NotificationMessage => $"{model.Start.ToString("Common_TimeFormat".LocalizeResx())}, {model.Venue}";

        public string Name => model.Name;

        public string Venue => model.Venue;

        public MyEvent MyEvent => model;

        public string FromFormatted => $"{"EventItem_From".LocalizeResx()} {model.Start.ToString(DateFormat)}";

        public string ToFormatted => $"{"EventItem_To".LocalizeResx()} {model.End.ToString(DateFormat)}";
        public bool IsBought => false;

        public bool IsNotBought => !IsBought;

        public bool HasTicketing => false;

        public bool IsCalendarVisible => false;

        public bool IsDeleteVisible => false;

        public bool IsTicketingVisible => false;

        public bool IsNaviagtionVisible => false;

        public DateTime OrderDate => model.Start;

        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// DateTime.MinValue marks an unset bound. With both bounds set, the result is "start -
        /// end". With only one set, that one is formatted alone. With neither set, the result is an
        /// empty string.
        /// </summary>
        public string Date
        {
            get
            {
                if (model.Start != DateTime.MinValue && model.End != DateTime.MinValue)
                    return model.Start.ToString(DateFormat) + " - " + model.End.ToString(DateFormat);
                else if (model.Start != DateTime.MinValue)
                    return model.Start.ToString(DateFormat) ?? "";
                else if (model.End != DateTime.MinValue)
                    return model.End.ToString(DateFormat) ?? "";
                else
                    return string.Empty;
            }
        }

        public bool IsInMySchedule
        {
            get => model.IsInMySchedule;
            set
            {
                // Writes to the wrapped model, so any other holder of the same MyEvent object sees
                // the change.
                model.IsInMySchedule = value;
                OnPropertyChanged(nameof(IsInMySchedule));
            }
        }

        /// <summary>
        /// Truncated to whole minutes. For example, a start of 18:00 and an end of 20:30 gives 150.
        /// </summary>
        public int? DurationMinutes => model == null ? null : (int?)((model.End - model.Start).TotalMinutes);

        public bool CouldOverlap
        {
            get { return couldOverlap; }
            set 
            { 
                couldOverlap = value;
                OnPropertyChanged(nameof(CouldOverlap));
                // IsInMySchedule is raised alongside IsOverlapping because bindings show the
                // overlap state through both.
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        public bool IsOverlapping => IsInMySchedule && CouldOverlap;
        #endregion
        #region Fields
        private MyEvent model;
        #endregion

        /// <summary>
        /// Nothing is awaited here, so the returned task is already complete when the method
        /// returns.
        /// </summary>
        public static async Task<MyEventItemViewModel> CreateMyEventItemViewModel(MyEvent model, bool isUpcoming, bool isInMixedSchedule = false)
        {
            return new MyEventItemViewModel(model, isUpcoming, isInMixedSchedule);
        }

        private MyEventItemViewModel(MyEvent model, bool isUpcoming, bool isInMixedSchedule)
        {
            IsUpcoming = isUpcoming;
            Id = model.Id;
            this.model = model;
            IsInMixedSchedule = isInMixedSchedule;
        }

        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new MyEventDetailPage(this, Name));
        }
    }
}
