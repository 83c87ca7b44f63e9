/*
 * Backs the detail screen for a single public event. Loading checks favourite status, formats the
 * event's fields into bindable strings, and obtains a ticketing object. It then builds the
 * action-button list and starts fetching gallery photos one at a time. The action list is always
 * rebuilt whole by CreateItemActions, because each button copies its icon, title and busy flag
 * when it is built. Adding to or removing from the schedule is delegated to the item view model
 * passed in, and the schedule-related interface members read straight through to it.
 * CancelTokenCanBeCancelled is shared between the gallery loader and the gallery command, and
 * CanBeCancelled reports it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Tools;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Device = Skeleton.Mobile.Framework.Device.Device;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Combines the cancellable-loading base with the schedule item contract, so the same object
    /// can stand in for the event wherever schedule items are handled.
    /// </summary>
    class PublicEventDetailViewModel
        : CancellationViewModel, IScheduleItemViewModel
    {
        /// <summary>
        /// Source event. LoadDataInternal tolerates null, but almost every other member
        /// dereferences it without a check, so it must be non-null once loading has succeeded.
        /// </summary>
        private readonly PublicEvent model;
        /// <summary>
        /// Supplies the schedule identity members and performs the actual add and remove for the
        /// calendar action.
        /// </summary>
        private readonly PublicEventItemViewModel itemViewModel;

        #region observable properties

        /// <summary>
        /// Plain field with no change notification; it reaches the UI only through the calendar
        /// ItemAction, so CreateItemActions must run after every change to it.
        /// </summary>
        private bool isCalendarInBackgroundWorking;
        private bool couldOverlap;
        private bool isFavorite;
        private bool isLoadingGalleryPhotos;
        private ObservableCollection<byte[]> photos;
        private byte[] photo;
        private string title;
        private string date;
        private string times;
        private string venue;
        private string description;
        private string types;
        private List<Category> categories;
        private string categoriesString;
        private string tags;
        private List<ItemAction> itemActions;

        #endregion observable properties

        #region constructors

        public PublicEventDetailViewModel(PublicEvent model, PublicEventItemViewModel itemViewModel)
        {
            this.model = model;
            this.itemViewModel = itemViewModel;

            // Starts as cancellable; OpenGalleryCommand_Execute clears this and LoadGalleryImages
            // sets it back when it finishes.
            CancelTokenCanBeCancelled = true;

            // Favorite and Share go through SafetyCommand, while the gallery command is a plain
            // Xamarin Command bound to an async void handler.
            FavoriteClickedCommand = new SafetyCommand(Favorite);
            ShareClickedCommand = new SafetyCommand(Share);
            OpenGalleryCommand = new Command(OpenGalleryCommand_Execute);
        }

        #endregion constructors

        #region public methods

        protected override async Task<bool> LoadDataInternal()
        {
            // Uses ?. so the record is still written, with an empty id, when the model is null.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, $"Going to open PublicEventDetailPage. Id = {this.model?.SystemId}.");

            if (this.model != null)
            {
                // Ticketing must be assigned before CreateItemActions, because IsTicketingVisible
                // reads it; in the other order the buy button would never be added.
                await CheckIfFavorite();
                SetDisplayData();
                Ticketing = await TicketingFactory.GetTicketing(this.model, null);
                CreateItemActions();
                // The returned task is not awaited, so loading reports success before any photo
                // arrives, and photos appear later through property notifications.
                LoadGalleryImages(CancelToken);
            }
            else
            {
                // With no event there is nothing to show, so the page is popped and listeners are
                // told through the messaging centre before failure is reported.
                await RootNavigationPage.PopAsync();
                MessagingCenter.Send(this, "PublicEventDetailFailed");

                return false;
            }

            return true;
        }

        protected override bool CanBeCancelled()
        {
            return CancelTokenCanBeCancelled;
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Downloads each referenced photo in sequence at large size, appending it as it arrives so
        /// the gallery fills progressively. Null results are skipped, so Photos may end up shorter
        /// than model.Photos. When there are no photos it only resets the two flags at the end.
        /// </summary>
        private async Task LoadGalleryImages(CancellationToken cancellationToken)
        {
            if (model?.Photos?.Count > 0)
            {
                IsLoadingGalleryPhotos = true;
                // Raised before Photos is replaced, so the counter shows "0/N" while the first
                // download runs; with three photos it then reads "1/3", "2/3" and finally "3".
                OnPropertyChanged(nameof(NumberOfPhotos));
                // A fresh collection on every call, so a repeated load does not append duplicates
                // to an earlier list.
                Photos = new ObservableCollection<byte[]>();

                var documentManager = new DocumentManager();
                using (new ManagerAssistant(this, documentManager, string.Empty, false, false, true))
                {                    
                    foreach (var documentRef in model.Photos)
                    {
                        var image = await documentManager.GetDocument(documentRef, DocumentSize.Large, cancellationToken);

                        if (image != null)
                        {
                            Photos.Add(image);
                        }

                        // Photo stays null while downloads fail, so the first non-null image
                        // becomes the cover photo, not necessarily the first reference.
                        if (this.Photo == null)
                            this.Photo = image;

                        // EnablePhotoZoom and NumberOfPhotos are computed from the collection, so
                        // they need explicit notification after each add.
                        OnPropertyChanged(nameof(EnablePhotoZoom));
                        OnPropertyChanged(nameof(NumberOfPhotos));
                    }
                }
            }

            // Restores cancellability that opening the gallery may have cleared while downloads
            // were still running.
            CancelTokenCanBeCancelled = true;
            IsLoadingGalleryPhotos = false;
        }

        /// <summary>
        /// Queries stored favourite state for this event id under the PublicEvent type; the result
        /// drives IsFavorite and its binding.
        /// </summary>
        private async Task CheckIfFavorite()
        {
            var manager = new FavoriteItemManager();
            using (new ManagerAssistant(this, manager, string.Empty, false, false, true))
            {
                IsFavorite = await manager.CheckFavoriteItem(model.SystemId, EventType.PublicEvent);
            }
        }

        /// <summary>
        /// Copies model values into the bindable strings. Times is "start - end": when the end
        /// falls on a different day of the year, the end is shown with the date-time format instead
        /// of the time-only format, so an event running past midnight still reads unambiguously.
        /// </summary>
        private void SetDisplayData()
        {
            this.Title = this.model.MainTitle;
            this.Date = this.model.Start.ToString("Common_DateFormat".LocalizeResx());
            var separator = " - ";
            var times = new List<string>();
            times.Add(this.model.Start.ToString("Common_TimeFormat".LocalizeResx()));
            times.Add(this.model.End.DayOfYear != this.model.Start.DayOfYear
                ? this.model.End.ToString("Common_DateTimeFormat".LocalizeResx())
                : this.model.End.ToString("Common_TimeFormat".LocalizeResx()));
            this.Times = string.Join(separator, times);
            // Falls back to the short description when the full one is null or empty.
            this.Description = string.IsNullOrEmpty(this.model.Description) ? this.model.DescriptionShort : this.model.Description;
            this.Categories = model.CategoriesData;
            // Null lists give null strings rather than empty ones, and both Types and Tags follow
            // the same pattern.
            this.CategoriesString = model.Categories != null
                ? string.Join(", ", model.Categories)
                : null;
            this.Types = model.Types != null
                ? string.Join(", ", model.Types)
                : null;
            this.Tags = model.Tags != null
                ? string.Join(", ", model.Tags)
                : null;
            this.Venue = model.Venue;
        }

        /// <summary>
        /// Builds up to three buttons in the fixed order navigate, calendar, ticketing, each shown
        /// only when its visibility property holds. Assigning a new list, instead of mutating the
        /// old one, is what raises the ItemActions change for the view.
        /// </summary>
        private void CreateItemActions()
        {
            var itemActions = new List<ItemAction>();

            if (ShowNavigateIcon)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = (string)Application.Current.Resources["NavigateIcon"],
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = async () => { await OnNavigateClick(); },
                    Title = "Action_Navigation".LocalizeResx()
                });
            }

            // The calendar button's icon, colour and title depend on model.IsInMyProgram at build
            // time, so a rebuild is needed after membership changes.
            if (IsCalendarVisible)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = CalendarIcon,
                    IconColor = IconColor,
                    Title = CalendarTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeRegular"],
                    ClickedAction = async () => { await MyProgramClicked(); },
                    IsInBackgroundWorking = isCalendarInBackgroundWorking
                });
            }

            if (IsTicketingVisible)
            {
                itemActions.Add(new ItemAction
                {
                    Icon = TicketingIcon,
                    IconColor = TicketingColor,
                    Title = TicketingTitle,
                    FontFamily = (string)Application.Current.Resources["FontAwesomeSolid"],
                    ClickedAction = async () => { await OnBuyClick(); }
                });
            }

            ItemActions = itemActions;
        }

        /// <summary>
        /// Toggles favourite status. IsFavorite is flipped whether or not the manager reports
        /// success; the toast, and the analytics event on add, fire only on success.
        /// </summary>
        private async Task Favorite()
        {
            var manager = new FavoriteItemManager();
            if (IsFavorite)
            {
                var result = await manager.RemoveFavoriteItem(model.SystemId, EventType.PublicEvent);
                IsFavorite = false;
                if (result)
                {
                    ToastNotification.Notify("PublicEventDetail_RemoveFavoriteSucceededMessage".LocalizeResx());
                }
            }
            else
            {
                var result = await manager.AddFavoriteItem(model.SystemId, EventType.PublicEvent);
                IsFavorite = true;
                if (result)
                {
                    ToastNotification.Notify("PublicEventDetail_AddFavoriteSucceededMessage".LocalizeResx());
                    (DependencyService.Get<IFirebaseAnalyticsService>())?.LogEvent(
                        "PublicEvent_AddedToFavorites",
                        FirebaseAnalyticsParameterName.ItemId, model.SystemId.ToString());
                }
            }
        }

		/// <summary>
		/// Shares plain text made of the configured festival name and the event title, for example
		/// "Festival: Opening Night".
		/// </summary>
		private async Task Share()
		{
			var configuration = await DataManager.GetConfiguration();
			var message = $"{configuration.FestivalName}: {this.model.MainTitle}";
			Device.Instance.Dialogs.ShareText(message);
		}

		#endregion private methods

		#region properties

        /// <summary>
        /// Icon, colour and title below are derived on every read from model state; none of them
        /// raise change notifications themselves.
        /// </summary>
        public string CalendarIcon
        {
            get
            {
                if (model.IsInMyProgram)
                {
                    return Application.Current.Resources["RemoveScreeningIcon"].ToString();
                }

                return Application.Current.Resources["AddScreeningIcon"].ToString();
            }
        }
        public Color IconColor
        {
            get
            {
                if (model.IsInMyProgram)
                {
                    return (Color)Application.Current.Resources["RemoveActionColor"];
                }

                return Color.Default;
            }
        }
        public string CalendarTitle
        {
            get
            {
                if (model.IsInMyProgram)
                {
                    return "Action_RemoveFromCalendar".LocalizeResx();
                }

                return "Action_AddToCalendar".LocalizeResx();
            }
        }
        /// <summary>
        /// Ticketing appearance switches between buy and cancel variants based on the model's
        /// IsBought flag.
        /// </summary>
        public string TicketingIcon
	    {
		    get
		    {
			    if (IsBought)
			    {
				    return Application.Current.Resources["CancelBuyIcon"].ToString();
			    }

			    return Application.Current.Resources["BuyIcon"].ToString();
		    }
	    }
        public Color TicketingColor
        {
            get
            {
                if (IsBought)
                {
                    return (Color)Application.Current.Resources["RemoveActionColor"];
                }

                return Color.Default;
            }
        }
        public string TicketingTitle
	    {
		    get
		    {
			    if (IsBought)
			    {
				    return "Action_CancelBuy".LocalizeResx();
			    }

			    return "Action_Buy".LocalizeResx();
		    }
	    }
        /// <summary>
        /// Navigation needs a venue location; a venue without one hides the button, and
        /// OnNavigateClick repeats this check.
        /// </summary>
        public bool ShowNavigateIcon => this.model.VenueModel?.Location != null;

        public bool IsBought => model.IsBought;
        public bool IsNotBought => !model.IsBought;
        /// <summary>
        /// The calendar action is offered only for events that are not bought and have not yet
        /// ended.
        /// </summary>
        public bool IsCalendarVisible => IsNotBought && IsUpcoming;

        /// <summary>
        /// Compares the event end with local current time, so an event whose end has passed is no
        /// longer upcoming even if it is still the same day.
        /// </summary>
        public bool IsUpcoming => this.model.End > DateTime.Now;
	    /// <summary>
	    /// Ticketing counts as available only when the object exists, is enabled, and carries an
	    /// id.
	    /// </summary>
	    public bool HasTicketing => (Ticketing != null && Ticketing.IsTicketingEnabled && Ticketing.TicketingId != null);

	    public bool IsTicketingVisible => HasTicketing && IsUpcoming;

	    public ITicketing Ticketing { get; private set; }

        /// <summary>
        /// These schedule members read straight through to the item view model, so both objects
        /// report the same identity, order and duration.
        /// </summary>
        public int Id => itemViewModel.Id;

        public ScheduleItemType Type => itemViewModel.Type;

        public string NotificationTitle => itemViewModel.NotificationTitle;

        public string NotificationMessage => itemViewModel.NotificationMessage;

        public DateTime OrderDate => itemViewModel.OrderDate;

        public int? DurationMinutes => itemViewModel.DurationMinutes;

        public bool IsInMixedSchedule => itemViewModel.IsInMixedSchedule;

        /// <summary>
        /// Setting this also notifies IsInMySchedule and IsOverlapping, because IsOverlapping is
        /// derived from it.
        /// </summary>
        public bool CouldOverlap
        {
            get => couldOverlap;
            set
            {
                couldOverlap = value;
                OnPropertyChanged(nameof(CouldOverlap));
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
            }
        }
        /// <summary>
        /// True only when the event is in the user's program and has been flagged as possibly
        /// overlapping another item.
        /// </summary>
        public bool IsOverlapping => IsInMySchedule && CouldOverlap;

        public bool IsInMySchedule => model.IsInMyProgram;

        public bool IsFavorite
        {
            get => isFavorite;
            set
            {
                isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        }

        public bool CancelTokenCanBeCancelled { get; set; }
        public bool IsLoadingGalleryPhotos
        {
            get => isLoadingGalleryPhotos;
            set
            {
                isLoadingGalleryPhotos = value;
                OnPropertyChanged(nameof(IsLoadingGalleryPhotos));
            }
        }
        public ObservableCollection<byte[]> Photos
        {
            get => photos;
            set
            {
                photos = value;
                OnPropertyChanged(nameof(Photos));
            }
        }

        public bool EnablePhotoZoom => photos?.Count > 0;

        /// <summary>
        /// Shows progress while photos are still missing: 2 loaded of 5 referenced gives "2/5".
        /// Once the counts match it shows just the total, "5". Nulls in Photos are not counted.
        /// </summary>
        public string NumberOfPhotos => (Photos?.Count(x => x != null) ?? 0) < (model?.Photos?.Count ?? 0)
            ? $"{Photos?.Count(x => x != null) ?? 0}/{model?.Photos?.Count ?? 0}"
            : (model?.Photos?.Count ?? 0).ToString();

        public byte[] Photo
        {
            get => photo;
            set
            {
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        public string Title 
        { 
            get => title;
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Date
        {
            get => date;
            set
            {
                date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public string Times
        {
            get => times;
            set
            {
                times = value;
                OnPropertyChanged(nameof(Times));
            }
        }

        public string Venue
        {
            get => venue;
            set
            {
                venue = value;
                OnPropertyChanged(nameof(Venue));
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string Types
        {
            get => types;
            set
            {
                types = value;
                OnPropertyChanged(nameof(Types));
            }
        }

        public List<Category> Categories
        {
            get => categories;
            set
            {
                categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        public string CategoriesString
        {
            get => categoriesString;
            set
            {
                categoriesString = value;
                OnPropertyChanged(nameof(CategoriesString));
            }
        }

        public string Tags
        {
            get => tags;
            set
            {
                tags = value;
                OnPropertyChanged(nameof(Tags));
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

        #endregion properties

        /// <summary>
        /// Builds the destination text from venue name, street and city, dropping empty parts. For
        /// example "Hall A", a null street and "Brno" give "Hall A, Brno". Navigation starts only
        /// after the user confirms with Yes in the dialog.
        /// </summary>
        private async Task OnNavigateClick()
        {
            if (this.model.VenueModel?.Location != null)
            {
                var destination = string.Join(", ", new List<string>
                {
                    this.model.VenueModel?.DisplayName,
                    this.model.VenueModel?.Address?.Street,
                    this.model.VenueModel?.Address?.City,
                }.Where(x => !string.IsNullOrEmpty(x)));

#pragma warning disable 4014
                var result = await Device.Instance.Dialogs.ShowDialog(
                    "Venue_NavigateTitle".LocalizeResx(), "Venue_NavigateToVenue".LocalizeResx(),
                    "Yes".LocalizeResx(), "No".LocalizeResx());

                if (result == DialogResult.Yes)
                {
                    await GpsNavigationHelper.NavigateToVenue(this.model.VenueModel.Location, destination);
                }
#pragma warning restore 4014
            }
        }

        /// <summary>
        /// Chooses buy or cancel from the current IsBought state; with no ticketing object the
        /// click does nothing.
        /// </summary>
        private async Task OnBuyClick()
		{
			if (Ticketing != null)
			{
				if (IsBought)
				{
					await CancelBuy();
				}
				else
				{
					await Buy();
				}
			}
		}

        /// <summary>
        /// When a purchase succeeds, the event is saved into the user's schedule with the true
        /// flag. The actions are then rebuilt inside the manager scope so the ticketing button
        /// reflects the new state.
        /// </summary>
        private async Task Buy()
        {
            var result = false;
            if (Ticketing != null)
            {
                result = await Ticketing.BuyTicket();
            }
            else
            {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Critical,
                    "Can't buy ticket, because ticketing is null");
            }

            if (result)
            {
                var manager = new EventManager();

                using (new ManagerAssistant(this, manager, string.Empty, false, false, true))
                {
                    await manager.SaveMySchedulePublicEvent(this.model, true);
                    CreateItemActions();
                }
            }
        }

		/// <summary>
		/// When a cancellation succeeds, the local model is marked not bought and its dependent
		/// properties are notified. The stored flag is then removed through the event manager, and
		/// the actions are rebuilt so the calendar button can reappear.
		/// </summary>
		private async Task CancelBuy()
		{
			var result = false;
			if (Ticketing != null)
			{
				result = await Ticketing.CancelTicket();
			}
			else
			{
				await ErrorLog.Instance.AddRecord(ErrorTypes.Critical,
					"Can't cancel ticket, because ticketing is null");
			}

			if (result)
			{
				model.IsBought = false;
				OnPropertyChanged(nameof(IsBought));
				OnPropertyChanged(nameof(IsNotBought));

				var manager = new EventManager();
				using (new ManagerAssistant(this, manager, string.Empty, false, false, true))
				{
					await manager.RemoveIsBoughtFromPublicEvent(this.model);
				}
				
				CreateItemActions();
			}
		}

        /// <summary>
        /// Refuses to change schedule membership for items listed as non-removable on a logged-in
        /// account. If Permissions or the list is null, the comparison evaluates to false and the
        /// toggle proceeds.
        /// </summary>
        private async Task MyProgramClicked()
        {
            if (UserManager.Instance.IsLoggedIn
                && UserManager.Instance.CurrentUser.Permissions?.AccountNonRemovableItems?.Count(x => x.Id == model.SystemId) > 0)
            {
                ToastNotification.Notify("CannotRemoveFromSchedule".LocalizeResx());
                return;
            }

            if (model.IsInMyProgram)
            {
                // Each branch rebuilds the action list twice: once so the calendar button shows
                // its busy state during the awaited call, and once to show the result.
                isCalendarInBackgroundWorking = true;
                CreateItemActions();
                await itemViewModel.RemoveFromMySchedule();
                isCalendarInBackgroundWorking = false;
                CreateItemActions();
            }
            else
            {
                isCalendarInBackgroundWorking = true;
                CreateItemActions();
                await itemViewModel.AddToMySchedule();
                isCalendarInBackgroundWorking = false;
                CreateItemActions();
            }
        }

        /// <summary>
        /// Opens the gallery only when at least one photo has loaded. Cancellability is cleared
        /// before pushing the page, so leaving this page for the gallery is not reported as
        /// cancellable while photos may still be downloading.
        /// </summary>
        private async void OpenGalleryCommand_Execute(object obj)
        {
            if (EnablePhotoZoom)
            {
                (DependencyService.Get<IFirebaseAnalyticsService>())?.LogEvent(
                    "PublicEventDetail_GalleryOpened",
                    FirebaseAnalyticsParameterName.ItemId, model.SystemId.ToString());

                CancelTokenCanBeCancelled = false;
                await RootNavigationPage.PushAsync(new ImagesPage(Photos, Title));
            }
        }

        /// <summary>
        /// Bound by the view; assigned once in the constructor.
        /// </summary>
        public ICommand FavoriteClickedCommand { get; private set; }
        public ICommand ShareClickedCommand { get; private set; }
        public Command OpenGalleryCommand { get; private set; }

        public void OpenDetail()
        {
        }
    }
}
