/*
 * Clears WebView session cookies through the shared Android CookieManager; persistent cookies stay
 * in place.
 */
using Android.Webkit;
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
	class WebViewCleaner : IWebViewCleaner
	{
		public void ClearSession() 
		{
			CookieManager.Instance.RemoveSessionCookie();
		}
	}
}
