/*
 * Puts the built-in Xamarin.Forms check box and a label side by side, and exposes four bindable
 * properties that the inner controls bind to, with this control as their source. IsChecked is
 * bound both ways, so a tap on the box writes back to it. The label's tap command flips the same
 * property, and the box follows.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Check box with a text beside it; tapping the text toggles it too.
    /// </summary>
    public class CheckBox : ContentView
    {
        /// <summary>
        /// The default mode is two-way, so a page that binds IsChecked without giving a mode still
        /// receives the user's toggles.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default);

        /// <summary>
        /// Colour of the box.
        /// </summary>
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(CheckBox), Color.Default);

        public CheckBox()
        {
            // The name is fully qualified because this class's own name hides the Forms CheckBox
            // inside this namespace.
            var box = new Xamarin.Forms.CheckBox { VerticalOptions = LayoutOptions.Center };
            box.SetBinding(Xamarin.Forms.CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));
            box.SetBinding(Xamarin.Forms.CheckBox.ColorProperty, new Binding(nameof(ForegroundColor), source: this));

            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            // Toggling the property, not the inner box, keeps one source of truth. The binding
            // then updates the box and any outside binding.
            label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });

            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, label } };
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }
    }
}
