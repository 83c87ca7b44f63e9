using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccreditationListPage : Abstract.FenrilorPage
    {
        /// <summary>
        /// Pull-to-refresh, empty view and apply buttons are declared in the compiled XAML and
        /// bound to the page's binding context.
        /// </summary>
        public AccreditationListPage()
        {
            InitializeComponent();
        }
    }
}
