/*
 * Builds the bodies of the overview page's two expander sections in code rather than XAML.
 * InitExpanderTemplates gives each expander a DataTemplate factory. The schedule body stacks three
 * parts: an empty-state panel with menu tiles, a bindable list of schedule items, and a link
 * label. Every part is bound by path to whatever binding context the instantiated template
 * inherits. Styling values come from GetStaticResource, and text comes from Translate.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
	public partial class OverviewPage : FenrilorPage
	{
		/// <summary>
		/// The bodies of the My schedule and Festival programme sections are built in code.
		/// </summary>
		private void InitExpanderTemplates()
		{
			// A DataTemplate built from a factory delegate calls CreateOverviewTemplateContent
			// each time the template is instantiated, so every instance gets its own new view
			// tree.
			MyProgramExpander.ContentTemplate = new DataTemplate(CreateOverviewTemplateContent);
			// The festival body is produced by FestivalProgramTemplate, which is handed this page.
			FestivalProgramExpander.ContentTemplate = new DataTemplate(new FestivalProgramTemplate(this).LoadDataTemplate);
		}

		private View CreateOverviewTemplateContent()
		{
			var emptyScheduleLayout = new StackLayout
			{
				Margin = (Thickness)GetStaticResource("DefaultMargin")
			};
			// This panel and the link label further down are bound to two separate properties,
			// IsMyScheduleEmpty and IsMyScheduleNotEmpty. The binding context must keep them
			// opposite, or both parts or neither will show.
			emptyScheduleLayout.SetBinding(IsVisibleProperty, "IsMyScheduleEmpty");

			var emptyScheduleLabel = new Label
			{
				Text = Translate("Overview_MyScheduleEmpty"),
				TextColor = (Color)GetStaticResource("PrimaryBackgroundTextColor"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			emptyScheduleLayout.Children.Add(emptyScheduleLabel);

			var tilesLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				Spacing = (double)GetStaticResource("DefaultMarginValue"),
				Margin = new Thickness(0, (double)GetStaticResource("DefaultMarginHalfValue"), 0, 0)
			};
			tilesLayout.Children.Add(CreateMenuTile(
				"IsFestivalProgramTileVisible",
				"ShowMoreFestivalProgramCommand",
				"FestivalProgramMenuItemFontFamily",
				"FestivalProgramMenuItemIcon",
				"FestivalProgramMenuItemTitle"));
			// Binding paths are matched to property names exactly as written, including
			// GoToPublicEvetsCommand.
			tilesLayout.Children.Add(CreateMenuTile(
				"IsPublicEventsTileVisible",
				"GoToPublicEvetsCommand",
				"PublicEventsMenuItemFontFamily",
				"PublicEventsMenuItemIcon",
				"PublicEventsMenuItemTitle"));
			emptyScheduleLayout.Children.Add(tilesLayout);

			var scheduleItemsLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			scheduleItemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "MyScheduleItems");
			// The selector picks an item template per schedule entry. If the key is missing from
			// both dictionaries, GetStaticResource throws while the template is being built.
			BindableLayout.SetItemTemplateSelector(scheduleItemsLayout, (DataTemplateSelector)GetStaticResource("newScheduleItemDataTemplateSelector"));

			var goToMyScheduleLabel = new Label
			{
				Text = Translate("Overview_GoToMySchedule"),
				Style = (Style)GetStaticResource("LinkLabelStyle"),
				HorizontalTextAlignment = TextAlignment.End,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, (double)GetStaticResource("DefaultMarginValue"), (double)GetStaticResource("DefaultMarginHalfValue"))
			};
			goToMyScheduleLabel.SetBinding(IsVisibleProperty, "IsMyScheduleNotEmpty");
			// The tap recognizer makes the plain label act as a link that runs
			// ShowMoreMyScheduleCommand.
			var goToMyScheduleTap = new TapGestureRecognizer();
			goToMyScheduleTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowMoreMyScheduleCommand");
			goToMyScheduleLabel.GestureRecognizers.Add(goToMyScheduleTap);

			// Child order sets the vertical order: empty-state panel, then items, then link.
			var root = new StackLayout();
			root.Children.Add(emptyScheduleLayout);
			root.Children.Add(scheduleItemsLayout);
			root.Children.Add(goToMyScheduleLabel);
			return root;
		}

		/// <summary>
		/// Each string argument is a binding path on the inherited context. The tile is a 100 by
		/// 100 rounded frame, hidden whenever the isVisiblePath value is false.
		/// </summary>
		private Frame CreateMenuTile(string isVisiblePath, string commandPath, string fontFamilyPath, string iconPath, string titlePath)
		{
			var icon = new IconLabel
			{
				FontSize = (double)GetStaticResource("IconLabelFontSize"),
				HorizontalOptions = LayoutOptions.Center,
				TextColor = (Color)GetStaticResource("PrimaryColor")
			};
			icon.SetBinding(Label.FontFamilyProperty, fontFamilyPath);
			icon.SetBinding(Label.TextProperty, iconPath);

			var title = new LinesLabel
			{
				TextColor = (Color)GetStaticResource("PrimaryColor"),
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = (double)GetStaticResource("DefaultFontSize"),
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(5, 0, 5, 0)
			};
			title.SetBinding(Label.TextProperty, titlePath);
			// Titles longer than three lines are cut with a trailing ellipsis, because of the tail
			// truncation set above.
			title.SetValue(LinesLabel.MaxLinesProperty, 3);

			var content = new StackLayout
			{
				Spacing = 0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			content.Children.Add(icon);
			content.Children.Add(title);

			var button = new ContentButton
			{
				WidthRequest = 100,
				HeightRequest = 100,
				BackgroundColor = (Color)GetStaticResource("SecondaryBackgroundColor"),
				Margin = (Thickness)GetStaticResource("DefaultMargin")
			};
			button.SetBinding(ContentButton.CommandProperty, commandPath);
			button.SetValue(ContentView.ContentProperty, content);

			// Zero padding lets the button fill the frame, and the frame supplies the rounded
			// corners.
			var frame = new Frame
			{
				CornerRadius = 5,
				WidthRequest = 100,
				HeightRequest = 100,
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				Content = button
			};
			frame.SetBinding(IsVisibleProperty, isVisiblePath);
			return frame;
		}

		private object GetStaticResource(string key)
		{
			object value;
			// The page dictionary is checked before the application dictionary, so a page key
			// shadows an app key of the same name. For example, "DefaultMargin" defined only in
			// the app dictionary is returned from there. A key found in neither throws
			// KeyNotFoundException with the key as its message.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException(key);
		}

		private static string Translate(string key)
		{
			// The markup extension is called directly with a null service provider, and its result
			// is cast to string.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
