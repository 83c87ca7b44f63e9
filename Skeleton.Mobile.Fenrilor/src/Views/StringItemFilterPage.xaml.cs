using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// A tab of the film and public event filters: the values of one string filter (genres,
    /// countries, types, tags, venues), of which the user picks one.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StringItemFilterPage : FenrilorPage
    {
        public StringItemFilterPage()
        {
            InitializeComponent();
        }
    }
}
