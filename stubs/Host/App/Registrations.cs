// Stands in for the Android head's dependency services, registered as its [assembly: Dependency] attributes
// would register them.
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Host.App.DependencyServices;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Host.Forms
{
    public static partial class FormsPlatform
    {
        static partial void RegisterAppServices()
        {
            DependencyService.Register<INotifications, Notifications>();
            DependencyService.Register<IBadgeTools, BadgeTools>();
            DependencyService.Register<IWebViewCleaner, WebViewCleaner>();
            DependencyService.Register<ITextWidth, TextWidth>();
            DependencyService.Register<ILayoutDirection, LayoutDirection>();
            DependencyService.Register<IFacebookLogin, FacebookLogin>();
            DependencyService.Register<IGoogleLogin, GoogleLogin>();
            DependencyService.Register<IAppleLogin, AppleLogin>();
            DependencyService.Register<IStoreLinker, StoreLinker>();
        }
    }
}
