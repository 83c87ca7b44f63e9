/*
 * Shows the details of one public event. The constructor sizes the header image, binds a detail
 * view model to the page and to the bubble, and logs an analytics event for the opened item. The
 * first time the image changes size, a one-time animation slides the parallax body down to the
 * header height. When the page loads, the view model's data is awaited first, and then category
 * chips are built. Each chip is a tappable frame that looks up a matching filter and opens the
 * event list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicEventDetailPage : FenrilorPage
    {
        private PublicEventDetailViewModel viewModel;
        /// <summary>
        /// Guards the header animation: SizeChanged can fire more than once, and the flag keeps the
        /// animation from restarting.
        /// </summary>
        private bool animationDone = false;
        private double imageHeight;

        public event EventHandler MyScheduleStatusChanged;
        
        private void OnMyScheduleStatusChanged()
        {
             // Raises MyScheduleStatusChanged with this page as the sender, only if anything has
             // subscribed.
             MyScheduleStatusChanged?.Invoke(this, EventArgs.Empty);
        }
        
        public PublicEventDetailPage(PublicEvent publicEvent, PublicEventItemViewModel itemViewModel)
        {
            // The header is a 16:9 band across the shorter display side. For example, a 360 dp
            // side gives a header of about 202 dp.
            imageHeight = GetShorterDisplayDimensionDp() * 9 / 16;
            InitializeComponent();
            PublicEventImage.HeightRequest = imageHeight;
            viewModel = new PublicEventDetailViewModel(publicEvent, itemViewModel);
            BindingContext = viewModel;
            Title = publicEvent.MainTitle;
            PublicEventImage.SizeChanged += PublicEventImage_SizeChanged;
            Bubble.BindingContext = viewModel;
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string,string>()
            {
                { FirebaseAnalyticsParameterName.ModuleType, MenuItemType.PublicEventList.ToString() },
                { FirebaseAnalyticsParameterName.ItemId, publicEvent.Id.ToString() }
            });
        }

        private async void PublicEventImage_SizeChanged(object sender, EventArgs e)
        {
            if (!animationDone)
            {
                await Task.Delay(100);
                // Animates BodyMarginTop from 0 up to imageHeight so the body ends up just below
                // the header. The animation runs one frame every 16 ms for 1000 ms, eases in and
                // out, and is registered on this page as MarginAnimation.
                Animation animation = new Animation(d => MainParallax.BodyMarginTop = d,  0, imageHeight, Easing.CubicInOut);
                animation.Commit(this, "MarginAnimation", rate: 16, length: 1000);
                animationDone = true;
            }
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // GenerateCategories reads viewModel.Categories, so it runs only after LoadData has
            // finished.
            await viewModel.LoadData();
            GenerateCategories();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.CancelTokenCanBeCancelled = true;
        }

        private TapGestureRecognizer GetCategoryGestureRecognizer(string category)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (sender, args) =>
            {
                // Each tap creates a FilterManager and looks up a category filter for public
                // events by the chip's display name.
                var filterItem = await new FilterManager().GetStringFilterItem(FilterGroupType.Category, FilterContainerType.PublicEvents, category);
                if (filterItem != null)
                {
                    // If a filter is found, opens the list filtered to that filter's ids. The
                    // filter's name becomes the title, and "PublicEventDetail" is passed as the
                    // caller.
                    SafeGoToPage(new PublicEventListPage(filterItem.DisplayName, filterItem.Ids, "PublicEventDetail"));
                }
                else
                {
                    // If no filter is found, opens the unfiltered list and shows a localized
                    // toast.
                    SafeGoToPage(new PublicEventListPage());
                    ToastNotification.Notify("FilmDetail_FilterNotFound".LocalizeResx());
                }
                
            };
            return tapGestureRecognizer;
        }
        
        private void GenerateCategories()
        {
            // Clears the layout first, so a repeated call rebuilds the chips instead of adding
            // duplicates. With null or empty categories, the layout is left empty.
            CategoriesChipsStackLayout.Children.Clear();
            if (viewModel.Categories != null && viewModel.Categories.Count > 0)
            {
                foreach (Category category in viewModel.Categories)
                {
                    Color categoryColor = category.Color.GetColorFromPortableColor();
                    
                    Frame frameCategory = new Frame
                    {
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.Start,
                        BackgroundColor = categoryColor,
                        CornerRadius = 15,
                        HasShadow = true,
                    };

                    // Top and bottom margins are 10/10 on iOS and 2/4 elsewhere. The left margin
                    // reads the DefaultMarginHalfValue resource, which the cast requires to be a
                    // double.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        frameCategory.Margin = new Thickness()
                        {
                            Left = (double) Application.Current.Resources["DefaultMarginHalfValue"],
                            Top = 10,
                            Right = 4,
                            Bottom = 10,
                        };
                    }
                    else
                    {
                        frameCategory.Margin = new Thickness()
                        {
                            Left = (double) Application.Current.Resources["DefaultMarginHalfValue"],
                            Top = 2,
                            Right = 4,
                            Bottom = 4,
                        };
                    }
                    
                    // The tap handler captures only the category's display name, and that name is
                    // what the filter lookup matches on.
                    frameCategory.GestureRecognizers.Add(GetCategoryGestureRecognizer(category.DisplayName));

                    Label categoryLabel = new Label
                    {
                        Text = category.DisplayName,
                        Margin = (Thickness)Application.Current.Resources["DefaultMarginHalf"],
                        TextColor = (Color)Application.Current.Resources["PrimaryTextColor"]
                    };

                    frameCategory.Content = categoryLabel;

                    CategoriesChipsStackLayout.Children.Add(frameCategory);
                }
            }
        }
    }
}
