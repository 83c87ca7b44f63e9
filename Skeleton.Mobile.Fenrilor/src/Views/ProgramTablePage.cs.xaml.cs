/*
 * Shows a festival-style schedule table with a row of tappable day cells above it, and a toolbar
 * star that toggles a favorites filter. Whenever the view model raises NeedRefresh, the page works
 * out the screen size, rebuilds the day cells and regenerates the table from the view model's axis
 * and item lists. It then sizes both layouts and restores the scroll offset captured when the page
 * last disappeared. The saved day is used on reappearing to refresh favorites, and orientation
 * changes rerun the same refresh path.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Pages;
using Skeleton.Mobile.Framework.Device;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramTablePage : FenrilorPage
    {
        /// <summary>
        /// Created once in InitToolbarItems; only its icon is swapped afterwards, by
        /// ChangeFavoriteIcon.
        /// </summary>
        private ToolbarItem favoriteIcon;
        /// <summary>
        /// Set at the start of each refresh; DaysLayoutHeight, DayCellSize and FontSize all read
        /// it, so it must be current before cells are built.
        /// </summary>
        private bool isSmallScreen;
        private ProgramTableViewModel viewModel;
        /// <summary>
        /// Captured in OnDisappearing and reused by the next refresh to put the table back where
        /// the user left it.
        /// </summary>
        private double savedScrollX;
        private double savedScrollY;
        /// <summary>
        /// Stays DateTime's default value until the page has disappeared once.
        /// </summary>
        private DateTime savedDay;

        public ProgramTablePage()
        {
            InitializeComponent();
            viewModel = new ProgramTableViewModel();
            BindingContext = viewModel;
            // Paired with the unsubscribe in the finalizer.
            viewModel.NeedRefresh += ViewModel_NeedRefresh;
            InitToolbarItems();
        }

        ~ProgramTablePage()
        {
            viewModel.NeedRefresh -= ViewModel_NeedRefresh;
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // Loading runs only after the base page work has completed.
            await viewModel.LoadData();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Favorites are reloaded on return only while the filter is on, using the day that was
            // selected when the page was hidden.
            if (viewModel.IsFavoriteActive)
            {
                await viewModel.RefreshFavorites(savedDay);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Read while the scroll view still holds the user's position, before the page goes
            // away.
            savedScrollX = ScheduleTable.ScrollView.ScrollX;
            savedScrollY = ScheduleTable.ScrollView.ScrollY;
            savedDay = viewModel.SelectedDay;
        }

        private void InitToolbarItems()
        {
            favoriteIcon = new ToolbarItem()
            {
                IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeRegularIcon(FontAwesomeIcons.Star),
                Text = "Filter_Favorites".LocalizeResx()
            };
            favoriteIcon.Clicked += FavoriteIcon_Clicked;
            ToolbarItems.Add(favoriteIcon);
        }

        private async void ViewModel_NeedRefresh(object sender, EventArgs e)
        {
            await Task.Yield();

            // Must precede CreateDays and the height requests below, because both read sizes
            // derived from isSmallScreen.
            DecideIfIsSmallScreen();

            CreateDays(viewModel);
            await ScheduleTable.GenerateSchedule(viewModel.XAxisItems.ToArray(), viewModel.YAxisItems.ToArray(), viewModel.Items.ToArray());

            await Task.Yield();
            DaysLayout.HeightRequest = DaysLayoutHeight;
            // The table gets whatever height of RootLayout the day row leaves, e.g. 600 - 55 = 545
            // on a normal screen.
            ScheduleTable.HeightRequest = RootLayout.Height - DaysLayoutHeight;

            InvalidateMeasure();

            // The yields between steps give the layout a turn to apply the new schedule and height
            // requests before content sizes are read.
            await Task.Yield();
            if (ScheduleTable.ScrollView.Content != null)
            {
                var width = ScheduleTable.ScrollView.Content.Width;
                var height = ScheduleTable.ScrollView.Content.Height;
                var scrollWidth = ScheduleTable.ScrollView.Width;
                var scrollHeight = ScheduleTable.ScrollView.Height;

                var xToScroll = savedScrollX;
                // Clamps so the viewport does not run past the content: saved X 800, viewport 400,
                // content 1000 gives 1000 - 400 = 600; content 300 gives -100, which becomes 0.
                if (savedScrollX + scrollWidth > width)
                {
                    xToScroll = width - scrollWidth;
                    if (xToScroll < 0) xToScroll = 0;
                }

                var yToScroll = savedScrollY;
                if (savedScrollY + scrollHeight > height)
                {
                    yToScroll = height - scrollHeight;
                    if (yToScroll < 0) yToScroll = 0;
                }

                //possible bug - need to call scroll to twice - one time not work 
                if (xToScroll == 0 || yToScroll == 0)
                    await ScheduleTable.ScrollView.ScrollToAsync(1, 1, false);
                await ScheduleTable.ScrollView.ScrollToAsync(xToScroll, yToScroll, false);
            }
        }

        protected override async void OnOrientationChanged(double width, double height, OrientationMode orientation)
        {
            base.OnOrientationChanged(width, height, orientation);
            // Reruns the whole rebuild so cell sizes and fonts follow the new screen shape; the
            // call is not awaited.
            ViewModel_NeedRefresh(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the day row from scratch, one rounded frame per entry in vm.Days, highlighting
        /// the selected day with the primary colours.
        /// </summary>
        private void CreateDays(ProgramTableViewModel vm)
        {
            DaysLayout.Children.Clear();
            var appLang = Skeleton.Mobile.Framework.Device.Device.Instance.LanguageManager.GetApplicationLanguage();
            foreach (DateTime day in vm.Days)
            {
                // DateTime equality also compares the time part, so only an exact match is
                // highlighted.
                var isSelected = day == vm.SelectedDay;
                var textColor =
                    (Color)(isSelected
                        ? Application.Current.Resources["PrimaryTextColor"]
                        : Application.Current.Resources["SecondaryBackgroundTextColor"]);

                var bigLabel = new Label()
                {
                    Text = day.ToString("Common_DateFormatNoYear".LocalizeResx()),
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = textColor,
                    FontSize = FontSize,
                };

                var smallLabel = new Label()
                {
                    Text = day.ToString("Common_DayShortcut".LocalizeResx(), appLang),
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = textColor,
                    FontSize = FontSize,
                };

                var stackLayout = new StackLayout()
                {
                    Spacing = 0,
                    Padding = 0,
                    Margin = 0,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        bigLabel,
                        smallLabel
                    }
                };

                var frame = new Frame()
                {
                    Padding = 5,
                    Margin = new Thickness(DayCellMargin,0,DayCellMargin,0),
                    BackgroundColor =
                        (Color)(isSelected
                            ? Application.Current.Resources["PrimaryColor"]
                            : Application.Current.Resources["SecondaryBackgroundColor"]),
                    CornerRadius = 10,
                    HeightRequest = DayCellSize,
                    WidthRequest = DayCellSize,
                    HasShadow = false,
                    Content = stackLayout
                };
                // Tapping a cell passes that day to DayCommand; the page itself does not change
                // the selection.
                frame.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = vm.DayCommand,
                    CommandParameter = day
                });
                DaysLayout.Children.Add(frame);
            }
        }

        /// <summary>
        /// The screen counts as small whenever the display height is below 540 dp; the width never
        /// decides the result on its own.
        /// </summary>
        private void DecideIfIsSmallScreen()
        {
            var displayWidth = Skeleton.Mobile.Framework.Device.Device.Instance.DisplayMeasures.DisplayWidthDp;
            var displayHeight = Skeleton.Mobile.Framework.Device.Device.Instance.DisplayMeasures.DisplayHeightDp;

            if (displayWidth < 540 && displayHeight < 540)
            {
                isSmallScreen = true;
                return;
            }
            if (displayHeight < 540)
            {
                isSmallScreen = true;
                return;
            }
            isSmallScreen = false;
        }

        /// <summary>
        /// Keeps the cell square inside the row minus its side margins: 55 - 10 = 45 normally, 44 -
        /// 10 = 34 on small screens.
        /// </summary>
        private double DayCellSize => DaysLayoutHeight - (2 * DayCellMargin);

        private double DaysLayoutHeight
        {
            get
            {
                return isSmallScreen ? 44 : 55;
            }
        }
        private double DayCellMargin => 5d;
        public  double FontSize
        {
            get
            {
                return isSmallScreen ? 11 : 14;
            }
        }

        /// <summary>
        /// Called before the flag is flipped, so it reads the old state: turning the filter on
        /// shows the solid star, turning it off restores the regular one.
        /// </summary>
        private void ChangeFavoriteIcon()
        {
            if (viewModel.IsFavoriteActive)
            {
                favoriteIcon.IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeRegularIcon(FontAwesomeIcons.Star);
                return;
            }
                favoriteIcon.IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon(FontAwesomeIcons.Star);
        }

        async void FavoriteIcon_Clicked(object sender, EventArgs eventArgs)
        {
            ChangeFavoriteIcon();
            // Only switching the filter on is logged; either way the data is reloaded with the new
            // flag.
            viewModel.IsFavoriteActive = !viewModel.IsFavoriteActive;
            if (viewModel.IsFavoriteActive)
            {
                DependencyService.Get<IFirebaseAnalyticsService>()
                    ?.LogEvent("FestivalProgram_FavoritesApplied");
            }

            await viewModel.LoadData();
        }
    }
}
