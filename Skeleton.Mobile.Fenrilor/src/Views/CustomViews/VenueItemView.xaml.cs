/*
 * Code-behind for a reusable view compiled from XAML; its constructor only loads the
 * markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VenueItemView : ContentView
    {
        #region Constructor
        public VenueItemView()
        {
            // Creates the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
