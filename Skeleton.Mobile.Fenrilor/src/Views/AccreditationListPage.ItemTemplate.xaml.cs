/*
 * Builds one accreditation list row entirely in code: a two-column grid with an icon on the left
 * spanning all five rows, and bound labels for type, stage, validity and barcode on the right,
 * wrapped in an ItemFrameView. Fonts, styles, colors, margins and the visibility converter are all
 * read from the application resource dictionary through FindResource, so those keys should be
 * registered on Application.Current before LoadDataTemplate runs. The bindings name no source, so
 * their values come from whatever BindingContext the returned view is given.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
   {
   public partial class AccreditationListPage : Abstract.FenrilorPage
     {
       private sealed class AccreditationItemTemplate
       {
         /// <summary>
         /// Returns default(T) when there is no current application or the key is absent, so a
         /// missing margin key becomes 0.0 and a missing Style or converter becomes null. A value
         /// stored under a different type throws InvalidCastException at the cast; for example, an
         /// int stored under a key requested as double does not unbox.
         /// </summary>
         private static T FindResource<T>(string key)
         {
           object value;
           if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
             return (T)value;
           return default(T);
         }

         /// <summary>
         /// Each call creates a new set of controls, and none of them is shared with earlier calls.
         /// </summary>
         internal object LoadDataTemplate()
         {
           var iconLabel = new Skeleton.Mobile.Framework.Controls.Forms.Inputs.IconLabel
             {
               Text = "\uF02E",
               FontFamily = FindResource<string>("FontAwesomeRegular"),
               Style = FindResource<Style>("IconLabelStyle"),
               TextColor = FindResource<Color>("PrimaryBackgroundTextColor"),
               Margin = new Thickness{Left = FindResource<double>("DefaultMarginDoubleValue"), Top = 0,
                                      Right = FindResource<double>("DefaultMarginDoubleValue"), Bottom = 0}
             };
           // Placing the icon in column 0 and spanning rows 0 through 4 makes it set the width of
           // the Auto first column, so it sits beside every text row.
           Grid.SetRow(iconLabel, 0);
           Grid.SetRowSpan(iconLabel, 5);
           Grid.SetColumn(iconLabel, 0);

           var typeLabel = new Label
             {
               Style = FindResource<Style>("ItemTitleLabelStyle"),
               Margin = new Thickness{Left = 0, Top = 0, Right = 0, Bottom = FindResource<double>("DefaultMarginHalfValue")}
             };
           Grid.SetRow(typeLabel, 0);
           Grid.SetColumn(typeLabel, 1);
           // The binding path "Type" is resolved against the row's BindingContext when that
           // context is set.
           typeLabel.SetBinding(Label.TextProperty, new Binding("Type"));

           // Both platforms use the same bottom half-margin. Android also shifts the stage label
           // up by 3 with a negative top, and iOS keeps a top of 0.
           var stageMargin = new OnPlatform<Thickness>
             {
               Platforms =
                 {
                   new On{Platform = new List<string>{"iOS"},
                          Value = new Thickness{Left = 0, Top = 0, Right = 0,
                                                Bottom = FindResource<double>("DefaultMarginHalfValue")}
                         },
                   new On{Platform = new List<string>{"Android"},
                          Value = new Thickness{Left = 0, Top = -3, Right = 0,
                                                Bottom = FindResource<double>("DefaultMarginHalfValue")}
                         }
                 }
             };
           // Margin takes the OnPlatform value, which is resolved for the platform the app is
           // running on.
           var stageLabel = new Label
             {
               Style = FindResource<Style>("ItemDataLabelStlye"),
               Margin = stageMargin
             };
           Grid.SetRow(stageLabel, 1);
           Grid.SetColumn(stageLabel, 1);
           stageLabel.SetBinding(Label.TextProperty, new Binding("Stage"));

           var validityLabel = new Label
             {
               Style = FindResource<Style>("ItemDataLabelStlye"),
               LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap
             };
           // The text and the visibility of this row (set below) both bind to the same Validity
           // property.
           validityLabel.SetBinding(Label.TextProperty, new Binding("Validity"));
           var validityLayout = new StackLayout
             {
               Orientation = StackOrientation.Horizontal,
               Children =
                 {
                   new Skeleton.Mobile.Framework.Controls.Forms.Inputs.IconLabel {Style = FindResource<Style>("SmallIconLabelStyle"), Text = "\uF017"},
                   validityLabel
                 }
             };
           Grid.SetRow(validityLayout, 2);
           Grid.SetColumn(validityLayout, 1);
           // The visibility of row 2 comes from Validity passed through the
           // ObjectToVisibilityConverter resource, not from a separate flag.
           validityLayout.SetBinding(VisualElement.IsVisibleProperty,
                                     new Binding("Validity", converter: FindResource<IValueConverter>("ObjectToVisibilityConverter")));

           var barcodeLabel = new Label
             {
               Style = FindResource<Style>("ItemDataLabelStlye")
             };
           barcodeLabel.SetBinding(Label.TextProperty, new Binding("Barcode"));
           var barcodeLayout = new StackLayout
             {
               Orientation = StackOrientation.Horizontal,
               Children =
                 {
                   new Skeleton.Mobile.Framework.Controls.Forms.Inputs.IconLabel {Style = FindResource<Style>("SmallIconLabelStyle"), Text = "\uF029"},
                   barcodeLabel
                 }
             };
           Grid.SetRow(barcodeLayout, 3);
           Grid.SetColumn(barcodeLayout, 1);
           // Unlike the validity row, the barcode row's visibility is driven by the separate
           // ShowAccreditationBarCode property rather than by Barcode itself. This means a barcode
           // value can be present but still hidden.
           barcodeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAccreditationBarCode"));

           // The grid defines five Auto rows with zero row spacing, but only rows 0 to 3 hold text
           // content. Row 4 contains nothing except the spanning icon, so its height comes from
           // that icon. The half-margin on the top and bottom of the grid gives vertical breathing
           // room inside the frame.
           return new Skeleton.Mobile.Fenrilor.Views.CustomViews.ItemFrameView
             {
               MainContent = new ContentView
                 {
                   Margin = new Thickness(0),
                   Padding = new Thickness(0),
                   Content = new Grid
                     {
                       Margin = new Thickness{Left = 0,
                                              Top = FindResource<double>("DefaultMarginHalfValue"),
                                              Right = 0,
                                              Bottom = FindResource<double>("DefaultMarginHalfValue")
                                             },
                       Padding = new Thickness(0), RowSpacing = 0, ColumnSpacing = 0,
                       ColumnDefinitions =
                                 {
                         new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                         new ColumnDefinition {Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") }
                                 },
                       RowDefinitions =
                                 {
                         new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                         new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                         new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                         new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") },
                         new RowDefinition {Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") }
                                 },
                       Children =
                                 {
                         iconLabel,
                         typeLabel,
                         stageLabel,
                         validityLayout,
                         barcodeLayout
                                 }
                     }
                 }
             };
         }
       }
     }
   }
