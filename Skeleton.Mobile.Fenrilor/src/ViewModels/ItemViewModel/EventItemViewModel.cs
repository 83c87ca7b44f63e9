/*
 * Presents one event as a schedule list item. It keeps the schedule membership, ticket purchase,
 * navigation and notification data in step with the underlying IEvent. Instances come only from
 * the async factory method, which first resolves the ticketing handler for ticketable events. The
 * item offers its actions through ItemActions, a list rebuilt by CreateItemActions whenever the
 * ticket state, schedule state or background-work state changes. Adding to or removing from the
 * schedule goes through EventManager inside a ManagerAssistant. On success it updates the model
 * flag, the event notification, the icons and a toast, in that order.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Application = Xamarin.Forms.Application;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    public class EventItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        IEvent model;
        /// <summary>
        /// This stays null when the model is not ITicketable, or when TicketingFactory returns
        /// null. Every ticket path checks for null before using it.
        /// </summary>
        ITicketing ticketing;

        /// <summary>
        /// The constructor is private because getting the ticketing handler is asynchronous and
        /// cannot happen inside a constructor.
        /// </summary>
        public static async Task<EventItemViewModel> CreateEventItemViewModel(IEvent model, bool isUpcoming, bool isInMixedSchedule = false)
        {
            ITicketing ticketing = null;

            if (model is ITicketable ticketable)
                ticketing = await TicketingFactory.GetTicketing(ticketable);

            return new EventItemViewModel(model, ticketing, isUpcoming, isInMixedSchedule);
        }
            
        EventItemViewModel(IEvent model, ITicketing ticketing, bool isUpcoming, bool isInMixedSchedule)
        {
            IsUpcoming = isUpcoming;
            Id = model.Id;
            this.model = model;
            this.ticketing = ticketing;
            IsInMixedSchedule = isInMixedSchedule;

            CalendarCommand = new SafetyCommand(CalendarClicked);
            DeleteCommand = new SafetyCommand(DeleteClicked);
            BuyCommand = new SafetyCommand(BuyTicket);
            NavigateCommand = new SafetyCommand(NavigateCommand_Execute);

            // The visibility rules read IsUpcoming, IsInMixedSchedule and ticketing, so this must
            // run after they are assigned above.
            CreateItemActions();
        }


        #region Public methods

        /// <summary>
        /// The detail page's MyScheduleStatusChanged event is wired to rebuild this item's actions.
        /// Changes made on the detail page then show up in the list.
        /// </summary>
        public void OpenDetail()
        {
            var page = new EventDetailPage(this, Name);
            page.MyScheduleStatusChanged += DetailPage_EventMyScheduleStatusChanged;

            FenrilorPage.SafeGoToPage(page); 
        }

        public void RefreshIcon()
        {
            CreateItemActions();
        }

        /// <summary>
        /// For a bought ticket, the ticket is cancelled first. If that cancellation returns false,
        /// the schedule entry is left untouched.
        /// </summary>
        public async Task RemoveFromMySchedule(bool animated = true)
        {
            EventManager manager = new EventManager();
            bool ok = false;
            bool canRemove = true;

            if (IsBought && ticketing != null)
                canRemove = await ticketing.CancelTicket();

            if (canRemove)
            {
                using (new ManagerAssistant(this, manager))
                {
                    var loadingTask = manager.RemoveMySchedulePublicEvent(model as PublicEvent);
                    // The save call and the delay run together, so with animation the busy state
                    // lasts at least one second even when the manager answers sooner.
                    var animatedTask = Task.Delay(animated ? 1000 : 0);

                    await Task.WhenAll(loadingTask, animatedTask);

                    ok = loadingTask.Result;

                    OnPropertyChanged(nameof(CalendarIcon));
                }

                // On success, ItemDeleted is raised before the flag is cleared and the
                // notification deleted. The IsInMySchedule setter raises only its own change, so
                // CalendarIcon is notified here explicitly.
                if (ok)
                {
                    OnDeleted(this);
                    await NotificationFactory.DeleteNotificationByEventInfo(Id, Type);
                    IsInMySchedule = false;
                    OnPropertyChanged(nameof(CalendarIcon));
                    RefreshIcon();
                    ToastNotification.Notify("RemovedFromSchedule".LocalizeResx());
                }
            }
        }

        /// <summary>
        /// This mirrors RemoveFromMySchedule: the save runs beside a one-second delay. Only after a
        /// successful save are a notification created, the flag set and a toast shown.
        /// </summary>
        public async Task AddToMySchedule(bool animated = true)
        {
            EventManager manager = new EventManager();
            bool ok = false;

            using (new ManagerAssistant(this, manager))
            {
                // The second argument is false here. BuyTicket saves with true after a purchase.
                var loadingTask = manager.SaveMySchedulePublicEvent(model as PublicEvent, false);
                var animatedTask = Task.Delay(animated ? 1000 : 0);

                await Task.WhenAll(loadingTask, animatedTask);

                ok = loadingTask.Result;

                OnPropertyChanged(nameof(CalendarIcon));
            }

            if (ok)
            {
                await NotificationFactory.CreateNotification(this);
                IsInMySchedule = true;
                OnPropertyChanged(nameof(CalendarIcon));
                RefreshIcon();
                ToastNotification.Notify("AddedToSchedule".LocalizeResx());
            }
        }

        /// <summary>
        /// After a successful purchase of a PublicEvent, the event is also saved to the schedule
        /// with error dialogs turned off. The return value reflects only the purchase, not that
        /// save.
        /// </summary>
        public async Task<bool> BuyTicket()
        {
            bool bought = false;

            if (ticketing != null)
            {
                bought = await ticketing.BuyTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Error, "Can't buy ticket, because ticketing is null");
            }

            if (bought && model is PublicEvent)
            {
                EventManager manager = new EventManager();

                using (new ManagerAssistant(this, manager, showDialogAfterError: false))
                {
                    await manager.SaveMySchedulePublicEvent(model as PublicEvent, true);
                    RefreshIcon();
                }
            }

            return bought;
        }

        public async Task<bool> CancelTicket()
        {
            bool boughtCanceled = false;

            // The else branch runs both when ticketing is null and when nothing was bought.
            if (ticketing != null && IsBought)
            {
                boughtCanceled = await ticketing.CancelTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Error, "Can't cancel ticket, because ticketing is null");
            }

            if (boughtCanceled && model is PublicEvent)
            {
                EventManager manager = new EventManager();

                using (new ManagerAssistant(this, manager, showDialogAfterError: false))
                {
                    await manager.RemoveIsBoughtFromPublicEvent((PublicEvent)model);
                }

                RefreshIcon();
            }

            return boughtCanceled;
        }

        /// <summary>
        /// Rebuilding here copies the new busy state into the calendar and delete actions, because
        /// ItemAction takes a snapshot of IsInBackgroundWorking.
        /// </summary>
        protected override void IsInBackgroundWorkingChanged()
        {
            base.IsInBackgroundWorkingChanged();
            RefreshIcon();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Actions are added in a fixed order: ticket badge, navigate, calendar, delete, ticketing.
        /// The ticket badge has no ClickedAction. Assigning a new list raises ItemActions so bound
        /// views refresh.
        /// </summary>
        void CreateItemActions()
        {
            List<Models.ItemAction> actions = new List<Models.ItemAction>();

            if (IsBought)
            {
                actions.Add(new Models.ItemAction()
                {
                    Icon = Application.Current.Resources["TicketIcon"] as string,
                    FontFamily = Application.Current.Resources["FontAwesomeSolid"] as string
                });
            }

            if (IsNaviagtionVisible)
            {
                actions.Add(new Models.ItemAction()
                {
                    Icon = Application.Current.Resources["NavigateIcon"] as string,
                    FontFamily = Application.Current.Resources["FontAwesomeSolid"] as string,
                    ClickedAction = async () => await NavigateCommand_Execute(),
                    Title = "Action_Naviagtion".LocalizeResx()
                });
            }

            if (IsCalendarVisible)
            {
                actions.Add(new Models.ItemAction()
                {
                    Icon = CalendarIcon,
                    Title = CalendarTitle,
                    FontFamily = Application.Current.Resources["FontAwesomeRegular"] as string,
                    ClickedAction = async () => await CalendarClicked(),
                    IsInBackgroundWorking = IsInBackgroundWorking
                });
            }

            if (IsDeleteVisible)
            {
                actions.Add(new Models.ItemAction()
                {
                    Icon = Application.Current.Resources["DeleteIcon"] as string,
                    Title = "Action_Delete".LocalizeResx(),
                    FontFamily = Application.Current.Resources["FontAwesomeSolid"] as string,
                    ClickedAction = async () => await DeleteClicked(),
                    IsInBackgroundWorking = IsInBackgroundWorking
                });
            }

            if (IsTicketingVisible)
            {
                actions.Add(new Models.ItemAction()
                {
                    Icon = TicketingIcon,
                    FontFamily = Application.Current.Resources["FontAwesomeSolid"] as string,
                    ClickedAction = Ticketing_Clicked,
                    Title = TicketingTitle
                });
            }

            ItemActions = actions;
        }
        
        #region CalendarIcon

        public ICommand BuyCommand { get; private set; }

        public ICommand CalendarCommand { get; private set; }

        /// <summary>
        /// This toggles the schedule state: an event already in the schedule is removed, and any
        /// other event is added.
        /// </summary>
        async Task CalendarClicked()
        {
            if (IsInMySchedule)
            {
                await RemoveFromMySchedule();
            }
            else
            {
                await AddToMySchedule();
            }
        }

        #endregion

        #region Delete

        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Deleting always removes the event, and this action is shown only in the mixed schedule.
        /// </summary>
        async Task DeleteClicked()
        {
            await RemoveFromMySchedule();
        }

        /// <summary>
        /// The event passes this item both as the sender and as the argument.
        /// </summary>
        public event EventHandler<IScheduleItemViewModel> ItemDeleted;
        void OnDeleted(EventItemViewModel item)
        {
            ItemDeleted?.Invoke(this, item);
        }

        #endregion

        void DetailPage_EventMyScheduleStatusChanged(object sender, EventArgs e)
        {
            RefreshIcon();
        }

        #region Navigate

        public ICommand NavigateCommand { get; private set; }

        /// <summary>
        /// Nothing happens unless the event is a PublicEvent with a venue location. The user must
        /// confirm before navigation starts.
        /// </summary>
        async Task NavigateCommand_Execute()
        {
            if (model is PublicEvent publicEvent && publicEvent.VenueModel?.Location != null)
            {
                // Empty parts are dropped, so a venue with no street gives "Name, City" and no
                // stray separator.
                string targetTitle = string.Join(", ", new List<string>() {
                        publicEvent.VenueModel.DisplayName,
                        publicEvent.VenueModel.Address?.Street,
                        publicEvent.VenueModel.Address?.City }.Where(x => !string.IsNullOrEmpty(x)));

                var result = await Device.Instance.Dialogs.ShowDialog("Venue_NavigateTitle".LocalizeResx(), "Venue_NavigateToVenue".LocalizeResx(), "Yes".LocalizeResx(), "No".LocalizeResx(), isSingleton: false);

                if (result == Framework.Device.Tools.DialogResult.Positive)
                {
                    await Device.Instance.OnlineNavigationManager.NavigateFromCurrentLocation(publicEvent.VenueModel.Location, targetTitle, "Venue_MyLocation".LocalizeResx());
                }
            }
        }

        #endregion

        #region Ticket

        /// <summary>
        /// The choice between cancelling and buying is decided by IsBought when the click happens.
        /// No action is taken when HasTicketing is false.
        /// </summary>
        async void Ticketing_Clicked()
        {
            if (HasTicketing)
            {
                if (IsBought)
                {
                    await CancelTicket();
                }
                else
                {
                    await BuyTicket();
                }
            }
        }

        #endregion

        List<Models.ItemAction> itemActions;
        public List<Models.ItemAction> ItemActions
        {
            get
            {
                return itemActions;
            }
            set
            {
                itemActions = value;
                OnPropertyChanged(nameof(ItemActions));
            }
        }

        #endregion

        #region IScheduleItemViewModel

        public bool IsUpcoming { get; }

        public int Id { get; }

        public ScheduleItemType Type => ScheduleItemType.Event;

        public string NotificationTitle
        {
            get
            {
                if (string.IsNullOrEmpty(model.Name))
                {
                    return "Notification_EventTitle".LocalizeResx();
                }
                else
                {
                    return model.Name;
                }
            }
        }

        public string NotificationMessage
        {
            get
            {
                return $"{model.Start.ToString("Common_TimeFormat".LocalizeResx())}, {model.Venue}";
            }
        }

        public string Name => model.Name;

        public string Venue => model.Venue;
        public IEvent Event => model;

        public string FromFormatted => $"{ "EventItem_From".LocalizeResx()} {model.Start.ToString(DateFormat)}";
        public string ToFormatted => $"{ "EventItem_To".LocalizeResx()} {model.End.ToString(DateFormat)}";

        public bool IsBought => model is ITicketable ticketable && ticketable.IsBought;
        public bool IsNotBought => !IsBought;

        /// <summary>
        /// This is true only when a handler exists, ticketing is enabled and TicketingId is set.
        /// </summary>
        public bool HasTicketing
        {
            get
            {
                if (ticketing != null && ticketing.IsTicketingEnabled)
                    return ticketing.TicketingId != null;

                return false;
            }
        }

        /// <summary>
        /// The calendar toggle is hidden for bought tickets, past events and the mixed schedule. In
        /// the mixed schedule, the delete action takes its place.
        /// </summary>
        public bool IsCalendarVisible => IsNotBought && model is PublicEvent && !IsInMixedSchedule && IsUpcoming;
        public bool IsDeleteVisible => model is PublicEvent && IsInMixedSchedule;
        public bool IsTicketingVisible => HasTicketing && IsUpcoming;
        /// <summary>
        /// This requires the same venue location that NavigateCommand_Execute checks.
        /// </summary>
        public bool IsNaviagtionVisible => model is PublicEvent && IsUpcoming && (model as PublicEvent).VenueModel?.Location != null;

        public string TicketingIcon
        {
            get
            {
                if (!IsBought)
                {
                    return Application.Current.Resources["BuyIcon"].ToString();
                }
                else
                {
                    return Application.Current.Resources["CancelBuyIcon"].ToString();
                }
            }
        }

        public string TicketingTitle
        {
            get
            {
                if (!IsBought)
                {
                    return "Action_Buy".LocalizeResx();
                }
                else
                {
                    return "Action_CancelBuy".LocalizeResx();
                }
            }
        }

        private bool couldOverlap;

        /// <summary>
        /// IsOverlapping is derived from this value, so both property changes are raised.
        /// </summary>
        public bool CouldOverlap
        {
            get => couldOverlap;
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
        #endregion

        /// <summary>
        /// Static initializers run once for the type. This text and the two icon strings below are
        /// read on first use of the class, so later resource or culture changes do not affect them,
        /// and Application.Current must already exist at that point.
        /// </summary>
        static string DateFormat = "Common_DateTimeFormat".LocalizeResx();

        public DateTime OrderDate => model.Start;

        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// A DateTime left at its default value counts as unset. Both dates give "start - end", one
        /// date gives just that date, and neither gives an empty string.
        /// </summary>
        public string Date
        {
            get
            {
                if (model.Start != default(DateTime) && model.End != default(DateTime))
                {
                    return $"{model.Start.ToString(DateFormat) ?? ""} - {model.End.ToString(DateFormat) ?? ""}";
                }

                if (model.Start != default(DateTime))
                {
                    return $"{model.Start.ToString(DateFormat) ?? ""}";
                }

                if (model.End != default(DateTime))
                {
                    return $"{model.End.ToString(DateFormat) ?? ""}";
                }

                return string.Empty;
            }
        }

        static string PlusCalendarIcon = Application.Current.Resources["AddScreeningIcon"].ToString();
        static string MinusCalendarIcon = Application.Current.Resources["RemoveScreeningIcon"].ToString();

        public string CalendarIcon
        {
            get
            {
                if (IsInMySchedule)
                {
                    return MinusCalendarIcon;
                }
                else
                {
                    return PlusCalendarIcon;
                }
            }
        }

        public string CalendarTitle
        {
            get
            {
                if (!model.IsInMySchedule)
                {
                    return "Action_AddToCalendar".LocalizeResx();
                }
                else
                {
                    return "Action_RemoveFromCalendar".LocalizeResx();
                }
            }
        }

        /// <summary>
        /// The value is stored on the model itself, so every view model sharing this model sees the
        /// same state.
        /// </summary>
        public bool IsInMySchedule
        {
            get
            {
                return model.IsInMySchedule;
            }
            set
            {
                model.IsInMySchedule = value;
                OnPropertyChanged(nameof(IsInMySchedule));
            }
        }
        /// <summary>
        /// For example, 19:00 to 21:15 gives 135. Any fractional minutes are truncated by the cast.
        /// </summary>
        public int? DurationMinutes => model == null ? null : (int?)(model.End - model.Start).TotalMinutes;
    }
}
