/*
 * Code-behind for a XAML content view; the constructor only builds the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilmDetailScreeningItemView : ContentView
    {
        public FilmDetailScreeningItemView()
        {
            // Builds the elements declared in the XAML; none exist before this call.
            InitializeComponent ();
        }
    }
}
