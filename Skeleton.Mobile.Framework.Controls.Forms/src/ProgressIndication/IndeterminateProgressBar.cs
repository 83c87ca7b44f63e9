using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.ProgressIndication
{
    /// <summary>
    /// Progress indicator with no known end: it runs for as long as it is shown.
    /// </summary>
    public class IndeterminateProgressBar : ActivityIndicator
    {
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(IndeterminateProgressBar), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((IndeterminateProgressBar)bindable).Color = (Color)newValue);

        public IndeterminateProgressBar()
        {
            IsRunning = true;
        }

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }
    }
}
