using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Represents ScreeningItemViewModel class
    /// </summary>
    internal class ScreeningItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        /// <summary>
        /// The model
        /// </summary>
        private Screening model;

        /// <summary>
        /// The idEvent
        /// </summary>
        private int idEvent;

        /// <summary>
        /// The item actions
        /// </summary>
        private List<ItemAction> itemActions;

        /// <summary>
        /// The couldOverlap
        /// </summary>
        private bool couldOverlap;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreeningItemViewModel" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="idEvent">The idEvent.</param>
        /// <param name="ticketing">The ticketing.</param>
        public ScreeningItemViewModel(Screening model, int idEvent, ITicketing ticketing)
        {
            // The idEvent is compared against the screening's event id to decide whether to show
            // the film package line, so it must be the id of the event whose page lists this
            // screening.
            this.model = model;
            this.idEvent = idEvent;
            this.Ticketing = ticketing;

            // Actions are built once here from the current state; later changes to schedule,
            // purchase or background work must call CreateItemActions again or the buttons stay
            // stale.
            this.CreateItemActions();
        }

        /// <summary>
        /// Occurs when [navigate click].
        /// </summary>
        public event EventHandler<ScreeningItemViewModel> NavigateClick;

        /// <summary>
        /// Gets or sets the item actions.
        /// </summary>
        /// <value>The item actions.</value>
        public List<ItemAction> ItemActions
        {
            get
            {
                return this.itemActions;
            }

            set
            {
                this.itemActions = value;
                // The view binds to the list as a whole, so callers replace it rather than
                // mutating it, and the change is raised only through this setter.
                this.OnPropertyChanged("ItemActions");
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            // Falls back to a localized placeholder when the screening has no venue or the venue
            // has no display name.
            get => this.model.VenueModel?.DisplayName ?? StringExtensions.LocalizeResx("Venue_NotSpecified");
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get => this.GetDescription();
        }

        /// <summary>
        /// Gets the screening.
        /// </summary>
        /// <value>The screening.</value>
        public Screening Screening => this.model;

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public string Icon
        {
            get
            {
                // The add icon is shown while the screening is not yet in the personal program;
                // once added, the icon switches to remove.
                if (!this.model.IsInMyProgram)
                {
                    return Application.Current.Resources["AddScreeningIcon"].ToString();
                }
                else
                {
                    return Application.Current.Resources["RemoveScreeningIcon"].ToString();
                }
            }
        }

        /// <summary>
        /// Gets the color of the icon.
        /// </summary>
        /// <value>The color of the icon.</value>
        public Color IconColor
        {
            get
            {
                if (!this.model.IsInMyProgram)
                {
                    return Color.Default;
                }
                else
                {
                    // Only the remove state gets a distinct colour; the add state keeps the
                    // platform default.
                    return (Color)Application.Current.Resources["RemoveActionColor"];
                }
            }
        }

        /// <summary>
        /// Gets the calendar title.
        /// </summary>
        /// <value>The calendar title.</value>
        public string CalendarTitle
        {
            get
            {
                if (!this.model.IsInMyProgram)
                {
                    return StringExtensions.LocalizeResx("Action_AddToCalendar");
                }
                else
                {
                    return StringExtensions.LocalizeResx("Action_RemoveFromCalendar");
                }
            }
        }

        /// <summary>
        /// Gets the ticketing icon.
        /// </summary>
        /// <value>The ticketing icon.</value>
        public string TicketingIcon
        {
            get
            {
                // Buying and cancelling share one button, so the icon, colour and title all follow
                // IsBought together.
                if (!this.IsBought)
                {
                    return Application.Current.Resources["BuyIcon"].ToString();
                }
                else
                {
                    return Application.Current.Resources["CancelBuyIcon"].ToString();
                }
            }
        }

        /// <summary>
        /// Gets the color of the ticketing.
        /// </summary>
        /// <value>The color of the ticketing.</value>
        public Color TicketingColor
        {
            get
            {
                if (!this.IsBought)
                {
                    return Color.Default;
                }
                else
                {
                    return (Color)Application.Current.Resources["RemoveActionColor"];
                }
            }
        }

        /// <summary>
        /// Gets the ticketing title.
        /// </summary>
        /// <value>The ticketing title.</value>
        public string TicketingTitle
        {
            get
            {
                if (!this.IsBought)
                {
                    return StringExtensions.LocalizeResx("Action_Buy");
                }
                else
                {
                    return StringExtensions.LocalizeResx("Action_CancelBuy");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show navigate icon].
        /// </summary>
        /// <value><c>true</c> if [show navigate icon]; otherwise, <c>false</c>.</value>
        public bool ShowNavigateIcon
        {
            // Navigation needs coordinates, so the navigate action is offered only when the venue
            // and its location are both present.
            get => this.model.VenueModel?.Location != null;
        }

        /// <summary>
        /// Gets the part of film package.
        /// </summary>
        /// <value>The part of film package.</value>
        public string PartOfFilmPackage
        {
            get
            {
                // Returns null for non-film events and for screenings of the event currently being
                // viewed, so the label appears only when the screening belongs to a different
                // event, such as a film package.
                if (this.model.EventType != EventType.FilmScreeningEvent ||
                    this.model.Event.SystemId == this.idEvent)
                {
                    return null;
                }

                return string.Format(StringExtensions.LocalizeResx("FilmDetailScreening_ScreeeingInFilmPackage"), this.model.Event.MainTitle);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bought.
        /// </summary>
        /// <value><c>true</c> if this instance is bought; otherwise, <c>false</c>.</value>
        public bool IsBought
        {
            get => this.model.IsBought;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is not bought.
        /// </summary>
        /// <value><c>true</c> if this instance is not bought; otherwise, <c>false</c>.</value>
        public bool IsNotBought
        {
            get => !this.model.IsBought;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has ticketing.
        /// </summary>
        /// <value><c>true</c> if this instance has ticketing; otherwise, <c>false</c>.</value>
        public bool HasTicketing
        {
            get
            {
                // Ticketing counts as available only when a ticketing module is supplied, it is
                // enabled, and it has an id; a null ticketing always gives false.
                if (this.Ticketing != null && this.Ticketing.IsTicketingEnabled)
                {
                    return this.Ticketing.TicketingId.HasValue;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ticketing visible.
        /// </summary>
        /// <value><c>true</c> if this instance is ticketing visible; otherwise, <c>false</c>.</value>
        public bool IsTicketingVisible
        {
            // Buying is hidden once the screening has ended, even when ticketing is available.
            get => this.HasTicketing && this.IsUpcoming;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is calendar visible.
        /// </summary>
        /// <value><c>true</c> if this instance is calendar visible; otherwise, <c>false</c>.</value>
        public bool IsCalendarVisible
        {
            // A bought screening cannot be added to or removed from the calendar through this
            // action, and neither can a past one.
            get => this.IsNotBought && this.IsUpcoming;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id => this.model.Id;

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public ScheduleItemType Type =>
            ScheduleItemType.Screening;

        /// <summary>
        /// Gets the notification title.
        /// </summary>
        /// <value>The notification title.</value>
        public string NotificationTitle
        {
            get
            {
                // Uses a generic localized title when the event has no main title, including an
                // empty one.
                if (string.IsNullOrEmpty(this.model.Event.MainTitle))
                {
                    return StringExtensions.LocalizeResx("Notification_ScreeningTitle");
                }
                else
                {
                    return this.model.Event.MainTitle;
                }
            }
        }

        /// <summary>
        /// Gets the notification message.
        /// </summary>
        /// <value>The notification message.</value>
        public string NotificationMessage
        {
            // The venue prefix and its separator are left out when there is no venue name, leaving
            // only the start time.
            get => (this.model.VenueModel?.DisplayName != null ? this.model.VenueModel.DisplayName + " - " : "") + this.model.Start.ToString();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is upcoming.
        /// </summary>
        /// <value><c>true</c> if this instance is upcoming; otherwise, <c>false</c>.</value>
        public bool IsUpcoming
        {
            // A screening still counts as upcoming while it is running: for example, one starting
            // at 20:00 with 90 minutes stays upcoming until 21:30. A missing duration counts as
            // zero.
            get => this.OrderDate.AddMinutes(this.DurationMinutes ?? 0) > DateTime.Now;
        }

        /// <summary>
        /// Gets the order date.
        /// </summary>
        /// <value>The order date.</value>
        public DateTime OrderDate
        {
            get => this.model.Start;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in mixed schedule.
        /// </summary>
        /// <value><c>true</c> if this instance is in mixed schedule; otherwise, <c>false</c>.</value>
        public bool IsInMixedSchedule
        {
            get => this.model.IsInMyProgram;
        }

        /// <summary>
        /// Gets the duration minutes.
        /// </summary>
        /// <value>The duration minutes.</value>
        public int? DurationMinutes => this.model?.DurationMinutes;

        /// <summary>
        /// Gets the ticketing.
        /// </summary>
        /// <value>The ticketing.</value>
        public ITicketing Ticketing { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [could overlap].
        /// </summary>
        /// <value><c>true</c> if [could overlap]; otherwise, <c>false</c>.</value>
        public bool CouldOverlap
        {
            get => this.couldOverlap;
            set
            {
                this.couldOverlap = value;
                // IsOverlapping depends on CouldOverlap, so bindings to it are notified here as
                // well.
                this.OnPropertyChanged(nameof(CouldOverlap));
                this.OnPropertyChanged(nameof(IsInMySchedule));
                this.OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is overlapping.
        /// </summary>
        /// <value><c>true</c> if this instance is overlapping; otherwise, <c>false</c>.</value>
        public bool IsOverlapping
        {
            get
            {
                // An item only shows as overlapping when it is actually in the schedule;
                // CouldOverlap alone is not enough.
                return this.IsInMySchedule && this.CouldOverlap;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is in my schedule].
        /// </summary>
        /// <value><c>true</c> if [is in my schedule]; otherwise, <c>false</c>.</value>
        public bool IsInMySchedule
        {
            get
            {
                return this.model.IsInMyProgram;
            }
        }

        /// <summary>
        /// opens the detail.
        /// </summary>
        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new FilmDetailPage(this.Screening.Event.SystemId, this.Screening.Event.MainTitle, this.Screening.EventType));
        }

        /// <summary>
        /// Refreshes the item actions icons.
        /// </summary>
        public void RefreshIcon()
        {
            this.OnPropertyChanged(nameof(IsBought));
            this.CreateItemActions();
        }

        /// <summary>
        /// Removes the item from ticketing.
        /// </summary>
        public async void RemoveIsBought()
        {
            // The local state is cleared and announced before the server call, so the UI updates
            // at once, even if the call later fails.
            this.model.IsBought = false;
            this.OnPropertyChanged(nameof(IsBought));
            this.OnPropertyChanged(nameof(IsNotBought));

            var screeningManager = new ScreeningManager();
            using (new ManagerAssistant(this, screeningManager, string.Empty, false, false, true, true))
            {
                await screeningManager.RemoveIsBoughtFromMyProgramScreening(model);
            }
        }

        /// <summary>
        /// Occurs when [buy click].
        /// </summary>
        public event EventHandler<ScreeningItemViewModel> BuyClick;

        /// <summary>
        /// Called when [navigate click].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnNavigateClick(ScreeningItemViewModel item)
        {
            NavigateClick?.Invoke(this, item);
        }

        /// <summary>
        /// Called when [buy click].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnBuyClick(ScreeningItemViewModel item)
        {
            BuyClick?.Invoke(this, item);
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <returns>Returns work data</returns>
        private string GetDescription()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append(this.model.Start.ToString(StringExtensions.LocalizeResx("Common_DateTimeScreeningFormat")));
            stringBuilder.Append(" - ");
            // The end time is the start plus the duration, shown with the time-only format; for
            // example, a 19:30 start and 105 minutes gives 21:15.
            stringBuilder.Append(this.model.Start.AddMinutes(this.model.DurationMinutes).ToString(StringExtensions.LocalizeResx("Common_TimeFormat")));

            // The address part is added only when a street exists; the city is appended only after
            // a street, never on its own.
            if (this.model.VenueModel != null &&
                !string.IsNullOrEmpty(this.model.VenueModel.Address?.Street))
            {
                stringBuilder.Append(" | ");
                stringBuilder.Append(this.model.VenueModel.Address.Street);

                if (!string.IsNullOrEmpty(this.model.VenueModel.Address.City))
                {
                    stringBuilder.Append(", ");
                    stringBuilder.Append(this.model.VenueModel.Address.City);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Creates the item actions.
        /// </summary>
        private void CreateItemActions()
        {
            var itemActions = new List<ItemAction>();

            // The order of these checks fixes the order of the buttons: navigate, then calendar,
            // then ticketing.
            if (this.ShowNavigateIcon)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = (string)Application.Current.Resources["NavigateIcon"],
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => this.OnNavigateClick(this),
                    Title = StringExtensions.LocalizeResx("Action_Navigation"),
                });
            }

            if (this.IsCalendarVisible)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = this.Icon,
                    IconColor = this.IconColor,
                    Title = this.CalendarTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeRegular"],
                    ClickedAction = async () => await this.MyProgramClicked(),
                    IsInBackgroundWorking = this.IsInBackgroundWorking,
                });
            }

            if (this.IsTicketingVisible)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = this.TicketingIcon,
                    IconColor = this.TicketingColor,
                    Title = this.TicketingTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = () => this.OnBuyClick(this),
                });
            }

            this.ItemActions = itemActions;
        }

        /// <summary>
        /// Called when [is in background working changed].
        /// </summary>
        protected override void IsInBackgroundWorkingChanged()
        {
            base.IsInBackgroundWorkingChanged();

            // Rebuilding here lets the calendar action pick up the new busy state.
            this.CreateItemActions();
        }

        /// <summary>
        /// My the program clicked.
        /// </summary>
        private async Task MyProgramClicked()
        {
            var userManager = UserManager.Instance;

            if (userManager.IsLoggedIn)
            {
                // A logged-in user cannot toggle items listed as non-removable for the account; a
                // toast is shown instead and nothing changes. Anonymous users skip this check.
                if (userManager.CurrentUser.Permissions?.AccountNonRemovableItems != null &&
                    userManager.CurrentUser.Permissions.AccountNonRemovableItems.Count(a => a.Id == this.model.Id) > 0)
                {
                    ToastNotification.Notify(StringExtensions.LocalizeResx("CannotRemoveFromSchedule"));
                    return;
                }
            }

            if (this.model.IsInMyProgram)
            {
                // The callback rebuilds the actions so the icon, colour and title reflect the new
                // program state.
                await this.RemoveFromMyProgram(this.model, () =>
                {
                    this.CreateItemActions();
                });
            }
            else
            {
                await this.AddToMyProgram(this.model, () =>
                {
                    this.CreateItemActions();
                });
            }
        }
    }
}
