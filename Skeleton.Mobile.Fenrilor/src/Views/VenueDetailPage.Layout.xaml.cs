/*
 * Builds the venue detail screen in code rather than XAML: a scroll view holding a header of
 * titled info sections and, below it, a stack whose items come from the bound ItemsGroups
 * collection. Each section is a two-row grid whose visibility is bound through a converter to the
 * same property its content shows. Resource lookups go through FindStaticResource, which checks
 * the page's own dictionary before the application's.
 */
using Skeleton.Mobile.Fenrilor.DataTemplateSelectors;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class VenueDetailPage : FenrilorPage
    {
        private StackLayout HeaderLayout;
        private StackLayout BindableStackLayout;

        public VenueDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The two templates are fetched while the page dictionary does not hold them yet, so they
        /// come from application resources. Resources is then replaced by a dictionary holding only
        /// the selector, so every later lookup by another key also falls through to the
        /// application.
        /// </summary>
        private void InitializeComponent()
        {
            var programItemTemplateSelector = new ProgramItemDataTemplateSelector
            {
                ProgramTemplate = (DataTemplate)FindStaticResource("newProgramDataTemplateWithoutDate"),
                PublicEventTemplate = (DataTemplate)FindStaticResource("newPublicEventDataTemplateWithoutDate")
            };
            var resources = new ResourceDictionary();
            resources.Add("newFestivalProgramItemDataTemplateSelector", programItemTemplateSelector);
            Resources = resources;

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentLayout = new StackLayout
            {
                Spacing = 0d,
                Orientation = StackOrientation.Vertical
            };

            HeaderLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                StyleId = "HeaderLayout"
            };

            HeaderLayout.Children.Add(CreateInfoSection("Address", "VenueDetail_Address", CreateContentLabel("Address")));
            HeaderLayout.Children.Add(CreateInfoSection("VenueLocation", "VenueDetail_Gps",
                CreateContentLabel("VenueLocation", (IValueConverter)FindStaticResource("GpsToStringConverter"))));
            HeaderLayout.Children.Add(CreateInfoSection("Floor", "VenueDetail_Floor", CreateContentLabel("Floor")));
            HeaderLayout.Children.Add(CreateInfoSection("Capacity", "VenueDetail_Capacity", CreateContentLabel("Capacity")));

            var noteLabel = new HyperLinkLabel
            {
                Style = (Style)FindStaticResource("InfoSectionContentStyle")
            };
            noteLabel.SetBinding(Label.TextProperty, new Binding("Note"));
            noteLabel.LinkTextColor = (Color)FindStaticResource("AccentColor");
            HeaderLayout.Children.Add(CreateInfoSection("Note", "EventDetail_Note", noteLabel));

            contentLayout.Children.Add(HeaderLayout);

            BindableStackLayout = new StackLayout
            {
                StyleId = "BindableStackLayout"
            };
            BindableStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ItemsGroups"));

            BindableLayout.SetItemTemplate(BindableStackLayout, CreateSectionExpanderTemplate());

            contentLayout.Children.Add(BindableStackLayout);

            scrollView.Content = contentLayout;
            Content = scrollView;
        }

        private Grid CreateInfoSection(string visibilityPath, string titleKey, View content)
        {
            var grid = new Grid
            {
                Padding = new Thickness(0d),
                ColumnSpacing = 0d,
                RowSpacing = 0d,
                Margin = new Thickness(0d)
            };
            grid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(visibilityPath, converter: (IValueConverter)FindStaticResource("ObjectToVisibilityConverter")));
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var background = new BoxView
            {
                Margin = new Thickness(0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)FindStaticResource("SecondaryBackgroundColor")
            };
            // Background and title share row 0. The background is added first so that the title is
            // drawn over it.
            Grid.SetRow(background, 0);
            grid.Children.Add(background);

            var title = new Label
            {
                Style = (Style)FindStaticResource("InfoSectionTitleStyle"),
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = titleKey }).ProvideValue(null)
            };
            Grid.SetRow(title, 0);
            grid.Children.Add(title);

            Grid.SetRow(content, 1);
            grid.Children.Add(content);

            return grid;
        }

        private Label CreateContentLabel(string path, IValueConverter converter = null)
        {
            var label = new Label
            {
                Style = (Style)FindStaticResource("InfoSectionContentStyle")
            };
            // A null converter leaves the bound value as is.
            label.SetBinding(Label.TextProperty, new Binding(path, converter: converter));
            return label;
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Keys missing from the page dictionary are read from application resources.
            return Application.Current.Resources[key];
        }
    }
}
