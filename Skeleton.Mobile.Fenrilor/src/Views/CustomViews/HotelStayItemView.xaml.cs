/*
 * Code-behind for a reusable Xamarin.Forms view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HotelStayItemView : ContentView
    {

        public HotelStayItemView()
        {
            // Builds the children declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
