/*
 * Code-behind for a content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferItemView : ContentView
    {
        public TransferItemView()
        {
            // Builds the child elements declared in the XAML markup before the view is used.
            InitializeComponent();
        }

        public TransferItemView(bool showDate)
        {
            InitializeComponent();
        }
    }
}
