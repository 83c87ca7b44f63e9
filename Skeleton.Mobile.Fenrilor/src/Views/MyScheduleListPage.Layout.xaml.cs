/*
 * Builds the schedule page's view tree in code. The page is a scroll view holding an empty-past
 * message, an empty-upcoming block with two shortcut tiles, and a bindable list of day groups,
 * each drawn as an expander. Visibility, texts and commands all come from bindings against the
 * page's binding context, by paths such as "IsPastEmpty" and "ItemsGroups". InitializeComponent
 * must run first, because it stores the item template selector in the page resources, and each
 * expander's content template reads it back by key. Colors, margins and styles are read from the
 * application-wide resource dictionary, so those keys must be there before the page is built.
 */
using Skeleton.Mobile.Fenrilor.DataTemplateSelectors;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable CA1801 // Unused parameter

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class MyScheduleListPage : FenrilorPage
    {
        /// <summary>
        /// Holds the day groups: its items source is bound to "ItemsGroups", and each group is
        /// drawn by LoadDataTemplate.
        /// </summary>
        private StackLayout BindableStackLayout;

        /// <summary>
        /// The selector is added to the page resources before any content is created, because
        /// expander content templates look it up by key only when they are realized.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var scheduleItemDataTemplateSelector = new ScheduleItemDataTemplateSelector
            {
                MyEventTemplate = GetStaticResource<DataTemplate>("newMyEventDataTemplate"),
                HotelStayTemplate = GetStaticResource<DataTemplate>("HotelStayDataTemplate"),
                MyProgramTemplate = GetStaticResource<DataTemplate>("newMyProgramDataTemplate"),
                TransferTemplate = GetStaticResource<DataTemplate>("TransferDataTemplate"),
                TravelTemplate = GetStaticResource<DataTemplate>("TravelDataTemplate"),
                MeetingTemplate = GetStaticResource<DataTemplate>("newMeetingDataTemplate"),
                PublicEventTemplate = GetStaticResource<DataTemplate>("newPublicEventDataTemplateWithoutDate")
            };
            resources.Add("newScheduleItemDataTemplateSelector", scheduleItemDataTemplateSelector);
            Resources = resources;

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var rootLayout = new StackLayout();

            var emptyPastLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "MyScheduleList_EmptyPast" }.ProvideValue(null),
                Margin = GetStaticResource<Thickness>("DefaultMargin"),
                TextColor = GetStaticResource<Color>("PrimaryBackgroundTextColor"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            emptyPastLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPastEmpty");
            rootLayout.Children.Add(emptyPastLabel);

            var emptyUpcomingLayout = new StackLayout
            {
                Margin = GetStaticResource<Thickness>("DefaultMargin"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptyUpcomingLayout.SetBinding(VisualElement.IsVisibleProperty, "IsUpcomingEmpty");

            var emptyUpcomingLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "Overview_MyScheduleEmpty" }.ProvideValue(null),
                TextColor = GetStaticResource<Color>("PrimaryBackgroundTextColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            emptyUpcomingLayout.Children.Add(emptyUpcomingLabel);

            var tilesLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = GetStaticResource<double>("DefaultMarginValue"),
                Margin = new Thickness(0, GetStaticResource<double>("DefaultMarginHalfValue"), 0, 0)
            };

            tilesLayout.Children.Add(CreateTile(
                "IsFestivalProgramTileVisible",
                "GoToFestivalProgramCommand",
                "FestivalProgramMenuItemFontFamily",
                "FestivalProgramMenuItemIcon",
                "FestivalProgramMenuItemTitle"));

            tilesLayout.Children.Add(CreateTile(
                "IsPublicEventsTileVisible",
                "GoToPublicEvetsCommand",
                "PublicEventsMenuItemFontFamily",
                "PublicEventsMenuItemIcon",
                "PublicEventsMenuItemTitle"));

            emptyUpcomingLayout.Children.Add(tilesLayout);
            rootLayout.Children.Add(emptyUpcomingLayout);

            BindableStackLayout = new StackLayout();
            BindableStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ItemsGroups");
            BindableLayout.SetItemTemplate(BindableStackLayout, new DataTemplate(LoadDataTemplate));
            rootLayout.Children.Add(BindableStackLayout);

            scrollView.Content = rootLayout;
            Content = scrollView;
        }

        /// <summary>
        /// One day of the schedule: a header with the day that opens and closes the day's items,
        /// drawn each by the template its type gets from the selector.
        /// </summary>
        private object LoadDataTemplate()
        {
            // Day title on the left, bound to the group's Name.
            var nameLabel = new Label
            {
                Style = GetStaticResource<Style>("SectionTitleLabelStyle"),
                Margin = new Thickness(GetStaticResource<double>("DefaultMarginValue"), GetStaticResource<double>("DefaultMarginHalfValue"))
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var iconLabel = new IconLabel
            {
                Style = GetStaticResource<Style>("IconLabelStyle"),
                TextColor = GetStaticResource<Color>("PrimaryTextColor"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(GetStaticResource<double>("DefaultMarginValue"), GetStaticResource<double>("DefaultMarginHalfValue"))
            };
            iconLabel.SetBinding(Label.TextProperty, "IconCode");

            var header = new Grid
            {
                BackgroundColor = GetStaticResource<Color>("PrimaryColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = GetStaticResource<double>("ExpanderHeaderHeight")
            };
            header.Children.Add(nameLabel);
            header.Children.Add(iconLabel);

            // Both animation lengths are 500 ms, so opening and closing take the same time.
            var expander = new Expander
            {
                Header = header,
                CollapseAnimationLength = 500,
                ExpandAnimationLength = 500,
                // The day's items: the group itself is the items source.
                ContentTemplate = new DataTemplate(() =>
                {
                    var items = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
                    items.SetBinding(BindableLayout.ItemsSourceProperty, ".");
                    // The lookup happens each time a day's content is built, and the cast throws
                    // if the entry under this key is not a DataTemplateSelector.
                    BindableLayout.SetItemTemplateSelector(items, (DataTemplateSelector)Resources["newScheduleItemDataTemplateSelector"]);
                    return items;
                })
            };
            // One-way, so the expander's own toggle does not write back to Expanded; the command
            // reports the change to the group.
            expander.SetBinding(Expander.IsExpandedProperty, "Expanded", BindingMode.OneWay);
            expander.SetBinding(Expander.CommandProperty, "ExpandCommand");

            return expander;
        }

        /// <summary>
        /// Builds a 100 by 100 tile whose visibility, command, icon font, icon glyph and title each
        /// come from the given binding paths. The two calls above pass the festival-program and
        /// public-events paths.
        /// </summary>
        private static Frame CreateTile(string isVisiblePath, string commandPath, string fontFamilyPath, string iconPath, string titlePath)
        {
            var frame = new Frame
            {
                CornerRadius = 5f,
                WidthRequest = 100d,
                HeightRequest = 100d,
                Margin = new Thickness(0d),
                Padding = new Thickness(0d)
            };
            // Binding visibility on the frame hides the whole tile, button included, when the path
            // yields false.
            frame.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);

            var button = new ContentButton
            {
                WidthRequest = 100d,
                HeightRequest = 100d,
                BackgroundColor = GetStaticResource<Color>("SecondaryBackgroundColor"),
                Margin = GetStaticResource<Thickness>("DefaultMargin")
            };
            button.SetBinding(ContentButton.CommandProperty, commandPath);

            var contentLayout = new StackLayout
            {
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var iconLabel = new IconLabel
            {
                FontSize = GetStaticResource<double>("IconLabelFontSize"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = GetStaticResource<Color>("PrimaryColor")
            };
            iconLabel.SetBinding(Label.FontFamilyProperty, fontFamilyPath);
            iconLabel.SetBinding(Label.TextProperty, iconPath);
            contentLayout.Children.Add(iconLabel);

            var titleLabel = new LinesLabel
            {
                TextColor = GetStaticResource<Color>("PrimaryColor"),
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = GetStaticResource<double>("DefaultFontSize"),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5d, 0d, 5d, 0d)
            };
            titleLabel.SetBinding(Label.TextProperty, titlePath);
            // Caps the title at three lines; it is set through SetValue on LinesLabel's bindable
            // property rather than an initializer.
            titleLabel.SetValue(LinesLabel.MaxLinesProperty, 3);
            contentLayout.Children.Add(titleLabel);

            button.Content = contentLayout;
            frame.Content = button;
            return frame;
        }

        private static T GetStaticResource<T>(string key)
        {
            // The cast unboxes exactly, so a key read as double must hold a double: an int stored
            // there would throw InvalidCastException.
            return (T)Application.Current.Resources[key];
        }
    }
}
