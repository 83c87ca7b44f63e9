/*
 * Builds the about page from its build-time compiled XAML markup when constructed.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Views.Abstract;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutAppPage : FenrilorPage
    {
        public AboutAppPage()
        {
            // Creates the XAML-declared elements; named element fields stay null until this runs.
            InitializeComponent();
        }
    }
}
