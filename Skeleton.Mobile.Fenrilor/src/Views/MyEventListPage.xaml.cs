/*
 * Code-behind for a page derived from FenrilorPage; its constructor loads the page's XAML-defined
 * layout.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyEventListPage : FenrilorPage
    {
        public MyEventListPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
