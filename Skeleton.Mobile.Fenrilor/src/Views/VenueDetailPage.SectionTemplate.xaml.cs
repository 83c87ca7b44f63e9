/*
 * Builds the data template for one collapsible venue section. Each item gets its own Expander: the
 * header shows the item's Name, plus either an icon or a running spinner, and the body comes from
 * ProgramItemsTemplate. Colors, sizes, styles and margins are looked up with FindResource, which
 * checks the page's resources first and then the application's.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class VenueDetailPage : FenrilorPage
    {
        private DataTemplate CreateSectionExpanderTemplate()
        {
            // The factory runs once for each item, so every section gets its own controls, and
            // resources are looked up when that section is created.
            return new DataTemplate(() =>
            {
                var expander = new Expander();
                // Places the expander in row 1 of whatever Grid hosts the templated item.
                Grid.SetRow(expander, 1);
                // OneWay means the item's Expanded value drives the expander, but a tap never
                // writes back to it, so the item's state changes only through ExpandCommand.
                expander.SetBinding(Expander.IsExpandedProperty, new Binding("Expanded", BindingMode.OneWay));
                expander.SetBinding(Expander.CommandProperty, "ExpandCommand");
                expander.CollapseAnimationLength = 500;
                expander.ExpandAnimationLength = 500;

                var header = new Grid
                {
                    BackgroundColor = (Color)FindResource("PrimaryColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = (double)FindResource("ExpanderHeaderHeight")
                };

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "Name");
                titleLabel.Style = (Style)FindResource("SectionTitleLabelStyle");
                titleLabel.Margin = CreateSectionMargin();
                header.Children.Add(titleLabel);

                var stateLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var iconLabel = new IconLabel();
                // The icon and the spinner are bound to separate item properties, so which one
                // appears depends wholly on the item's values.
                iconLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotExpanding");
                iconLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                iconLabel.HorizontalTextAlignment = TextAlignment.End;
                iconLabel.TextColor = (Color)FindResource("PrimaryTextColor");
                iconLabel.Style = (Style)FindResource("IconLabelStyle");
                iconLabel.SetBinding(Label.TextProperty, "IconCode");
                iconLabel.Margin = CreateSectionMargin();
                stateLayout.Children.Add(iconLabel);

                var expandingIndicator = new ActivityIndicator();
                expandingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsExpanding");
                expandingIndicator.WidthRequest = (double)FindResource("ActivityIndicatorExpandingSize");
                expandingIndicator.HeightRequest = (double)FindResource("ActivityIndicatorExpandingSize");
                expandingIndicator.VerticalOptions = LayoutOptions.Center;
                // The spinner is always running, so its IsVisible binding alone decides whether it
                // shows.
                expandingIndicator.IsRunning = true;
                expandingIndicator.HorizontalOptions = LayoutOptions.EndAndExpand;
                expandingIndicator.Color = (Color)FindResource("PrimaryTextColor");
                expandingIndicator.Margin = CreateSectionMargin();
                stateLayout.Children.Add(expandingIndicator);

                header.Children.Add(stateLayout);
                expander.Header = header;

                expander.ContentTemplate = ProgramItemsTemplate;
                return expander;
            });
        }

        private Thickness CreateSectionMargin()
        {
            // Full default margin on the left and right, half margin on the top and bottom.
            return new Thickness(
                (double)FindResource("DefaultMarginValue"),
                (double)FindResource("DefaultMarginHalfValue"),
                (double)FindResource("DefaultMarginValue"),
                (double)FindResource("DefaultMarginHalfValue"));
        }

        private object FindResource(string key)
        {
            // Page-level entries override application-level ones. When the page has no dictionary
            // or no such key, the application indexer is used, and it throws if the key is missing
            // there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
