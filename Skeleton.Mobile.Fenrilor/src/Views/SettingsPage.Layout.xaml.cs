/*
 * Builds the settings page's view tree in code rather than XAML: a ParallaxView whose header is a
 * 5×10 grid of decorative icon labels and whose body is a two-column grid holding an icon, a title
 * and a picker for each of three settings. Factory helpers create each element, place it in its
 * grid cell and bind visibility, items and selection to paths on the page's binding context.
 * Colors, fonts and margins are looked up in page resources first, then in application resources,
 * and titles come from TranslateExtension.
 */
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views.CustomViews;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
	public partial class SettingsPage : Abstract.FenrilorPage
	{
		/// <summary>
		/// Assigned only by InitializeComponent, so they are null until it has run.
		/// </summary>
		private ParallaxView MainParallax;
		private Grid HeaderGrid;
		private ContentView MainContent;

		private void InitializeComponent()
		{
			Title = Translate("Settings_Title");

			MainParallax = new ParallaxView { StyleId = "MainParallax" };
			MainParallax.SetValue(ParallaxView.HeaderScrollSpeedProperty, 2);

			HeaderGrid = new Grid
			{
				StyleId = "HeaderGrid",
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				ColumnSpacing = 0,
				RowSpacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = GetResource<Color>("PrimaryColor")
			};
			for (int row = 0; row < 5; row++)
			{
				HeaderGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
			}
			for (int column = 0; column < 10; column++)
			{
				HeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			}

			HeaderGrid.Children.Add(CreateHeaderIcon(1, 8, 3, 2, LayoutOptions.End, "FontAwesomeSolid", "\uF085", 35));
			HeaderGrid.Children.Add(CreateHeaderIcon(0, 5, 5, 3, LayoutOptions.Center, "FontAwesomeRegular", "\uF085", 50));
			HeaderGrid.Children.Add(CreateHeaderIcon(1, 0, 8, 5, LayoutOptions.Start, "FontAwesomeLight", "\uF085", 70));
			HeaderGrid.Children.Add(CreateHeaderIcon(3, 4, 2, 2, LayoutOptions.Center, "FontAwesomeLight", "\uF085", 30));
			HeaderGrid.Children.Add(CreateHeaderIcon(0, 0, 2, 1, LayoutOptions.Start, "FontAwesomeSolid", "\uF013", 25));
			HeaderGrid.Children.Add(CreateHeaderIcon(3, 3, 4, 4, LayoutOptions.Start, "FontAwesomeRegular", "\uF013", 50));
			HeaderGrid.Children.Add(CreateHeaderIcon(2, 6, 7, 4, LayoutOptions.Center, "FontAwesomeLight", "\uF013", 100, false));
			HeaderGrid.Children.Add(CreateHeaderIcon(1, 4, 2, 2, LayoutOptions.Start, "FontAwesomeSolid", "\uF013", 25));

			MainParallax.SetValue(ParallaxView.HeaderContentProperty, HeaderGrid);

			MainContent = new ContentView
			{
				StyleId = "MainContent",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = GetResource<Color>("PrimaryBackgroundColor")
			};

			var bodyGrid = new Grid
			{
				Padding = GetResource<Thickness>("DefaultMargin")
			};
			bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
			bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			for (int row = 0; row < 6; row++)
			{
				bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}

			var languageIcon = CreateBodyIcon(0, "\uF1AB", "IsLanguagesVisible");
			languageIcon.WidthRequest = 28;
			bodyGrid.Children.Add(languageIcon);
			bodyGrid.Children.Add(CreateSectionLabel(0, "Settings_LanguageTitle", false, "IsLanguagesVisible"));
			bodyGrid.Children.Add(CreatePicker(1, "Settings_LanguageTitle", "Languages", "SelectedLanguage", "Caption", true, "IsLanguagesVisible"));

			bodyGrid.Children.Add(CreateBodyIcon(2, "\uF017", null));
			bodyGrid.Children.Add(CreateSectionLabel(2, "Settings_AlertTitle", true, null));
			bodyGrid.Children.Add(CreatePicker(3, "Settings_AlertTitle", "Times", "SelectedTime", "DisplayName", true, null));

			bodyGrid.Children.Add(CreateBodyIcon(4, "\uF0F3", "IsPushNotificationNewsVisible"));
			bodyGrid.Children.Add(CreateSectionLabel(4, "Settings_PushNotificationNewsTitle", true, "IsPushNotificationNewsVisible"));
			bodyGrid.Children.Add(CreatePicker(5, "Settings_PushNotificationNewsTitle", "PushNotificationNews", "SelectedPushNotificationNews", "DisplayName", false, "IsPushNotificationNewsVisible"));

			MainContent.Content = bodyGrid;
			MainParallax.SetValue(ParallaxView.BodyContentProperty, MainContent);

			Content = MainParallax;
		}

		private IconLabel CreateHeaderIcon(int row, int column, int rowSpan, int columnSpan, LayoutOptions horizontalOptions, string fontKey, string glyph, double fontSize, bool resetMargin = true)
		{
			var icon = new IconLabel
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = horizontalOptions,
				FontFamily = GetResource<string>(fontKey),
				Text = glyph,
				FontSize = fontSize,
				TextColor = GetResource<Color>("PrimaryTextColor"),
				VerticalTextAlignment = TextAlignment.Start,
				HorizontalTextAlignment = TextAlignment.Start
			};
			// Passing false keeps whatever margin the label already has.
			if (resetMargin)
			{
				icon.Margin = new Thickness(0);
			}
			Grid.SetRow(icon, row);
			Grid.SetColumn(icon, column);
			Grid.SetRowSpan(icon, rowSpan);
			Grid.SetColumnSpan(icon, columnSpan);
			return icon;
		}

		/// <summary>
		/// The icon spans two rows in column 0, so it sits beside both a title and the picker below
		/// it; row 2, for example, covers rows 2 and 3.
		/// </summary>
		private IconLabel CreateBodyIcon(int row, string glyph, string visibilityPath)
		{
			var icon = new IconLabel
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Style = GetResource<Style>("IconLabelStyle"),
				FontFamily = GetResource<string>("FontAwesomeSolid"),
				Text = glyph,
				TextColor = GetResource<Color>("PrimaryBackgroundTextColor"),
				Margin = new Thickness(0)
			};
			// A null path leaves the icon always visible, as in the alert row.
			if (visibilityPath != null)
			{
				icon.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			}
			Grid.SetColumn(icon, 0);
			Grid.SetRow(icon, row);
			Grid.SetRowSpan(icon, 2);
			return icon;
		}

		private Label CreateSectionLabel(int row, string titleKey, bool topMargin, string visibilityPath)
		{
			var label = new Label
			{
				TextColor = GetResource<Color>("PrimaryBackgroundTextColor"),
				Text = Translate(titleKey),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			if (topMargin)
			{
				label.Margin = new Thickness(0, 5, 0, 0);
			}
			if (visibilityPath != null)
			{
				label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			}
			Grid.SetColumn(label, 1);
			Grid.SetRow(label, row);
			return label;
		}

		private SkeletonPicker CreatePicker(int row, string titleKey, string itemsPath, string selectedPath, string displayPath, bool bottomMargin, string visibilityPath)
		{
			var picker = new SkeletonPicker();
			if (bottomMargin)
			{
				picker.Margin = new Thickness(0, 0, 0, 5);
			}
			picker.Title = Translate(titleKey);
			picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
			picker.SetBinding(Picker.SelectedItemProperty, selectedPath);
			// Shows each item by its displayPath property, such as Caption for languages.
			picker.ItemDisplayBinding = new Binding(displayPath);
			picker.TextColor = GetResource<Color>("PrimaryBackgroundHighlitedTextColor");
			if (visibilityPath != null)
			{
				picker.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			}
			Grid.SetColumn(picker, 1);
			Grid.SetRow(picker, row);
			return picker;
		}

		private T GetResource<T>(string key)
		{
			// A key missing from both dictionaries throws, and a value of another type fails the
			// cast.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (T)value;
			}
			return (T)Application.Current.Resources[key];
		}

		private static string Translate(string key)
		{
			// Passes a null service provider, so the key is resolved without any XAML context.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
