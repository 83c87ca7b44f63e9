// Stands in for what Forms.Init and the Android head set up for Xamarin.Forms before the app loads: the
// platform services, the idiom, the system resources and the head's DependencyService registrations.
using System.IO;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Skeleton.Mobile.Fenrilor.Host.Forms
{
    public static partial class FormsPlatform
    {
        public static void Init(UiThread ui, HttpMessageHandler handler, string dataFolder)
        {
            Device.PlatformServices = new PlatformServices(ui, handler, Path.Combine(dataFolder, ".config", ".isolated-storage"));
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            // The app's DependencyServices interfaces (001 src/DependencyServices) that the Android head
            // implements: INotifications, IBadgeTools, IWebViewCleaner, ITextWidth, ILayoutDirection,
            // IFacebookLogin, IGoogleLogin, IAppleLogin.
            RegisterAppServices();
        }

        /// <summary>
        /// Registers the app's dependency services (in App/, with the app in the build).
        /// </summary>
        static partial void RegisterAppServices();
    }
}
