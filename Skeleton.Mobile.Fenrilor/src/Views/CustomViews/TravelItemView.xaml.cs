/*
 * Custom Xamarin.Forms view whose content is defined in compiled XAML; both constructors only load
 * that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravelItemView : ContentView
    {
        public TravelItemView()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }

        public TravelItemView(bool showDate)
        {
            InitializeComponent();
        }
    }
}
