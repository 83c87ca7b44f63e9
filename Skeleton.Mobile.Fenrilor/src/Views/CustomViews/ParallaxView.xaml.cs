/*
 * Shows a header above a body inside a scroll view and moves the header up by a fraction of the
 * scroll distance, which gives a parallax effect. Each bindable property copies its value into a
 * named child element (Header, Body, MarginView, ActionLabel, ActionLayout) from its coerce
 * callback, so that child changes whenever the property is set. The constructor subscribes to the
 * scroll view's Scrolled event, and DestroyParallaxView removes that subscription, so owners
 * should call it when they are done with the view. Taps on the header and on the action element
 * run the bound commands with a null parameter.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParallaxView : ContentView
    {
        public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create("HeaderContent", typeof(View), typeof(ParallaxView), null, BindingMode.OneWay, null, null, null, HeaderContentCoerceValue);
        /// <summary>
        /// Divisor for the header offset. The default of 2 moves the header half as far as the
        /// content scrolls. Keep it positive: a negative speed gives a positive offset, which is
        /// clamped to 0, so the header stays still.
        /// </summary>
        public static readonly BindableProperty HeaderScrollSpeedProperty = BindableProperty.Create("HeaderScrollSpeed", typeof(int), typeof(ParallaxView), 2, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty HeaderCommandProperty = BindableProperty.Create("HeaderCommand", typeof(ICommand), typeof(ParallaxView), null, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty ActionCommandProperty = BindableProperty.Create("ActionCommand", typeof(ICommand), typeof(ParallaxView), null, BindingMode.OneWay, null, null, null, null);
        public static readonly BindableProperty BodyContentProperty = BindableProperty.Create("BodyContent", typeof(View), typeof(ParallaxView), null, BindingMode.OneWay, null, null, null, BodyContentCoerceValue);
        public static readonly BindableProperty BodyMarginTopProperty = BindableProperty.Create("BodyMarginTop", typeof(double), typeof(ParallaxView), 0.0, BindingMode.OneWay, null, null, null, BodyMarginCoerceValue);
        public static readonly BindableProperty ActionIconProperty = BindableProperty.Create("ActionIcon", typeof(string), typeof(ParallaxView), string.Empty, BindingMode.OneWay, null, null, null, ActionIconCoerceValue);
        /// <summary>
        /// The default is read from the application resources when this type is first used, so
        /// Application.Current must already exist and its resources must hold "FontAwesomeRegular"
        /// before any ParallaxView is created.
        /// </summary>
        public static readonly BindableProperty ActionFontFamilyProperty = BindableProperty.Create("ActionFontFamily", typeof(string), typeof(ParallaxView), Application.Current.Resources["FontAwesomeRegular"], BindingMode.OneWay, null, null, null, ActionFontFamilyCoerceValue);
        public static readonly BindableProperty ActionBackgroundColorProperty = BindableProperty.Create("ActionBackgroundColor", typeof(Color), typeof(ParallaxView), Color.FromHex("#000000"), BindingMode.OneWay, null, null, null, ActionBackgroundColorCoerceValue);
        public static readonly BindableProperty IsActionVisibleProperty = BindableProperty.Create("IsActionVisible", typeof(bool), typeof(ParallaxView), false, BindingMode.OneWay, null, null, null, IsActionVisibleCoerceValue);

        /// <summary>
        /// InitializeComponent has to run first, because it creates ParentScroll and the other
        /// named children that the handler and the coerce callbacks use.
        /// </summary>
        public ParallaxView()
        {
            InitializeComponent();

            ParentScroll.Scrolled += ParentScroll_Scrolled;
        }

        public View HeaderContent
        {
            get { return (View)GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }

        public int HeaderScrollSpeed
        {
            get { return (int)GetValue(HeaderScrollSpeedProperty); }
            set { SetValue(HeaderScrollSpeedProperty, value); }
        }

        public ICommand HeaderCommand 
        {
            get { return (ICommand)GetValue(HeaderCommandProperty); }
            set { SetValue(HeaderCommandProperty, value); }
        }

        public ICommand ActionCommand
        {
            get { return (ICommand)GetValue(ActionCommandProperty); }
            set { SetValue(ActionCommandProperty, value); }
        }

        public View BodyContent
        {
            get { return (View)GetValue(BodyContentProperty); }
            set { SetValue(BodyContentProperty, value); }
        }

        public double BodyMarginTop
        {
            get { return (double)GetValue(BodyMarginTopProperty); }
            set { SetValue(BodyMarginTopProperty, value); }
        }

        public string ActionIcon
        {
            get { return (string)GetValue(ActionIconProperty); }
            set { SetValue(ActionIconProperty, value); }
        }

        public string ActionFontFamily
        {
            get { return (string)GetValue(ActionFontFamilyProperty); }
            set { SetValue(ActionFontFamilyProperty, value); }
        }

        public Color ActionBackgroundColor
        {
            get { return (Color)GetValue(ActionBackgroundColorProperty); }
            set { SetValue(ActionBackgroundColorProperty, value); }
        }

        public bool IsActionVisible
        {
            get { return (bool)GetValue(IsActionVisibleProperty); }
            set { SetValue(IsActionVisibleProperty, value); }
        }

        /// <summary>
        /// Detaches the handler added in the constructor. After this call, scrolling no longer
        /// moves the header. The view never calls this on its own.
        /// </summary>
        public void DestroyParallaxView()
        {
            ParentScroll.Scrolled -= ParentScroll_Scrolled;
        }

        private static object HeaderContentCoerceValue(BindableObject bindableObject, object value)
        {
            if (bindableObject != null && value != null)
            {
                if (value is View view && bindableObject is ParallaxView parallaxView)
                    parallaxView.Header.Content = view;
            }

            return value;
        }

        /// <summary>
        /// Besides placing the view in Body, this reapplies the current BodyMarginTop to the
        /// MarginView height. A margin set before the body content is therefore still in effect
        /// once the content arrives.
        /// </summary>
        private static object BodyContentCoerceValue(BindableObject bindableObject, object value)
        {
            if (bindableObject != null && value != null)
            {
                if (value is View view && bindableObject is ParallaxView parallaxView)
                {
                    parallaxView.Body.Content = view;
                    parallaxView.MarginView.HeightRequest = parallaxView.BodyMarginTop;
                }
            }

            return value;
        }

        /// <summary>
        /// Only a boxed double matches the pattern. The MarginView null check skips the update when
        /// the named child is not there, but the value is still stored and is applied later by
        /// BodyContentCoerceValue.
        /// </summary>
        private static object BodyMarginCoerceValue(BindableObject bindableObject, object value)
        {
            if (bindableObject != null && value != null)
            {
                if (value is double margin && bindableObject is ParallaxView parallaxView)
                {
                    if (parallaxView.MarginView != null)
                        parallaxView.MarginView.HeightRequest = margin;
                }
            }

            return value;
        }

        /// <summary>
        /// A null value fails the string pattern. In that case the property stores null but
        /// ActionLabel keeps its previous text.
        /// </summary>
        private static object ActionIconCoerceValue(BindableObject bindable, object value)
        {
            if (bindable != null)
            {
                if (value is string actionIcon && bindable is ParallaxView parallaxView)
                {
                    if (parallaxView.ActionLabel != null)
                        parallaxView.ActionLabel.Text = actionIcon;
                }
            }

            return value;
        }

        /// <summary>
        /// The same rules as ActionIconCoerceValue apply: a null font family is stored but leaves
        /// the label's FontFamily unchanged.
        /// </summary>
        private static object ActionFontFamilyCoerceValue(BindableObject bindable, object value)
        {
            if (bindable != null)
            {
                if (value is string actionIconFontFamily && bindable is ParallaxView parallaxView)
                {
                    if (parallaxView.ActionLabel != null)
                        parallaxView.ActionLabel.FontFamily = actionIconFontFamily;
                }
            }

            return value;
        }

        /// <summary>
        /// Color is a struct, so the pattern matches any Color value, and ActionLayout is repainted
        /// whenever ActionLayout is present.
        /// </summary>
        private static object ActionBackgroundColorCoerceValue(BindableObject bindable, object value)
        {
            if (bindable != null)
            {
                if (value is Color actionBackgroundColor && bindable is ParallaxView parallaxView)
                {
                    if (parallaxView.ActionLayout != null)
                        parallaxView.ActionLayout.BackgroundColor = actionBackgroundColor;
                }
            }

            return value;
        }

        /// <summary>
        /// Visibility is applied to the whole ActionLayout, not just the label. A hidden action
        /// therefore also takes away the area that responds to taps in ActionLayout_Tapped.
        /// </summary>
        private static object IsActionVisibleCoerceValue(BindableObject bindable, object value)
        {
            if (bindable != null)
            {
                if (value is bool isActionVisible && bindable is ParallaxView parallaxView)
                {
                    if (parallaxView.ActionLayout != null)
                        parallaxView.ActionLayout.IsVisible = isActionVisible;
                }
            }

            return value;
        }

        private void ParentScroll_Scrolled(object sender, ScrolledEventArgs e)
        {
            CalculateHeaderTranslation(e);
        }

        /// <summary>
        /// The offset comes from dividing the scroll position by HeaderScrollSpeed. ScrollY is a
        /// double, so this is floating-point division: 101 / 2 gives a translation of -50.5.
        /// </summary>
        private void CalculateHeaderTranslation(ScrolledEventArgs e)
        {
            var y = 0 - (e.ScrollY / HeaderScrollSpeed);

            // Clamping stops the header from moving down. For example, an overscroll to ScrollY
            // -30 with speed 2 would give +15; it is reset to 0, so the header stays at its
            // resting position.
            if (y > 0)
                y = 0;
            
            Header.TranslationY = y;
        }

        /// <summary>
        /// Executes HeaderCommand without first checking CanExecute. When no command is bound, a
        /// tap does nothing.
        /// </summary>
        private void HeaderTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            HeaderCommand?.Execute(null);
        }

        /// <summary>
        /// Like the header handler, this runs ActionCommand with a null parameter, does not check
        /// CanExecute, and does nothing when no command is bound.
        /// </summary>
        private void ActionLayout_Tapped(object sender, EventArgs e)
        {
            ActionCommand?.Execute(null);
        }
    }
}
