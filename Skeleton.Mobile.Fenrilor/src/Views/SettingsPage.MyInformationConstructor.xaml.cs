/*
 * Builds the settings page and binds its MainContent section to a MyInformationViewModel resolved
 * from the device service container.
 */
using Skeleton.Mobile.Fenrilor.Services;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.CustomViews;
using Skeleton.Mobile.Fenrilor.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : FenrilorPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            // Only MainContent receives this binding context; the page's own BindingContext is not
            // set here.
            MainContent.BindingContext = Skeleton.Mobile.Framework.Device.Device.Instance.ServiceContainer.ResolveService<MyInformationViewModel>();
        }
    }
}
