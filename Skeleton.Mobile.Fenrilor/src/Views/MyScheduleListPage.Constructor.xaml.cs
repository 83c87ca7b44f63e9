/*
 * Builds the schedule list page from its XAML markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyScheduleListPage : Abstract.FenrilorPage
    {
        public MyScheduleListPage ()
        {
            // Loads the page's XAML; its named controls stay null until this runs.
            InitializeComponent ();
        }
    }
}
