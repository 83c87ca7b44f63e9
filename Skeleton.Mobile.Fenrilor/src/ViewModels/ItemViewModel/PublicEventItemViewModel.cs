/*
 * Backs one public event in a schedule list, wrapping a PublicEvent model and, for ticketable
 * events, a ticketing object that is resolved before the view model is built. The schedule state
 * lives in the model's IsInMyProgram flag, which IsInMySchedule reads and writes. Buying,
 * cancelling, adding and removing go through managers inside ManagerAssistant scopes, with
 * property-change notifications raised by hand for every dependent property. Icons, titles and
 * colours are copied into a list of ItemAction objects, so that list is rebuilt whenever schedule,
 * ticket or background-working state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Tools;
using Skeleton.Mobile.Framework.Error.Forms;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// The constructor is private, so instances come only from CreatePublicEventItemViewModel.
    /// </summary>
    public class PublicEventItemViewModel : BackgroundViewModel, IPhotoItemViewModel, IScheduleItemViewModel
    {
        private byte[] photo;
        private PublicEvent model;
        /// <summary>
        /// Stays null when the model is not ITicketable, and every ticketing member checks for null
        /// before using it.
        /// </summary>
        private ITicketing ticketing;

        private EventManager eventManager;
        /// <summary>
        /// The list is replaced rather than edited, so bindings get a change notification through
        /// the ItemActions setter.
        /// </summary>
        private List<ItemAction> itemActions;

        /// <summary>
        /// Set from outside the class and combined with IsInMySchedule to give IsOverlapping.
        /// </summary>
        private bool couldOverlap;

        /// <summary>
        /// Resolves ticketing asynchronously before construction, because a constructor cannot
        /// await, and passes null as the factory's second argument.
        /// </summary>
        public static async Task<PublicEventItemViewModel> CreatePublicEventItemViewModel(PublicEvent model, bool isUpcoming, bool showActions, bool isInMixedSchedule = false)
        {
            ITicketing ticketing = null;
            // Models that are not ITicketable keep ticketing null, so HasTicketing is false and
            // the ticket action is never added.
            if (model is ITicketable ticketableModel) ticketing = await TicketingFactory.GetTicketing(ticketableModel, null);

            return new PublicEventItemViewModel(model, ticketing, isUpcoming, showActions, isInMixedSchedule);
        }

        /// <summary>
        /// Holds five slots; a slot whose category has no match, or beyond the model's category
        /// count, keeps its default Color value.
        /// </summary>
        private Color[] categoryColors = new Color[5];

        private PublicEventItemViewModel(PublicEvent model, ITicketing ticketing, bool isUpcoming, bool showActions, bool isInMixedSchedule)
        {
            IsUpcoming = isUpcoming;
            ShowActions = showActions;

            this.model = model;
            this.eventManager = new EventManager();
            this.ticketing = ticketing;
            this.IsInMixedSchedule = isInMixedSchedule;

            CalendarCommand = new SafetyCommand(async () => await CalendarClicked());
            DeleteCommand = new SafetyCommand(async () => await DeleteClicked());
            BuyCommand = new SafetyCommand(async () => await BuyTicket());
            NavigateCommand = new SafetyCommand(async () => await NavigateCommand_Execute());

            // Runs after all fields are set because action visibility reads the model, ticketing
            // and the flags. LoadCategoryColors is async void, so the constructor returns before
            // the colours arrive and CategoryColors is announced later.
            CreateItemActions();
            LoadCategoryColors();
        }

        public void OpenDetail()
        {
            var detailPage = new PublicEventDetailPage(model, this);
            // Lets the detail page trigger a rebuild of this item's actions when it reports a
            // schedule change.
            detailPage.MyScheduleStatusChanged += DetailPage_EventMyScheduleStatusChanged;

            FenrilorPage.SafeGoToPage(detailPage);
        }

        public void RefreshIcon()
        {
            CreateItemActions();
        }

        /// <summary>
        /// If the ticket is bought, it is cancelled first; when that cancellation returns false,
        /// the schedule removal and every follow-up step are skipped.
        /// </summary>
        public async Task RemoveFromMySchedule(bool animated = true)
        {
            var manager = new EventManager();

            var status = false;

            var ticketingCancelStatus = true;
            // Starts as true so that items that are not bought, or have no ticketing, go straight
            // to removal.
            if (this.IsBought && this.ticketing != null)
            {
                ticketingCancelStatus = await this.ticketing.CancelTicket();
            }

            if (ticketingCancelStatus)
            {
                using (new ManagerAssistant(this, manager, string.Empty, true, false, true, true))
                {
                    var loadingTask = manager.RemoveMySchedulePublicEvent(model);
                    // When animated, the removal lasts at least one second even if the manager
                    // finishes sooner; Task.Delay(0) completes at once.
                    var delayTask = Task.Delay(animated ? 1000 : 0);

                    await Task.WhenAll(loadingTask, delayTask);
                    // Reading Result does not block here, because WhenAll has already awaited the
                    // task.
                    status = loadingTask.Result;

                    // Raised inside the assistant scope, after the manager has already reset the
                    // model's flag; the assistant's end rebuilds the actions.
                    OnPropertyChanged(nameof(CalendarIcon));
                }

                if (status)
                {
                    // ItemDeleted fires before notifications are cleared and before the flag is
                    // set through the property.
                    OnDeleted(this);

                    await NotificationFactory.DeleteNotificationByEventInfo(Id, this.Type);

                    // Goes through the setter so IsOverlapping and IsWhitePhotoOverlayVisible are
                    // raised as well.
                    this.IsInMySchedule = false;

                    ToastNotification.Notify("RemovedFromSchedule".LocalizeResx());
                    // Broadcasts with IScheduleItemViewModel as the sender type, so subscribers
                    // must register with that type and this message key.
                    MessagingCenter.Send<IScheduleItemViewModel>(this, "MyScheduleStatusChanged");

                    // The null-conditional call skips analytics when no service is registered. The
                    // item id here is model.Id, while Id and notifications use SystemId.
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("MySchedule_ItemRemoved", new Dictionary<string, string>
                    {
                        { FirebaseAnalyticsParameterName.ItemType, nameof(PublicEvent) },
                        { FirebaseAnalyticsParameterName.ItemId, model.Id.ToString() }
                    });
                }
            }


        }

        /// <summary>
        /// The callback raises CalendarIcon during the add, and the flag is set only when
        /// AddToMyProgram reports success.
        /// </summary>
        public async Task AddToMySchedule(bool animated = true)
        {
            var status = await MyProgramExtensions.AddToMyProgram(this, model, () => { OnPropertyChanged(nameof(CalendarIcon)); }, animated);
            if (status)
            {
                this.IsInMySchedule = true;
            }
        }

        /// <summary>
        /// Without ticketing it logs an error record and returns false. After a successful purchase
        /// it saves the event to the schedule and raises every property whose value depends on
        /// IsBought or IsInMySchedule.
        /// </summary>
        public async Task<bool> BuyTicket()
        {
            var result = false;

            if (this.ticketing != null)
            {
                result = await this.ticketing.BuyTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Skeleton.Mobile.Framework.Error.Log.ErrorTypes.IncorrectFormat, $"Can't buy ticket, because ticketing is null");
            }

            if (result)
            {
                var manager = new EventManager();
                using (new ManagerAssistant(this, manager))
                {
                    await manager.SaveMySchedulePublicEvent(model, true);
                    // Rebuilt inside the scope so the actions reflect the state saved just before.
                    RefreshIcon();
                }

                OnPropertyChanged(nameof(IsBought));
                OnPropertyChanged(nameof(IsNotBought));
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
                OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));
            }

            return result;
        }

        /// <summary>
        /// Needs both ticketing and a bought ticket; otherwise it logs an error record and returns
        /// false. On success it clears the bought flag only, leaving IsInMySchedule as it was.
        /// </summary>
        public async Task<bool> CancelTicket()
        {
            var result = false;

            if (this.ticketing != null && this.IsBought)
            {
                result = await this.ticketing.CancelTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Skeleton.Mobile.Framework.Error.Log.ErrorTypes.IncorrectFormat, $"Can't cancel ticket, because ticketing is null");
            }

            if (result)
            {
                var manager = new EventManager();
                using (new ManagerAssistant(this, manager))
                {
                    await manager.RemoveIsBoughtFromPublicEvent(model);
                }
                RefreshIcon();

                OnPropertyChanged(nameof(IsBought));
                OnPropertyChanged(nameof(IsNotBought));
                OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the actions because the calendar and delete actions copy IsInBackgroundWorking
        /// when they are built.
        /// </summary>
        protected override void IsInBackgroundWorkingChanged()
        {
            base.IsInBackgroundWorkingChanged();

            this.RefreshIcon();
        }
      
        /// <summary>
        /// Actions are added in the order navigate, calendar, delete, ticket. For example, an
        /// upcoming, unbought event in a mixed schedule, with a venue location and enabled
        /// ticketing, gets navigate, delete and ticket; outside a mixed schedule it gets navigate,
        /// calendar and ticket.
        /// </summary>
        private void CreateItemActions()
        {
            var itemActions = new List<ItemAction>();

            if (this.IsNaviagtionVisible)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = (string)Application.Current.Resources["NavigateIcon"],
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = async () => await NavigateCommand_Execute(),
                    Title = "Action_Navigation".LocalizeResx()
                });
            }

            if (this.IsCalendarVisible)
            {
                // Icon, colour and title are copied now, so later state changes show only after
                // CreateItemActions runs again.
                itemActions.Add(new ItemAction
                {
                    Icon = CalendarIcon,
                    IconColor = IconColor,
                    Title = CalendarTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeRegular"],
                    ClickedAction = async () => await CalendarClicked(),
                    IsInBackgroundWorking = this.IsInBackgroundWorking
                });
            }


            if (this.IsDeleteVisible)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = (string)Application.Current.Resources["DeleteIcon"],
                    IconColor = (Color)Application.Current.Resources["RemoveActionColor"],
                    Title = "Action_Delete".LocalizeResx(),
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = async () => await DeleteClicked(),
                    IsInBackgroundWorking = this.IsInBackgroundWorking
                });
            }

            if (IsTicketingVisible)
            {
                // This action sets no IsInBackgroundWorking, and its handler is async void, so the
                // click is not awaited.
                itemActions.Add(new ItemAction
                {
                    Icon = TicketingIcon,
                    IconColor = TicketingColor,
                    Title = TicketingTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => Ticketing_Clicked()
                });
            }

            // Assigning through the property raises ItemActions for the bound view.
            ItemActions = itemActions;
        }

        #region Properties

        /// <summary>
        /// Read once, when the type is initialised, so the application resources must already hold
        /// these keys by then.
        /// </summary>
        private static string PlusCalendarIcon = ((string)Application.Current.Resources["AddScreeningIcon"]);
        private static string MinusCalendarIcon = ((string)Application.Current.Resources["RemoveScreeningIcon"]);

        /// <summary>
        /// Sorts the model's own category list in place and then colours at most the first five
        /// names. For example, seven categories fill slots 0 to 4 after sorting, and a name that
        /// matches no DisplayName leaves its slot unchanged. The category list is fetched again on
        /// each pass.
        /// </summary>
        private async void LoadCategoryColors()
        {
            // A null Categories list makes the lifted comparison false, so nothing is loaded.
            if (model.Categories?.Count > 0)
            {
                this.model.Categories.Sort();
                var categoriesMaxCount = Math.Min(5, model.Categories.Count);

                for (int i = 0; i < categoriesMaxCount; i++)
                {
                    // The local named model shadows the field, so the field is reached through
                    // this.model.
                    var model = (await new CategoryManager().GetCategories()).FirstOrDefault(a => a.DisplayName == this.model.Categories[i]);

                    if (model != null)
                    {
                        categoryColors[i] = model.Color.GetColorFromPortableColor();
                    }
                }

                OnPropertyChanged(nameof(CategoryColors));
            }
        }

        public List<ItemAction> ItemActions
        {
            get => itemActions;
            set
            {
                itemActions = value;
                OnPropertyChanged(nameof(ItemActions));
            }
        }

        public bool IsUpcoming { get; }

        public bool ShowActions { get; }

        /// <summary>
        /// Category colours are shown only when the actions are hidden.
        /// </summary>
        public bool ShowCategoryColors => !ShowActions;

        #endregion

        #region IScheduleItemViewModel

        /// <summary>
        /// Notification lookup and deletion use SystemId rather than the model's Id.
        /// </summary>
        public int Id => model.SystemId;
        public ScheduleItemType Type => ScheduleItemType.PublicEvent;
        /// <summary>
        /// Falls back to a localised generic title when MainTitle is null or empty.
        /// </summary>
        public string NotificationTitle => String.IsNullOrEmpty(model.MainTitle) ? "Notification_EventTitle".LocalizeResx() : model.MainTitle;
        public string NotificationMessage => $"{model.Start.ToString("Common_TimeFormat".LocalizeResx())}, {model.Venue}";

        public string Title => model.MainTitle;

        public string TimeString => model.Start.ToString("Common_TimeFormat".LocalizeResx());

        public string DateString => model.Start.ToString("Common_DateFormat".LocalizeResx());

        /// <summary>
        /// Prefers the short description and uses the full one only when the short one is null,
        /// empty or whitespace.
        /// </summary>
        public string Description
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(model.DescriptionShort))
                    return model.DescriptionShort;

                return model.Description;
            }
        }


        public PublicEvent Model => model;

        /// <summary>
        /// Read from the model each time, so a flag changed by a manager shows up here after a
        /// property notification.
        /// </summary>
        public bool IsBought => this.model.IsBought;
        public bool IsNotBought => !IsBought;

        /// <summary>
        /// Checks if item has ticketing
        /// </summary>
        public bool HasTicketing => this.ticketing != null && this.ticketing.IsTicketingEnabled && this.ticketing.TicketingId != null;

        /// <summary>
        /// Checks, if calendar icon should be visible
        /// </summary>
        public bool IsCalendarVisible => IsNotBought && !this.IsInMixedSchedule && IsUpcoming;

        /// <summary>
        /// Checks, if delete icon should be visible
        /// </summary>
        public bool IsDeleteVisible => IsInMixedSchedule;

        /// <summary>
        /// Checks, if ticketing icon should be visible
        /// </summary>
        public bool IsTicketingVisible => HasTicketing && IsUpcoming;

        /// <summary>
        /// Checks, if navigation icon should be visible
        /// </summary>
        public bool IsNaviagtionVisible => IsUpcoming && model.VenueModel?.Location != null;

        /// <summary>
        /// Returns icon for Ticketing
        /// </summary>
        public string TicketingIcon => IsBought ? ((string)Application.Current.Resources["CancelBuyIcon"]) : ((string)Application.Current.Resources["BuyIcon"]);

        /// <summary>
        /// Returns color of ticketing icon
        /// </summary>
        public Color TicketingColor => IsBought ? ((Color)Application.Current.Resources["RemoveActionColor"]) : Color.Default;

        /// <summary>
        /// Returns text of ticketing icon
        /// </summary>
        public string TicketingTitle => IsBought ? "Action_CancelBuy".LocalizeResx() : "Action_Buy".LocalizeResx();


        public DateTime OrderDate => model.Start;

        /// <summary>
        /// The cast truncates toward zero: Start 8:30 and End 10:00 give 90, while 89.9 minutes
        /// gives 89. End before Start gives a negative value.
        /// </summary>
        public int? DurationMinutes => model is null ? default(int?) : ((int)(model.End - model.Start).TotalMinutes);

        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// Sets, if item could be overlapped with another object in my schedule
        /// </summary>
        public bool CouldOverlap
        {
            get => this.couldOverlap;
            set
            {
                // Raises the three properties that depend on CouldOverlap, so overlap styling
                // refreshes at once.
                this.couldOverlap = value;
                OnPropertyChanged(nameof(CouldOverlap));
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
                OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));
            }
        }

        /// <summary>
        /// Gets, if item is overlapping with another one in my schedule.
        /// </summary>
        public bool IsOverlapping => this.IsInMySchedule && this.CouldOverlap;

        /// <summary>
        /// Gets, if white overlay over photo should be visible
        /// </summary>
        public bool IsWhitePhotoOverlayVisible => IsBought || IsOverlapping;
        #endregion

        #region IListItemViewModel

        /// <summary>
        /// Uses IsInMySchedule, while IconColor and CalendarTitle read model.IsInMyProgram
        /// directly; both read the same flag.
        /// </summary>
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

        public Color IconColor
        {
            get
            {
                return model.IsInMyProgram ? (Color)Application.Current.Resources["RemoveActionColor"] : Color.Default;
            }
        }

        public string CalendarTitle
        {
            get
            {
                return !model.IsInMyProgram
                    ? "Action_AddToCalendar".LocalizeResx()
                    : "Action_RemoveFromCalendar".LocalizeResx();
            }
        }

        public bool IsInMySchedule
        {
            // Writes straight into the model, so anything holding the same PublicEvent, such as
            // the detail page, sees the new value.
            get => model.IsInMyProgram;
            set
            {
                model.IsInMyProgram = value;
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
                OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));
            }
        }

        public byte[] Photo
        {
            get { return photo; }
            set { photo = value; OnPropertyChanged(nameof(Photo)); }
        }

        public Color[] CategoryColors => categoryColors;

        #endregion

        #region Commands

        public ICommand BuyCommand { get; private set; }
        public ICommand CalendarCommand { get; private set; }

        /// <summary>
        /// Toggles on the current flag, so two quick clicks can each act on whichever state they
        /// read.
        /// </summary>
        private async Task CalendarClicked()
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

        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Always removes the item with the animated default, whatever its current state.
        /// </summary>
        private async Task DeleteClicked()
        {
            await RemoveFromMySchedule();
        }

        public event EventHandler<IScheduleItemViewModel> ItemDeleted;

        /// <summary>
        /// Sends this instance both as the sender and as the event argument.
        /// </summary>
        private void OnDeleted(PublicEventItemViewModel item)
        {
            ItemDeleted?.Invoke(this, item);
        }

        private void DetailPage_EventMyScheduleStatusChanged(object sender, EventArgs e)
        {
            this.RefreshIcon();
        }

        public ICommand NavigateCommand { get; private set; }

        /// <summary>
        /// Builds the target name from display name, street and city, skipping null or empty parts;
        /// with city missing it gives, for example, "Hall A, Main St". It navigates only when the
        /// dialog returns OK.
        /// </summary>
        private async Task NavigateCommand_Execute()
        {
            var publicEvent = this.model;

            if (publicEvent?.VenueModel?.Location != null)
            {
                var separator = ", ";
                var targetName = string.Join(
                    separator,
                    new List<string>()
                        {
                                publicEvent.VenueModel.DisplayName,
                                publicEvent.VenueModel.Address?.Street,
                                publicEvent.VenueModel.Address?.City
                        }.Where(x => !string.IsNullOrEmpty(x)));

                var answer = await Skeleton.Mobile.Framework.Device.Device.Instance.Dialogs.ShowDialog("Venue_NavigateTitle".LocalizeResx(), "Venue_NavigateToVenue".LocalizeResx(), "Yes".LocalizeResx(), "No".LocalizeResx());
                if (answer == DialogResult.OK)
                {
                    await GpsNavigationHelper.NavigateToVenue(
                        publicEvent.VenueModel.Location,
                        targetName);
                }
            }
        }

        /// <summary>
        /// Checks HasTicketing again and toggles between cancelling and buying based on IsBought.
        /// </summary>
        private async void Ticketing_Clicked()
        {
            if (HasTicketing)
            {
                if (this.IsBought)
                {
                    await this.CancelTicket();
                }
                else
                {
                    await this.BuyTicket();
                }
            }
        }

        #endregion

        #region IPhotoItemViewModel

        /// <summary>
        /// Loads the first non-null photo in small size; when there is none, Photo keeps its
        /// current value.
        /// </summary>
        public async Task LoadPhoto()
        {
            if (this.model.Photos?.Count > 0)
            {
                var photo = this.model.Photos.FirstOrDefault(x => x != null);
                if (photo != null)
                {
                    var documentManager = new DocumentManager();
                    using (new ManagerAssistant(this, documentManager))
                    {
                        Photo = await documentManager.GetDocument(photo, Backend.Managers.DocumentSize.Small);
                    }
                }
            }
        }

        #endregion

    }
}
