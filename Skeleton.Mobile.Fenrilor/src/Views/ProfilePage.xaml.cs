/*
 * Builds the profile page from its XAML, binds it to a new ProfileViewModel, and logs a "Profile"
 * module-opened analytics event each time the page is constructed.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : Abstract.FenrilorPage
    {
        public ProfilePage()
        {
            InitializeComponent();

            BindingContext = new ProfileViewModel();

            // The null-conditional call skips logging when no analytics service is registered for
            // the platform.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("ModuleOpened", FirebaseAnalyticsParameterName.ModuleType, "Profile");
        }
    }
}
