// Stands in for the Android head's WebViewCleaner (CookieManager.RemoveSessionCookie): the web views' session
// cookies go.
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Host.Net;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class WebViewCleaner : IWebViewCleaner
    {
        public void ClearSession()
        {
            WebBrowser.Instance.RemoveSessionCookies();
        }
    }
}
