using System.Collections.ObjectModel;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// The photo gallery of a film or public event, one photo at a time.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagesPage : Abstract.FenrilorPage
    {
        public ImagesPage(ObservableCollection<byte[]> photos, string title)
        {
            InitializeComponent();

            Title = title;
            BindingContext = new ImagesViewModel(photos);
        }
    }
}
