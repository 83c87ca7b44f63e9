/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhoIsHereItemView : ContentView
    {
        /// <summary>
        /// Builds the children declared in the XAML.
        /// </summary>
        public WhoIsHereItemView() => InitializeComponent();
    }
}
