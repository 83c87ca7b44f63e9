using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// The sections tab of the film filters.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilmsFiltersSectionPage : FenrilorPage
    {
        public FilmsFiltersSectionPage()
        {
            InitializeComponent();
        }
    }
}
