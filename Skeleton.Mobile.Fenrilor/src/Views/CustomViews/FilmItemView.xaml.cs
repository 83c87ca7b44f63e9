/*
 * Code-behind for a content view whose layout comes entirely from its compiled XAML markup.
 */
using Skeleton.Mobile.Fenrilor.Converters;
using Skeleton.Mobile.Fenrilor.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilmItemView : ContentView
    {
        public FilmItemView()
        {
            // Loads the XAML layout; elements it declares are not available before this call.
            InitializeComponent();
        }
    }
}
