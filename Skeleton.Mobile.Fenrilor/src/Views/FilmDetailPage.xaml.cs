/*
 * Builds a film detail screen: the constructor sizes the header image, creates a
 * FilmDetailViewModel from the id and event type, and logs an analytics event. After OnPageLoaded
 * awaits the view model's LoadData, a series of Generate methods rebuild layouts from the view
 * model's collections: section chips, country and genre labels, screenings, related films and
 * trailer links. Tapping a section, country or genre asks a FilterManager for a matching filter
 * and opens a FilmListPage. Tapping a related film pushes another FilmDetailPage; the
 * newPageClicked flag blocks repeated pushes until OnAppearing clears it. On the image's first
 * size change, the body margin is animated down to the image height.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.Controls;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.CustomViews;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilmDetailPage : FenrilorPage
    {
        /// <summary>
        /// Created in the constructor and bound to both the page and Bubble; every Generate method
        /// reads its collections after LoadData has filled them.
        /// </summary>
        FilmDetailViewModel viewModel;

        /// <summary>
        /// SizeChanged can fire several times, so this flag limits the margin animation to the
        /// first event.
        /// </summary>
        bool animationDone;
        /// <summary>
        /// Used both as the image's requested height and as the end value of the margin animation,
        /// so the body ends up directly below the image.
        /// </summary>
        double imageHeight;

        public FilmDetailPage(int id, string title, EventType type)
        {
            // Takes 9/16 of the shorter display dimension; for example 360 gives 360 * 9 / 16 =
            // 202.5.
            imageHeight = GetShorterDisplayDimensionDp() * 9.0 / 16.0;

            InitializeComponent();

            // Must follow InitializeComponent, because that call assigns FilmImage and the other
            // named XAML elements.
            FilmImage.HeightRequest = imageHeight;

            viewModel = new FilmDetailViewModel(id, type);

            BindingContext = viewModel;
            Title = title;

            FilmImage.SizeChanged += FilmImage_SizeChanged;

            Bubble.BindingContext = viewModel;
            // The null-conditional call skips logging when no analytics service is registered. The
            // module type is always reported as Program, whatever the type argument is.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string, string> { { FirebaseAnalyticsParameterName.ModuleType, MenuItemType.Program.ToString() }, { FirebaseAnalyticsParameterName.ItemId, id.ToString() } });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the flag when the page reappears, for example after returning from a pushed
            // detail page, lets Film_Tapped open a page again.
            newPageClicked = false;
            viewModel.CancelTokenCanBeCancelled = true;
        }

        private async void FilmImage_SizeChanged(object sender, EventArgs e)
        {
            if (!animationDone)
            {
                //This line fixes fast transition
                await Task.Delay(100);
                // Animates MainParallax.BodyMarginTop from 0 to imageHeight over 1000 ms with
                // cubic easing, under the name "MarginAnimation" owned by this page.
                new Animation(d => MainParallax.BodyMarginTop = d, 0, imageHeight, Easing.CubicInOut).Commit(this, "MarginAnimation", length: 1000);

                animationDone = true;
            }
        }

        public async override Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // LoadData must finish before the Generate calls, because they read the collections it
            // fills. Each Generate method clears its layout first, so running this again rebuilds
            // the content instead of duplicating it.
            await viewModel.LoadData();
            GenerateSections();
            GenerateCountries();
            GenerateGenres();
            GenerateScreenings();
            GenerateFilms();
            GenerateTrailers();
        }

        /// <summary>
        /// Each tap creates a FilterManager and looks up an int filter by the captured section's Id
        /// in the Filmy group and Sekce container. On a match, it opens a list titled with the
        /// section name and limited to the filter's Ids. Otherwise it opens an unfiltered list and
        /// shows a toast.
        /// </summary>
        private TapGestureRecognizer GetSectionGestureRecognizer(Section section)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (sender, args) =>
            {
                IntFilterItem filter = await new FilterManager().GetIntFilterItem(FilterGroupType.Filmy, FilterContainerType.Sekce, section.Id);
                if (filter != null)
                {
                    SafeGoToPage(new FilmListPage(section.DisplayName, filter.Ids, "FilmDetail"));
                }
                else
                {
                    SafeGoToPage(new FilmListPage());
                    ToastNotification.Notify("FilmDetail_FilterNotFound".LocalizeResx());
                }
            };
            return tapGestureRecognizer;
        }

        /// <summary>
        /// Follows the same pattern as the section recognizer, but the filter is keyed by the text
        /// value, and that value also becomes the list title. Countries use it with Zeme and genres
        /// with Zanry.
        /// </summary>
        private TapGestureRecognizer GetStringGestureRecognizer(FilterContainerType containerType, string filterValue)
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (sender, args) =>
            {
                StringFilterItem filter = await new FilterManager().GetStringFilterItem(FilterGroupType.Filmy, containerType, filterValue);
                if (filter != null)
                {
                    SafeGoToPage(new FilmListPage(filterValue, filter.Ids, "FilmDetail"));
                }
                else
                {
                    SafeGoToPage(new FilmListPage());
                    ToastNotification.Notify("FilmDetail_FilterNotFound".LocalizeResx());
                }
            };
            return tapGestureRecognizer;
        }

        /// <summary>
        /// Adds one rounded, colored Frame chip per section. The chip's color comes from the
        /// section's own Color, and its label uses the shared primary text color.
        /// </summary>
        private void GenerateSections()
        {
            SectionChipsStackLayout.Children.Clear();

            if (viewModel.Sections != null && viewModel.Sections.Count > 0)
            {
                for (int i = 0; i < viewModel.Sections.Count; i++)
                {
                    Section section = viewModel.Sections[i];
                    Color color = section.Color.GetColorFromPortableColor();

                    Frame frame = new Frame()
                    {
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.Start,
                        BackgroundColor = color,
                        CornerRadius = 15,
                        HasShadow = true
                    };

                    // The margins differ by platform: iOS gets 10 above and below, other platforms
                    // 2 above and 4 below. The left margin comes from the DefaultMarginHalfValue
                    // resource on both.
                    if(Device.RuntimePlatform == Device.iOS)
                    {
                        frame.Margin = new Thickness() { Left = (double)Application.Current.Resources["DefaultMarginHalfValue"], Top = 10, Right = 4, Bottom = 10 };
                    }
                    else
                    {
                        frame.Margin = new Thickness() { Left = (double)Application.Current.Resources["DefaultMarginHalfValue"], Top = 2, Right = 4, Bottom = 4 };
                    }
                    

                    frame.GestureRecognizers.Add(GetSectionGestureRecognizer(section));
                    frame.Content = new Label()
                    {
                        Text = section.DisplayName,
                        Margin = (Thickness)Application.Current.Resources["DefaultMarginHalf"],
                        TextColor = (Color)Application.Current.Resources["PrimaryTextColor"]
                    };

                    SectionChipsStackLayout.Children.Add(frame);
                }
            }
        }

        /// <summary>
        /// Builds a row of tappable country labels. Blank or whitespace entries are skipped, and
        /// every kept entry except index 0 is preceded by a ", " label. For example, ["CZ", " ",
        /// "FR"] yields CZ, ", ", FR.
        /// </summary>
        private void GenerateCountries()
        {
            CountriesLayout.Children.Clear();
            if (viewModel.Countries != null && viewModel.Countries.Count > 0)
            {
                for (int i = 0; i < viewModel.Countries.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(viewModel.Countries[i]))
                    {
                        if (i != 0)
                        {
                            Label separator = new Label
                            {
                                Text = ", ",
                                TextColor = (Color)Application.Current.Resources["AccentColor"]
                            };
                            CountriesLayout.Children.Add(separator);
                        }
                        Label label = new Label
                        {
                            Text = viewModel.Countries[i],
                            TextColor = (Color)Application.Current.Resources["AccentColor"]
                        };

                        // Each label filters by its exact country text under the Zeme container.
                        label.GestureRecognizers.Add(GetStringGestureRecognizer(FilterContainerType.Zeme, viewModel.Countries[i]));
                        CountriesLayout.Children.Add(label);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same layout rules as GenerateCountries, applied to genres; each label filters
        /// by its genre text under the Zanry container.
        /// </summary>
        private void GenerateGenres()
        {
            GenresLayout.Children.Clear();
            if (viewModel.Genres != null && viewModel.Genres.Count > 0)
            {
                for (int i = 0; i < viewModel.Genres.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(viewModel.Genres[i]))
                    {
                        if (i != 0)
                        {
                            Label separator = new Label
                            {
                                Text = ", ",
                                TextColor = (Color)Application.Current.Resources["AccentColor"]
                            };
                            GenresLayout.Children.Add(separator);
                        }
                        Label label = new Label
                        {
                            Text = viewModel.Genres[i],
                            TextColor = (Color)Application.Current.Resources["AccentColor"]
                        };

                        label.GestureRecognizers.Add(GetStringGestureRecognizer(FilterContainerType.Zanry, viewModel.Genres[i]));
                        GenresLayout.Children.Add(label);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one screening view per item, with separators between items but not after the last,
        /// so 3 items give 5 children. When the list is null or empty, a localized no-screenings
        /// label is shown instead.
        /// </summary>
        private void GenerateScreenings()
        {
            ScreeningsStackLayout.Children.Clear();
            if (viewModel.Items != null && viewModel.Items.Count > 0)
            {
                for (int i = 0; i < viewModel.Items.Count; i++)
                {
                    FilmDetailScreeningItemView itemView = new FilmDetailScreeningItemView() { BindingContext = viewModel.Items[i] };
                    ScreeningsStackLayout.Children.Add(itemView);
                    if (i != viewModel.Items.Count - 1)
                    {
                        SeparatorView separatorView = new SeparatorView();
                        ScreeningsStackLayout.Children.Add(separatorView);
                    }
                }
            }
            else
            {
                Label label = new Label
                {
                    Text = "FilmDetail_NoScreenings".LocalizeResx(),
                    Margin = new Thickness((double)Application.Current.Resources["DefaultMarginValue"])
                };
                ScreeningsStackLayout.Children.Add(label);
            }
        }

        /// <summary>
        /// A single recognizer is shared by all film views; Film_Tapped uses the sender to tell
        /// which film was tapped. A null or empty list leaves the layout empty, with no placeholder
        /// text.
        /// </summary>
        private void GenerateFilms()
        {
            FilmsStackLayout.Children.Clear();
            if (viewModel.Films != null && viewModel.Films.Count > 0)
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += Film_Tapped;
                for (int i = 0; i < viewModel.Films.Count; i++)
                {
                    FilmItemView filmItemView = new FilmItemView() { BindingContext = viewModel.Films[i] };
                    filmItemView.GestureRecognizers.Add(tapGestureRecognizer);
                    FilmsStackLayout.Children.Add(filmItemView);
                    if (i != viewModel.Films.Count - 1)
                    {
                        SeparatorView separatorView = new SeparatorView();
                        FilmsStackLayout.Children.Add(separatorView);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the trailer presentation by a case-sensitive substring test on the link text.
        /// "youtube" is checked before "vimeo", so a link containing both takes the first branch.
        /// Links matching neither get a plain HyperlinkView with no icon.
        /// </summary>
        private void GenerateTrailers()
        {
            TrailersStackLayout.Children.Clear();
            if (viewModel.Trailers != null && viewModel.Trailers.Count > 0)
            {
                for (int i = 0; i < viewModel.Trailers.Count; i++)
                {
                    if (viewModel.Trailers[i].Contains("youtube"))
                    {
                        StackLayout stackLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };
                        stackLayout.Children.Add(new HyperlinkIconView() { BindingContext = viewModel.Trailers[i], LogoColor = Color.FromHex("#ff0000") });
                        stackLayout.Children.Add(new HyperlinkView() { BindingContext = viewModel.Trailers[i], TextColor = Color.FromHex("#282828") });
                        TrailersStackLayout.Children.Add(stackLayout);
                    }
                    else if (viewModel.Trailers[i].Contains("vimeo"))
                    {
                        StackLayout stackLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };
                        stackLayout.Children.Add(new HyperlinkIconView() { BindingContext = viewModel.Trailers[i], LogoColor = Color.FromHex("#1ab7ea") });
                        stackLayout.Children.Add(new HyperlinkView() { BindingContext = viewModel.Trailers[i], TextColor = Color.FromHex("#162221") });
                        TrailersStackLayout.Children.Add(stackLayout);
                    }
                    else
                    {
                        TrailersStackLayout.Children.Add(new HyperlinkView() { BindingContext = viewModel.Trailers[i] });
                    }
                }
            }
        }

        /// <summary>
        /// The newPageClicked check blocks a second push from quick repeated taps until OnAppearing
        /// resets the flag. The local viewModel hides the page's field, and the cast relies on
        /// GenerateFilms having set each FilmItemView's BindingContext to a FilmItemViewModel.
        /// PushAsync is not awaited.
        /// </summary>
        void Film_Tapped(object sender, EventArgs e)
        {
            if (!newPageClicked)
            {
                newPageClicked = true;
                FilmItemViewModel viewModel = (FilmItemViewModel)(sender as FilmItemView).BindingContext;
                FilmDetailPage page = new FilmDetailPage(viewModel.Id, viewModel.Title, viewModel.Type);
                RootPage.RootNavigationPage.PushAsync(page);
            }
        }
    }
}
