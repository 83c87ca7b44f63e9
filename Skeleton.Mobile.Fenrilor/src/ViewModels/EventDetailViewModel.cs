/*
 * Exposes one event for a detail page, reading its data from the IEvent held by an
 * EventItemViewModel and handing schedule and ticket actions to that item view model. After each
 * call, the calendar and ticketing commands raise change notifications, because the dependent
 * properties are computed on every read from the model and item state rather than stored. It also
 * implements IScheduleItemViewModel, supplying the id, the type, notification text and an ordering
 * date for schedule use.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class EventDetailViewModel : CancellationViewModel, IScheduleItemViewModel
    {

        private EventItemViewModel itemViewModel;
        /// <summary>
        /// Taken from itemViewModel.Event once in the constructor; every data getter and the
        /// IsInMySchedule setter go through this same object.
        /// </summary>
        private IEvent model;

        /// <summary>
        /// Resolved once when the view model is created; StartFormatted and EndFormatted both reuse
        /// it.
        /// </summary>
        private string dateFormat = "Common_DateTimeFormat".LocalizeResx();


        public EventDetailViewModel(EventItemViewModel itemViewModel)
        {
            this.itemViewModel = itemViewModel;
            this.model = itemViewModel.Event;

            this.CalendarCommand = new SafetyCommand(CalendarClicked);
            this.TicketingCommand = new SafetyCommand(TicketingClicked);
        }

        #region Action Methods

        /// <summary>
        /// Chooses add or remove from the model's current flag, then asks bindings to re-read the
        /// flag and the toolbar text derived from it.
        /// </summary>
        private async Task CalendarClicked()
        {
            if (IsInMySchedule)
            {
                await this.itemViewModel.RemoveFromMySchedule(false);
            }
            else
            {
                await this.itemViewModel.AddToMySchedule(false);
            }

            OnPropertyChanged(nameof(IsInMySchedule));
            OnPropertyChanged(nameof(ToolbarIconText));
        }

        /// <summary>
        /// Picks the action from the item's bought state, so this one command both buys and
        /// cancels.
        /// </summary>
        private async Task TicketingClicked()
        {
            if (this.itemViewModel.IsBought)
            {
                await CancelBuyClicked();
            }
            else
            {
                await BuyClicked();
            }
        }

        private async Task BuyClicked()
        {
            // The ticketing and schedule properties are refreshed only when the purchase reports
            // success; on false the view keeps its current title and icon.
            var bought = await this.itemViewModel.BuyTicket();

            if (bought)
            {
                //vymena button
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsTicketingVisible));
                OnPropertyChanged(nameof(TicketingTitle));
                OnPropertyChanged(nameof(TicketingIcon));
            }
        }

        private async Task CancelBuyClicked()
        {
            // Mirrors BuyClicked: the same four properties are refreshed only when the
            // cancellation reports success.
            var cancelled = await this.itemViewModel.CancelTicket();

            if (cancelled)
            {
                //vymena button
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsTicketingVisible));
                OnPropertyChanged(nameof(TicketingTitle));
                OnPropertyChanged(nameof(TicketingIcon));
            }
        }

        #endregion

        #region Action Properties

        public ICommand CalendarCommand { get; private set; }

        public ICommand TicketingCommand { get; private set; }

        #endregion

        #region Data Properties

        public string Name
        {
            get { return model.Name; }
        }

        public string Venue
        {
            get { return model.Venue; }
        }

        public string VenueNote
        {
            // Only the concrete Event type carries a venue note; any other IEvent gives an empty
            // string.
            get { return (model is Event) ? ((Event)model).VenueNote : string.Empty; }
        }

        public DateTime Start
        {
            get { return model.Start; }
        }

        public DateTime End
        {
            get { return model.End; }
        }

        public string Description
        {
            get { return model.Description; }
        }

        public bool HasCalendar
        {
            get { return model is PublicEvent && IsUpcoming; }
        }

        public bool IsTicketingVisible
        {
            get { return itemViewModel.HasTicketing && itemViewModel.IsUpcoming; }
        }

        #endregion

        public int Id => itemViewModel.Id;

        public ScheduleItemType Type => ScheduleItemType.Event;

        public string NotificationTitle
        {
            // Falls back to a localized generic title when the event name is null or empty.
            get { return String.IsNullOrEmpty(model.Name) ? "Notification_EventTitle".LocalizeResx() : model.Name; }
        }

        public string NotificationMessage
        {
            // Joins the start time and the venue with a comma; with a time format of HH:mm, a
            // 19:30 start at venue Hall A gives "19:30, Hall A".
            get { return String.Format("{0}, {1}", model.Start.ToString("Common_TimeFormat".LocalizeResx()), model.Venue); }
        }

        public bool IsUpcoming
        {
            get { return itemViewModel.IsUpcoming; }
        }

        public DateTime OrderDate => model.Start;

        public string TicketingIcon
        {
            get
            {
                if (!itemViewModel.IsBought)
                    return Application.Current.Resources["BuyIcon"].ToString();
                else
                    return Application.Current.Resources["CancelBuyIcon"].ToString();
            }
        }

        public string TicketingTitle
        {
            get
            {
                if (!itemViewModel.IsBought)
                    return "Action_Buy".LocalizeResx();
                else
                    return "Action_CancelBuy".LocalizeResx();
            }
        }

        public bool IsInMixedSchedule { get; }

        private bool couldOverlap;

        public bool CouldOverlap
        {
            get => couldOverlap;
            // Also notifies IsOverlapping, because that value is derived from this flag.
            set
            {
                couldOverlap = value;
                OnPropertyChanged(nameof(CouldOverlap));
                OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        /// <summary>
        /// Only an event in the schedule can clash with it.
        /// </summary>
        public bool IsOverlapping => IsInMySchedule && CouldOverlap;

        public bool IsInMySchedule
        {
            get { return this.model.IsInMySchedule; }
            // Writes through to the model object shared with the item view model, so both see the
            // same value.
            set
            {
                this.model.IsInMySchedule = value;
                OnPropertyChanged(nameof(IsInMySchedule));   
                OnPropertyChanged(nameof(ToolbarIconText));
            }
        }

        public string ToolbarIconText
        {
            get
            {
                if (!IsInMySchedule)
                    return "EventDetail_AddToSchedule".LocalizeResx();
                else
                    return "EventDetail_RemoveFromSchedule".LocalizeResx();
            }
        }

        public string StartFormatted
        {
            get { return this.model.Start.ToString(this.dateFormat); }
        }

        public string EndFormatted
        {
            get { return this.model.End.ToString(this.dateFormat); }
        }

        public int? DurationMinutes
        {
            // The minute difference is cast to int, which truncates: 18:00 to 19:45 gives 105, and
            // 90.5 minutes would give 90.
            get { return (int?) this.model?.End.Subtract(this.model.Start).TotalMinutes; }
        }

        public void OpenDetail()
        {
        }
    }
}
