/*
 * Drives the festival overview screen. On load it sets the page title from configuration and fills
 * the user header. It then reads the allowed menu items to decide which login options, news
 * section and tiles appear, and fills three short lists: at most one news item, the first upcoming
 * schedule entry, and at most three festival program entries. Photos for those lists load on
 * fire-and-forget tasks after each list is filled. A schedule change, whether from a
 * MessagingCenter message or from an item's ticket callback, reloads the schedule and program
 * lists. The Empty/NotEmpty flags combine list counts with each section's expand flag, so both are
 * re-notified whenever either changes.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Tools;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Framework.Data.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Framework.Tools.Collections;
using Skeleton.Mobile.Framework.Error.Log;
using System.IO;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Overrides LoadDataInternal from CancellationViewModel and reads its CancelToken; all other
    /// state lives in the bound properties and the backing fields at the end.
    /// </summary>
    internal class OverviewViewModel : CancellationViewModel
    {
        #region Properties

        /// <summary>
        /// Raised with a null sender and EventArgs.Empty once MyScheduleItemChaged_Execute has
        /// reloaded both the schedule and the program lists.
        /// </summary>
        public EventHandler MyProgramItemChaged { get; set; }
        public EventHandler CreateNews { get; set; }
        /// <summary>
        /// Holds the custom-page update that LoadNews starts without awaiting; GoToDetail awaits it
        /// so navigation waits until that update has finished.
        /// </summary>
        Task customPagesUpdateTask;

        #endregion



        #region constructors
        /// <summary>
        /// Creates empty collections first, so bindings and the Empty/NotEmpty checks see a count
        /// of 0 rather than null before the first load. The expand setters below read
        /// Application.Current.Resources, so the arrow icon resources must be available when this
        /// runs.
        /// </summary>
        public OverviewViewModel()
        {
            FestivalProgramItems = new ObservableRangeCollection<IScheduleItemViewModel>();
            MyScheduleItems = new ObservableRangeCollection<IScheduleItemViewModel>();
            NewsItems = new ObservableRangeCollection<NewsItemViewModel>();


            Banner = ImageSource.FromFile("banner.png");
            LoginCommand = new Command(LoginCommand_Execute);
            EventiveLoginCommand = new Command(EventiveLoginCommand_Execute);

            // Going through the setter also sets IconCodeNews to the up arrow; the explicit icon
            // assignments further down set the same value again.
            IsExpandedNews = true;
            NewsItemTappedCommand = new Command(NewsItemTappedCommand_Execute);
            ShowMoreNewsCommand = new Command(ShowMoreNewsCommand_Execute);
            NewsExpandCommand = new Command(NewsExpandCommand_Execute);

            IsExpandedMySchedule = true;
            ShowMoreMyScheduleCommand = new Command(ShowMoreMyScheduleCommand_Execute);
            MyScheduleExpandCommand = new Command(MyScheduleExpandCommand_Execute);

            IsExpandedFestivalProgram = true;
            ShowMoreFestivalProgramCommand = new Command(ShowMoreFestivalProgramCommand_Execute);
            FestivalProgramExpandCommand = new Command(FestivalProgramExpandCommand_Execute);

            GoToPublicEvetsCommand = new Command(GoToPublicEvetsCommand_Execute);

            IconCodeNews = Application.Current.Resources["ArrowUpIcon"].ToString();
            IconCodeMySchedule = Application.Current.Resources["ArrowUpIcon"].ToString();
            IconCodeFestivalProgram = Application.Current.Resources["ArrowUpIcon"].ToString();

            // Any IScheduleItemViewModel that sends "MyScheduleStatusChanged" makes this instance
            // reload its schedule and program lists; the subscription is keyed on this instance.
            MessagingCenter.Subscribe<IScheduleItemViewModel>(this, "MyScheduleStatusChanged", async (sender) => {
                MyScheduleItemChaged_Execute(this, null);
            }, null);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Load order matters. The menu configuration must run before the news load because it sets
        /// IsNewsEnabled, and the collections are replaced before the loaders refill them in place.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            var configuration = await DataManager.GetConfiguration();
            PageTitle = configuration.FestivalName;

            // Fills Username and UserPhoto from UserManager before anything else is fetched.
            LoadPage();

            await ConfigureByMenuItems();

            // Replacing the instances, rather than clearing them, raises PropertyChanged for each
            // list, so views rebind to the fresh empty collections.
            FestivalProgramItems = new ObservableRangeCollection<IScheduleItemViewModel>();
            MyScheduleItems = new ObservableRangeCollection<IScheduleItemViewModel>();
            NewsItems = new ObservableRangeCollection<NewsItemViewModel>();

            // When news is disabled NewsItems stays empty, so IsNewsEmpty is true whenever the
            // news section is expanded.
            if (IsNewsEnabled)
            {
                await LoadNews();
            }
            await LoadMyScheduleData();
            await LoadFestivalProgramData();

            // These computed properties have no setters, so they are re-notified here once every
            // loader has finished.
            OnPropertyChanged(nameof(IsNewsEmpty));
            OnPropertyChanged(nameof(IsNewsNotEmpty));

            OnPropertyChanged(nameof(IsMyScheduleEmpty));
            OnPropertyChanged(nameof(IsMyScheduleNotEmpty));

            OnPropertyChanged(nameof(IsFestivalProgramEmpty));
            OnPropertyChanged(nameof(IsFestivalProgramNotEmpty));
            this.SetBackgroundWorking(false);
            return true;
        }

        /// <summary>
        /// Picks the private menu list when logged in and the public one otherwise, then derives
        /// login and news availability and both tiles from it. The ManagerAssistant is disposed
        /// when the method returns.
        /// </summary>
        private async Task ConfigureByMenuItems()
        {
            var manager = new AllowedListManager();
            using var assistant = new ManagerAssistant(this, manager);

            List<MenuItemData> menuItemDatas;
            if (IsLoggedIn)
                menuItemDatas = await manager.PrivateTypes();
            else
                menuItemDatas = await manager.PublicTypes();

            // Login stays enabled once the user is logged in, even if the menu lists no login
            // entry. A FenrilorLoginOptions entry enables both login kinds.
            IsLoginEnabled = CheckIfMenuContainItem(menuItemDatas, MenuItemType.Login) ||
                             CheckIfMenuContainItem(menuItemDatas, MenuItemType.FenrilorLoginOptions) ||
                             IsLoggedIn;

            IsEventiveLoginEnabled = CheckIfMenuContainItem(menuItemDatas, MenuItemType.EventiveLogin) ||
                                     CheckIfMenuContainItem(menuItemDatas, MenuItemType.FenrilorLoginOptions) ||
                                     IsEventiveLoggedIn;

            IsNewsEnabled = CheckIfMenuContainItem(menuItemDatas, MenuItemType.News);

            // Only the first FestivalProgram entry is used. Its FontFamily is a resource key, and
            // that resource's ToString becomes the font family.
            var tileFestivalProgramLayout = menuItemDatas.Where(x => x.ItemType == MenuItemType.FestivalProgram).FirstOrDefault();
            if (tileFestivalProgramLayout != null)
            {
                IsFestivalProgramTileVisible = true;
                FestivalProgramMenuItemFontFamily = Application.Current.Resources[tileFestivalProgramLayout.FontFamily].ToString();
                FestivalProgramMenuItemIcon = tileFestivalProgramLayout.Icon;
                FestivalProgramMenuItemTitle = tileFestivalProgramLayout.Title;
            }
            else
            {
                // Fallback values keep the tile's font, icon and title bindings filled even when
                // the tile is hidden.
                IsFestivalProgramTileVisible = false;
                FestivalProgramMenuItemFontFamily = (string)Application.Current.Resources["FontAwesomeRegular"];
                FestivalProgramMenuItemIcon = (string)Application.Current.Resources["ProgramIcon"];
                FestivalProgramMenuItemTitle = "Festival program";
            }

            // Same scheme as the festival program tile, applied to the first PublicEvents entry.
            var tilePublicEventsLayout = menuItemDatas.Where(x => x.ItemType == MenuItemType.PublicEvents).FirstOrDefault();
            if (tilePublicEventsLayout != null)
            {
                IsPublicEventsTileVisible = true;
                PublicEventsMenuItemFontFamily = Application.Current.Resources[tilePublicEventsLayout.FontFamily].ToString();
                PublicEventsMenuItemIcon = tilePublicEventsLayout.Icon;
                PublicEventsMenuItemTitle = tilePublicEventsLayout.Title;
            }
            else
            {
                IsPublicEventsTileVisible = false;
                PublicEventsMenuItemFontFamily = (string)Application.Current.Resources["FontAwesomeRegular"];
                PublicEventsMenuItemIcon = (string)Application.Current.Resources["PublicEventIcon"];
                PublicEventsMenuItemTitle = "Public events";
            }
        }

        /// <summary>
        /// Returns true when at least one entry has the given type; an empty list gives false.
        /// </summary>
        private bool CheckIfMenuContainItem(List<MenuItemData> menuObjects, MenuItemType type)
        {
            return menuObjects.Any(item => item.ItemType == type);
        }

        /// <summary>
        /// Fire-and-forget: the caller returns at once, and photos load one after another only for
        /// items that implement IPhotoItemViewModel.
        /// </summary>
        void StartLoadPhoto(ObservableRangeCollection<IScheduleItemViewModel> items)
        {
            Task.Run(async () => {
                foreach (var item in items)
                {
                    if (item is IPhotoItemViewModel photoItem)
                    {
                        await photoItem.LoadPhoto();
                    }
                }
            });
        }

        /// <summary>
        /// Reads the picture size once before starting the task. The loop stops as soon as
        /// CancelToken is cancelled, and items without a DocumentId keep their Photo. At the end
        /// the list is assigned back to NewsItems, which raises PropertyChanged so views refresh.
        /// </summary>
        void StartLoadPhoto(ObservableRangeCollection<NewsItemViewModel> items, CancellationToken token)
        {
            var size = NewsManager.Instance.DefaultPictureSize;

            Task.Run(async () => {
                foreach (var item in items)
                {
                    if (CancelToken.IsCancellationRequested)
                        break;
                    if (item.DocumentId != null)
                        item.Photo = await NewsManager.Instance.GetNewsPhoto(item.DocumentId.Value, item.DocumentHash, size, CancelToken);
                }
                NewsItems = items;
            });
        }

        /// <summary>
        /// Acts only when the venue has a location. The destination joins the non-empty parts with
        /// ", "; for example "Hall A", a null street and "Springfield" give "Hall A, Springfield".
        /// Navigation starts only if the first button ("Yes") is chosen.
        /// </summary>
        async void Navigate_Click(object sender, AbsProgramItemViewModel item)
        {
            if (item.Screening.VenueModel?.Location != null)
            {
                var sep = ", ";
                var destination = string.Join(sep, new List<string> { item.Screening.VenueModel.DisplayName, item.Screening.VenueModel.Address?.Street, item.Screening.VenueModel.Address?.City }
                                                                             .Where(x => !string.IsNullOrEmpty(x)));

                var answer = await Framework.Device.Device.Instance.Dialogs.ShowDialog("Navigation", $"Navigate to venue {item.Screening.VenueModel.DisplayName}?", "Yes", "No");
                if (answer == Framework.Device.Tools.DialogResult.FirstButton)
                    await GpsNavigationHelper.NavigateToVenue(item.Screening.VenueModel.Location, destination);
            }
        }

        /// <summary>
        /// Reloads the schedule before the program, so both lists reflect the change before
        /// MyProgramItemChaged fires; sender and e are not read.
        /// </summary>
        private async void MyScheduleItemChaged_Execute(object sender, IScheduleItemViewModel e)
        {
            await LoadMyScheduleData();
            await LoadFestivalProgramData();
            MyProgramItemChaged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Hands this method, Navigate_Click and Ticketing_Click to the item builder as callbacks.
        /// </summary>
        private async Task LoadMyScheduleData()
        {
            var items = await FenrilorItemsTools.GetMyScheduleItemsList(this, Navigate_Click, Ticketing_Click, MyScheduleItemChaged_Execute);

            if (items != null)
            {
                // Keeps only upcoming entries and shows just the first; for example, 5 entries
                // with 2 past leave 3, and only the earliest of those 3 in list order is added.
                items = items.Where(x => x.IsUpcoming)
                             .ToList();
                MyScheduleItems.Clear();
                if (items.Count > 0)
                {
                    // The overlap check is computed only for the single entry that is shown.
                    items[0].CouldOverlap = await MyProgramExtensions.CouldOverlap(items[0], this);
                    MyScheduleItems.Add(items[0]);
                }
                OnPropertyChanged(nameof(IsMyScheduleEmpty));
                OnPropertyChanged(nameof(IsMyScheduleNotEmpty));
                StartLoadPhoto(MyScheduleItems);
            }
            else
            {
                // A null result empties the list.
                MyScheduleItems.Clear();
            }
        }

        /// <summary>
        /// Toggles the ticket state: it cancels when the ticket is already bought and buys
        /// otherwise. After either succeeds it reloads the program and then the schedule. The same
        /// error record is written when the item is no longer upcoming.
        /// </summary>
        private async void Ticketing_Click(object sender, AbsProgramItemViewModel e)
        {
            if (e.Ticketing != null && e.IsUpcoming)
            {
                var result = false;
                if (e.IsBought)
                {
                    result = await e.Ticketing.CancelTicket();
                    if (result)
                    {
                        // The bought flag is cleared only after the cancel succeeds; on failure
                        // the item keeps its state.
                        e.RemoveIsBought();
                        e.RefreshIcon();
                    }
                }
                else
                {
                    result = await e.Ticketing.BuyTicket();
                    if (result)
                    {
                        // After a successful purchase the screening is saved to my program with
                        // true; the assistant is disposed at the end of this inner block.
                        var dataManager = new ScreeningManager();
                        using var assistant = new ManagerAssistant(this, dataManager);
                        await dataManager.SaveMyProgramScreening(e.Screening, true);
                        e.RefreshIcon();
                    }
                }
                if (result)
                {
                    await LoadFestivalProgramData();
                    await LoadMyScheduleData();
                }
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.User, "Can't buy/cancel ticket, because ticketing is null");
            }

        }

        /// <summary>
        /// Builds the program list, trims it to three entries and computes the overlap flag for
        /// each entry in turn.
        /// </summary>
        private async Task LoadFestivalProgramData()
        {
            var items = await FenrilorItemsTools.GetFestivalProgramItemsList(this, false, true, Navigate_Click, Ticketing_Click);

            // For example, 7 entries give RemoveRange(3, 4), which keeps the first 3.
            if (items.Count > 3)
            {
                items.RemoveRange(3, (items.Count - 3));
            }
            foreach (var item in items)
            {
                item.CouldOverlap = await MyProgramExtensions.CouldOverlap(item, this);
            }
            // Clear plus AddRange keeps the same collection instance, so views stay bound to it
            // and receive change notifications.
            FestivalProgramItems.Clear();
            FestivalProgramItems.AddRange(items);
            OnPropertyChanged(nameof(IsFestivalProgramEmpty));
            OnPropertyChanged(nameof(IsFestivalProgramNotEmpty));
            StartLoadPhoto(FestivalProgramItems);
        }

        /// <summary>
        /// Shows the first stored news item at once, then UpdateNews checks for newer news and
        /// replaces the list. Both branches call UpdateNews.
        /// </summary>
        private async Task LoadNews()
        {
            var news = await DataManager.GetNews();

            if (news != null && news.Count > 0)
            {
                NewsItems = new ObservableRangeCollection<NewsItemViewModel>(
                    LoadNewsItems(news.Take(1).ToList()));
                await UpdateNews();
            }
            else
            {
                await UpdateNews();
            }

            OnPropertyChanged(nameof(IsNewsEmpty));
            OnPropertyChanged(nameof(IsNewsNotEmpty));

            StartLoadPhoto(NewsItems, base.CancelToken);

            // Started without await, so LoadNews returns before the custom-page check finishes;
            // GoToDetail awaits this task.
            customPagesUpdateTask = UpdateNewsCustomPages();
        }

        /// <summary>
        /// Checks for updates using the current local time, then re-reads the news. A null result
        /// keeps the previous list, while an empty list replaces it with an empty one.
        /// </summary>
        private async Task UpdateNews()
        {
            await InitApp.CheckForUpdateNews(DateTime.Now);

            var news = await DataManager.GetNews();

            if (news != null)
                NewsItems = new ObservableRangeCollection<NewsItemViewModel>(
                      LoadNewsItems(news.Take(1).ToList()));
        }

        /// <summary>
        /// Wraps each News in a NewsItemViewModel; null or empty input returns an empty collection,
        /// never null.
        /// </summary>
        private ObservableRangeCollection<NewsItemViewModel> LoadNewsItems(List<News> news)
        {
            ObservableRangeCollection<NewsItemViewModel> result = new ObservableRangeCollection<NewsItemViewModel>();

            if (news != null && news.Count > 0)
            {
                foreach (var item in news)
                {
                    result.Add(new NewsItemViewModel(item));
                }
            }

            return result;
        }

        private async Task UpdateNewsCustomPages()
        {
            await InitApp.CheckForUpdateNewsCustomPages(DateTime.Now);
        }

        #endregion

        #region Tools
        /// <summary>
        /// If the custom-page update is still running, the background-working state is on while it
        /// is awaited. The page for customPageId is then opened under the given title.
        /// </summary>
        public async Task GoToDetail(int customPageId, string title)
        {
            if (!customPagesUpdateTask.IsCompleted)
            {
                SetBackgroundWorking(true);
                await customPagesUpdateTask;
                SetBackgroundWorking(false);
            }
            FenrilorPage.SafeGoToPage(new CustomPage(title, new NewsDetailViewModel(customPageId)));
        }

        /// <summary>
        /// Restarts note loading only for transfer, travel, hotel stay and meeting entries; any
        /// other entry is left untouched.
        /// </summary>
        public void RefreshNotes()
        {
            if (MyScheduleItems == null)
                return;

            foreach (var item in MyScheduleItems)
            {
                if (item is TransferItemViewModel transferItem)
                    transferItem.StartLoadNote();

                else if (item is TravelItemViewModel travelItem)
                    travelItem.StartLoadNote();

                else if (item is HotelStayItemViewModel hotelStayItem)
                    hotelStayItem.StartLoadNote();

                else if (item is MeetingItemViewModel meetingItem)
                    meetingItem.StartLoadNote();
            }
        }

        /// <summary>
        /// Fills the header from the current user. The stream factory builds a new MemoryStream
        /// over the photo bytes each time the image is loaded; with no photo, or when logged out,
        /// it falls back to userIcon_small.png.
        /// </summary>
        public void LoadPage()
        {
            if (IsLoggedIn)
            {
                Username = UserManager.Instance.CurrentUser.DisplayName;
                if (UserManager.Instance.CurrentUser.Photo == null)
                    UserPhoto = (ImageSource.FromFile("userIcon_small.png"));
                else
                    UserPhoto = ImageSource.FromStream(() => new MemoryStream(UserManager.Instance.CurrentUser.Photo));
            }
            else
            {
                // When logged out, the header shows the localized "Login_Title" text instead of a
                // user name.
                Username = "Login_Title".LocalizeResx();
                UserPhoto = (ImageSource.FromFile("userIcon_small.png"));
            }
        }

        #endregion

        #region Commands Definitions

        public ICommand LoginCommand { get; set; }

        /// <summary>
        /// Logged in opens the profile. Otherwise, with both login kinds enabled it opens the login
        /// options page, and with only regular login it opens Login. With only the Eventive login
        /// enabled it does nothing.
        /// </summary>
        void LoginCommand_Execute()
        {
            if (IsLoggedIn)
                (Application.Current.MainPage as RootPage).GoToPage(new ProfilePage(), null);
            else
            {
                if (IsLoginEnabled && IsEventiveLoginEnabled)
                    (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.FenrilorLoginOptions);
                else if (IsLoginEnabled)
                    (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.Login);
            }
        }

        public ICommand EventiveLoginCommand { get; set; }

        /// <summary>
        /// Acts only when IsNotEventiveLoggedIn is true. With both login kinds enabled it opens the
        /// options page; with only the Eventive login it opens EventiveLogin.
        /// </summary>
        void EventiveLoginCommand_Execute()
        {
            if (IsNotEventiveLoggedIn)
            {
                if (IsLoginEnabled && IsEventiveLoginEnabled)
                    (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.FenrilorLoginOptions);
                else if (IsEventiveLoginEnabled)
                    (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.EventiveLogin);
            }
        }

        public ICommand ShowMoreNewsCommand { get; private set; }

        public ICommand ShowMoreMyScheduleCommand { get; private set; }

        public ICommand ShowMoreFestivalProgramCommand { get; private set; }

        /// <summary>
        /// The three "show more" commands open the full News, MyProgram or FestivalProgram page and
        /// ignore the parameter.
        /// </summary>
        void ShowMoreNewsCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.News);
        }

        void ShowMoreMyScheduleCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.MyProgram);
        }

        void ShowMoreFestivalProgramCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.FestivalProgram);
        }

        public ICommand NewsExpandCommand { get; private set; }

        /// <summary>
        /// Flips IsExpandedNews. IsNewsExpanding is true for 500 ms after the flip and
        /// IsNewsNotExpanding is false, and both are notified on each change. A second tap within
        /// that window sets the flag to false when the first delay ends.
        /// </summary>
        async void NewsExpandCommand_Execute(object obj)
        {
            if (IsExpandedNews)
            {
                IsNewsExpanding = true;
                IsExpandedNews = false;
                await Task.Delay(500);
                IsNewsExpanding = false;
            }
            else
            {
                IsNewsExpanding = true;
                IsExpandedNews = true;
                await Task.Delay(500);
                IsNewsExpanding = false;
            }
        }

        public ICommand MyScheduleExpandCommand { get; private set; }

        /// <summary>
        /// Same toggle-and-500 ms pattern as the news section, applied to the schedule section.
        /// </summary>
        async void MyScheduleExpandCommand_Execute(object obj)
        {
            if (IsExpandedMySchedule)
            {
                IsMyScheduleExpanding = true;
                IsExpandedMySchedule = false;
                await Task.Delay(500);
                IsMyScheduleExpanding = false;
            }
            else
            {
                IsMyScheduleExpanding = true;
                IsExpandedMySchedule = true;
                await Task.Delay(500);
                IsMyScheduleExpanding = false;
            }
        }

        public ICommand FestivalProgramExpandCommand { get; private set; }

        /// <summary>
        /// Same toggle-and-500 ms pattern, applied to the festival program section.
        /// </summary>
        async void FestivalProgramExpandCommand_Execute(object obj)
        {
            if (IsExpandedFestivalProgram)
            {
                IsFestivalProgramExpanding = true;
                IsExpandedFestivalProgram = false;
                await Task.Delay(500);
                IsFestivalProgramExpanding = false;
            }
            else
            {
                IsFestivalProgramExpanding = true;
                IsExpandedFestivalProgram = true;
                await Task.Delay(500);
                IsFestivalProgramExpanding = false;
            }
        }

        public ICommand NewsItemTappedCommand { get; private set; }

        public ICommand GoToPublicEvetsCommand { get; private set; }

        /// <summary>
        /// Tapping a news item opens the News page itself; the tapped item in obj is not read.
        /// </summary>
        void NewsItemTappedCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.News);
        }

        void GoToPublicEvetsCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.PublicEvents);
        }
        #endregion

        #region Bindings Properties
        /// <summary>
        /// Replacing the instance raises PropertyChanged, which is how the loaders and
        /// StartLoadPhoto make views rebind.
        /// </summary>
        public ObservableRangeCollection<NewsItemViewModel> NewsItems
        {
            get { return newsItems; }
            set
            {
                newsItems = value;
                OnPropertyChanged(nameof(NewsItems));
            }
        }

        public ObservableRangeCollection<IScheduleItemViewModel> MyScheduleItems
        {
            get { return myScheduleItems; }
            set
            {
                myScheduleItems = value;
                OnPropertyChanged(nameof(MyScheduleItems));
            }
        }

        public ObservableRangeCollection<IScheduleItemViewModel> FestivalProgramItems
        {
            get { return festivalProgramItems; }
            set
            {
                festivalProgramItems = value;
                OnPropertyChanged(nameof(FestivalProgramItems));
            }
        }

        /// <summary>
        /// Swaps between the up and down arrow icons, and also notifies IsNewsEmpty because that
        /// flag depends on the expand state.
        /// </summary>
        public bool IsExpandedNews
        {
            get { return isExpandedNews; }
            set
            {
                isExpandedNews = value;
                IconCodeNews = value ? Application.Current.Resources["ArrowUpIcon"].ToString() : Application.Current.Resources["ArrowDownIcon"].ToString();
                OnPropertyChanged(nameof(IsExpandedNews));
                OnPropertyChanged(nameof(IsNewsEmpty));
            }
        }

        /// <summary>
        /// Same as the news setter: swaps the arrow icon and re-notifies IsMyScheduleEmpty.
        /// </summary>
        public bool IsExpandedMySchedule
        {
            get { return isExpandedMySchedule; }
            set
            {
                isExpandedMySchedule = value;
                IconCodeMySchedule = value ? Application.Current.Resources["ArrowUpIcon"].ToString() : Application.Current.Resources["ArrowDownIcon"].ToString();
                OnPropertyChanged(nameof(IsExpandedMySchedule));
                OnPropertyChanged(nameof(IsMyScheduleEmpty));
            }
        }

        /// <summary>
        /// Same as the news setter: swaps the arrow icon and re-notifies IsFestivalProgramEmpty.
        /// </summary>
        public bool IsExpandedFestivalProgram
        {
            get { return isExpandedFestivalProgram; }
            set
            {
                isExpandedFestivalProgram = value;
                IconCodeFestivalProgram = value ? Application.Current.Resources["ArrowUpIcon"].ToString() : Application.Current.Resources["ArrowDownIcon"].ToString();
                OnPropertyChanged(nameof(IsExpandedFestivalProgram));
                OnPropertyChanged(nameof(IsFestivalProgramEmpty));
            }
        }

        /// <summary>
        /// Also notifies IsNewsNotExpanding, which is computed from this flag.
        /// </summary>
        public bool IsNewsExpanding
        {
            get { return isNewsExpanding; }
            set
            {
                isNewsExpanding = value;
                OnPropertyChanged(nameof(IsNewsExpanding));
                OnPropertyChanged(nameof(IsNewsNotExpanding));
            }
        }

        public bool IsNewsNotExpanding
        {
            get { return !IsNewsExpanding; }
        }

        public bool IsMyScheduleExpanding
        {
            get { return isMyScheduleExpanding; }
            set
            {
                isMyScheduleExpanding = value;
                OnPropertyChanged(nameof(IsMyScheduleExpanding));
                OnPropertyChanged(nameof(IsMyScheduleNotExpanding));
            }
        }

        public bool IsMyScheduleNotExpanding
        {
            get { return !IsMyScheduleExpanding; }
        }

        public bool IsFestivalProgramExpanding
        {
            get { return isFestivalProgramExpanding; }
            set
            {
                isFestivalProgramExpanding = value;
                OnPropertyChanged(nameof(IsFestivalProgramExpanding));
                OnPropertyChanged(nameof(IsFestivalProgramNotExpanding));
            }
        }

        public bool IsFestivalProgramNotExpanding
        {
            get { return !IsFestivalProgramExpanding; }
        }

        public string IconCodeNews
        {
            get { return iconCodeNews; }
            set
            {
                iconCodeNews = value;
                OnPropertyChanged(nameof(IconCodeNews));
            }
        }

        public string IconCodeMySchedule
        {
            get { return iconCodeMySchedule; }
            set
            {
                iconCodeMySchedule = value;
                OnPropertyChanged(nameof(IconCodeMySchedule));
            }
        }

        public string IconCodeFestivalProgram
        {
            get { return iconCodeFestivalProgram; }
            set
            {
                iconCodeFestivalProgram = value;
                OnPropertyChanged(nameof(IconCodeFestivalProgram));
            }
        }

        public bool IsNewsEnabled
        {
            get { return isNewsEnabled; }
            set
            {
                isNewsEnabled = value;
                OnPropertyChanged(nameof(IsNewsEnabled));
            }
        }

        public bool IsLoginEnabled
        {
            get { return isLoginEnabled; }
            set
            {
                isLoginEnabled = value;
                OnPropertyChanged(nameof(IsLoginEnabled));
            }
        }
        public bool IsEventiveLoginEnabled
        {
            get { return isEventiveLoginEnabled; }
            set
            {
                isEventiveLoginEnabled = value;
                OnPropertyChanged(nameof(IsEventiveLoginEnabled));
            }
        }

        /// <summary>
        /// Read live from UserManager on each access; nothing here raises a change notification for
        /// it.
        /// </summary>
        public bool IsLoggedIn { get => UserManager.Instance.IsLoggedIn; }

        /// <summary>
        /// Off iOS this is true whenever the user is not logged in. On iOS it also requires
        /// LoginConfig.IsTimeToShowLogin.
        /// </summary>
        public bool IsNotLoggedIn
        {
            get => !UserManager.Instance.IsLoggedIn &&
                    (LoginConfig.IsTimeToShowLogin || Device.RuntimePlatform != Device.iOS);
        }

        public bool IsEventiveLoggedIn { get => UserManager.Instance.IsEventiveLoggedIn; }
        /// <summary>
        /// Same platform rule as IsNotLoggedIn, applied to the Eventive login state;
        /// EventiveLoginCommand_Execute checks it.
        /// </summary>
        public bool IsNotEventiveLoggedIn
        {
            get => !UserManager.Instance.IsEventiveLoggedIn &&
                    (LoginConfig.IsTimeToShowLogin || Device.RuntimePlatform != Device.iOS);
        }

        public ImageSource UserPhoto
        {
            get { return userPhoto; }
            set
            {
                userPhoto = value;
                OnPropertyChanged(nameof(UserPhoto));
            }
        }

        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public ImageSource Banner
        {
            get { return banner; }
            set
            {
                banner = value;
                OnPropertyChanged(nameof(Banner));
            }
        }

        /// <summary>
        /// True only when the list exists, is empty and the section is expanded. A collapsed empty
        /// list gives false, and a null list gives false because null == 0 is false. NotEmpty is
        /// false for null, since null &gt; 0 is false.
        /// </summary>
        public bool IsMyScheduleEmpty { get { return MyScheduleItems?.Count == 0 && IsExpandedMySchedule; } }

        public bool IsMyScheduleNotEmpty { get { return MyScheduleItems?.Count > 0; } }

        /// <summary>
        /// Same rule as IsMyScheduleEmpty, applied to the news list and its expand flag.
        /// </summary>
        public bool IsNewsEmpty
        {
            get
            {
                return NewsItems?.Count == 0 && IsExpandedNews;
            }
        }

        public bool IsNewsNotEmpty
        {
            get
            {
                return NewsItems?.Count > 0;
            }
        }

        /// <summary>
        /// Same rule as the schedule flags, applied to the program list and its expand flag.
        /// </summary>
        public bool IsFestivalProgramEmpty { get { return FestivalProgramItems?.Count == 0 && IsExpandedFestivalProgram; } }

        public bool IsFestivalProgramNotEmpty { get { return FestivalProgramItems?.Count > 0; } }

        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        /// <summary>
        /// The tile's visibility, font, icon and title are all set together by
        /// ConfigureByMenuItems, from the menu entry or from the fallbacks.
        /// </summary>
        public bool IsFestivalProgramTileVisible
        {
            get { return isFestivalProgramTileVisible; }
            set
            {
                isFestivalProgramTileVisible = value;
                OnPropertyChanged(nameof(IsFestivalProgramTileVisible));
            }
        }



        public string FestivalProgramMenuItemFontFamily
        {
            get { return festivalProgramMenuItemFontFamily; }
            set
            {
                festivalProgramMenuItemFontFamily = value;
                OnPropertyChanged(nameof(FestivalProgramMenuItemFontFamily));
            }
        }

        public string FestivalProgramMenuItemIcon
        {
            get { return festivalProgramMenuItemIcon; }
            set
            {
                festivalProgramMenuItemIcon = value;
                OnPropertyChanged(nameof(FestivalProgramMenuItemIcon));
            }
        }

        public string FestivalProgramMenuItemTitle
        {
            get { return festivalProgramMenuItemTitle; }
            set
            {
                festivalProgramMenuItemTitle = value;
                OnPropertyChanged(nameof(FestivalProgramMenuItemTitle));
            }
        }

        /// <summary>
        /// Set alongside the public events font, icon and title in ConfigureByMenuItems.
        /// </summary>
        public bool IsPublicEventsTileVisible
        {
            get { return isPublicEventsTileVisible; }
            set
            {
                isPublicEventsTileVisible = value;
                OnPropertyChanged(nameof(IsPublicEventsTileVisible));
            }
        }

        public string PublicEventsMenuItemFontFamily
        {
            get { return publicEventsMenuItemFontFamily; }
            set
            {
                publicEventsMenuItemFontFamily = value;
                OnPropertyChanged(nameof(PublicEventsMenuItemFontFamily));
            }
        }

        public string PublicEventsMenuItemIcon
        {
            get { return publicEventsMenuItemIcon; }
            set
            {
                publicEventsMenuItemIcon = value;
                OnPropertyChanged(nameof(PublicEventsMenuItemIcon));
            }
        }

        public string PublicEventsMenuItemTitle
        {
            get { return publicEventsMenuItemTitle; }
            set
            {
                publicEventsMenuItemTitle = value;
                OnPropertyChanged(nameof(PublicEventsMenuItemTitle));
            }
        }
        #endregion

        #region variables
        /// <summary>
        /// Backing fields for the bound properties above; each is written only through its property
        /// setter, so a change notification always follows.
        /// </summary>
        ObservableRangeCollection<NewsItemViewModel> newsItems;
        ObservableRangeCollection<IScheduleItemViewModel> myScheduleItems;
        ObservableRangeCollection<IScheduleItemViewModel> festivalProgramItems;
        bool isExpandedNews;
        bool isExpandedMySchedule;
        bool isExpandedFestivalProgram;
        bool isNewsExpanding;
        bool isMyScheduleExpanding;
        bool isFestivalProgramExpanding;
        string iconCodeNews;
        string iconCodeMySchedule;
        string iconCodeFestivalProgram;
        bool isNewsEnabled;
        bool isLoginEnabled;
        bool isEventiveLoginEnabled;
        ImageSource userPhoto;
        string username;
        ImageSource banner;
        string pageTitle;
        bool isFestivalProgramTileVisible;
        string festivalProgramMenuItemFontFamily;
        string festivalProgramMenuItemIcon;
        string festivalProgramMenuItemTitle;
        bool isPublicEventsTileVisible;
        string publicEventsMenuItemFontFamily;
        string publicEventsMenuItemIcon;
        string publicEventsMenuItemTitle;
        #endregion
    }
}
