/*
 * Placeholder tab page that FiltersRootPage uses when no filter produces a tab; it only loads its
 * compiled XAML.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltersEmptyPage : FenrilorPage
    {
        public FiltersEmptyPage() : base()
        {
            this.InitializeComponent();
        }
    }
}
