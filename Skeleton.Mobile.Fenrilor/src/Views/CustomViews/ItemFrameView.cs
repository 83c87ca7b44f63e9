/*
 * Puts whatever view is set as MainContent into one Frame that the constructor builds once. The
 * property-changed callback moves each new value into that frame, so the card's look stays fixed
 * while its content changes.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    /// <summary>
    /// A card: the main content in a frame on the secondary background.
    /// </summary>
    public class ItemFrameView : ContentView
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create("MainContent", typeof(View), typeof(ItemFrameView), null, BindingMode.OneWay, propertyChanged: OnMainContentChanged);

        private readonly Frame frame;

        public ItemFrameView()
        {
            // The margin and background are read from the application resources here, so both keys
            // must exist in Application.Current.Resources before the first card is built, or the
            // lookup fails.
            frame = new Frame
            {
                Padding = 0,
                Margin = (Thickness)Application.Current.Resources["DefaultMarginHalf"],
                HasShadow = false,
                CornerRadius = 5,
                BackgroundColor = (Color)Application.Current.Resources["SecondaryBackgroundColor"]
            };
            Content = frame;
        }

        public View MainContent
        {
            get { return (View)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        /// <summary>
        /// Setting MainContent to null empties the frame but keeps the card.
        /// </summary>
        private static void OnMainContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ItemFrameView)bindable).frame.Content = (View)newValue;
        }
    }
}
