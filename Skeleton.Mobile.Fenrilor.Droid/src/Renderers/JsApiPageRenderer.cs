/*
 * Renders a JsApiPage as a native WebView inside a SwipeRefreshLayout inside a LinearLayout, built
 * once when the first element arrives and sized by hand in OnLayout. Attaching a page exposes a
 * SkeletonJSBridge to its scripts and routes the page's InvokeJavaScript event into the WebView.
 * It also loads the page's cookies and URL, and later URL or Cookies changes reload the page or
 * update cookies. SkeletonWebViewClient reports navigation to the page and calls StopRefreshing
 * when loading ends.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Net;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Android.Widget;
using Android.Views;
using AndroidX.SwipeRefreshLayout.Widget;
using Skeleton.Mobile.Fenrilor.Droid.Tools.WebView;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Fenrilor.Droid.Renderers
{
    /// <summary>
    /// Renderer na Android pre stránku s webview.
    /// </summary>
    public class JsApiPageRenderer : PageRenderer
    {
        /// <summary>
        /// The wrapper functions SkeletonWebViewClient injects call
        /// skeletonJSBridge.&lt;action&gt;, so this name must match them.
        /// </summary>
        private const string JsBridgeKey = "skeletonJSBridge";
        Android.Webkit.WebView webView;
        LinearLayout nativeView;
        SwipeRefreshLayout refreshView;

        public JsApiPageRenderer(Context context): base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);

            // Views are created only when there was no previous element, so swapping one page for
            // another reuses the same WebView. On plain detach only nativeView is cleared, which
            // stops OnLayout from sizing it.
            if (e.OldElement != null)
            {
                if (Element == null)
                {
                    nativeView = null;
                }
            }
            else
            {
                webView = CreateWebView();
                refreshView = CreateRefreshLayout(webView);
                nativeView = CreateLayout(refreshView);
                AddView(nativeView);
            }

            // oldElement
            JsApiPage oldPage = e.OldElement as JsApiPage;

            // jsApi
            if (oldPage != null)
            {
                // Unhooks the old page before wiring the new one, so scripts raised by the old
                // page no longer reach this WebView.
                webView.RemoveJavascriptInterface(JsBridgeKey);
                oldPage.InvokeJavaScript -= SkeletonWebView_InvokeJavaScript;
            }

            // newElement
            JsApiPage newPage = e.NewElement as JsApiPage;

            if (newPage != null)
            {
                // The bridge is added before LoadUrl because a JavaScript interface is only
                // visible to pages loaded after it is added.
                refreshView.Refresh += RefreshView_Refresh;
                newPage.InvokeJavaScript += SkeletonWebView_InvokeJavaScript;
                webView.AddJavascriptInterface(new SkeletonJSBridge(this), JsBridgeKey);

                LoadUrl(newPage);
            }
        }

        private void RefreshView_Refresh(object sender, EventArgs e)
        {
            this.LoadUrl(this.Page);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Tu sa spracuvaju URL a Cookies zmeny
            if (e.PropertyName == nameof(JsApiPage.URL))
            {
                // A URL change reapplies the page's cookies and then loads the URL; a Cookies
                // change only updates the cookie store without reloading.
                LoadUrl(Page);
            }
            else if (e.PropertyName == nameof(JsApiPage.Cookies))
            {
                SetCookies(Page.Cookies);
            }
        }

        /// <summary>
        /// Volania JavaScriptu od v5.
        /// </summary>
        /// <param name="sender">Vyvolávateľ.</param>
        /// <param name="javaScript">Daný JavaScript.</param>
        void SkeletonWebView_InvokeJavaScript(object sender, string javaScript)
        {
            // Runs the script in the current page by loading a javascript: URL; it does nothing
            // before the WebView exists.
            webView?.LoadUrl("javascript:" + javaScript);
        }

        /// <summary>
        /// Načíta URL do webview z JsApiPage.
        /// </summary>
        /// <param name="page"></param>
        void LoadUrl(JsApiPage page)
        {
            // Sets cookies first so the request for the URL carries them; a null or empty URL
            // leaves the current page shown.
            if (webView != null && page != null)
            {
                if (page.Cookies != null)
                {
                    SetCookies(page.Cookies);
                }

                if (!string.IsNullOrEmpty(page.URL))
                {
                    webView.LoadUrl(page.URL);
                }
            }
        }

        void SetCookies(CookieCollection cookies)
        {
            if (cookies != null && cookies.Count > 0)
            {
                var cookieManager = CookieManager.Instance;
#pragma warning disable CA1416
                cookieManager.SetAcceptCookie(true);

                for (int i = 0; i < cookies.Count; i++)
                {
                    var cookie = cookies[i];
                    // Stores each cookie for its own Domain with path=/ and keeps only the name
                    // and value, so Name sid with Value abc becomes "sid=abc; path=/". Expiry and
                    // other attributes are dropped.
                    cookieManager.SetCookie(cookie.Domain, cookie.Name + "=" + cookie.Value + "; path=/");
                }

#pragma warning restore CA1416

                cookieManager.SetAcceptThirdPartyCookies(webView, true);

            }
        }

        public void StopRefreshing()
        {
            // Acts only while a refresh is in progress, so loads not started by the refresh
            // gesture show no toast.
            if (refreshView != null && refreshView.Refreshing)
            {
                refreshView.Refreshing = false;
                Framework.Device.Device.Instance.Dialogs.ShowToast(StringExtensions.LocalizeResx("CustomPage_Updated"));
            }
        }

        /// <summary>
        /// Prelož <see cref="Page"/> element do <see cref="JsApiPage"/>.
        /// </summary>
        public JsApiPage Page => Element as JsApiPage;

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            if (nativeView != null)
            {
                // nativeView fills the renderer exactly, with coordinates relative to the
                // renderer. Example: l=0, t=100, r=1080, b=2000 gives a 1080×1900 view at 0,0.
                var widthSpec = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
                var heightSpec = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);

                nativeView.Measure(widthSpec, heightSpec);
                nativeView.Layout(0, 0, r - l, b - t);
            }
        }

        Android.Webkit.WebView CreateWebView()
        {
            Android.Webkit.WebView view = new Android.Webkit.WebView(Context);

            view.LayoutParameters = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);

            // The client forwards navigation events to the page and injects the bridge wrappers
            // after each load; JavaScript must be enabled for both.
            view.SetWebViewClient(new SkeletonWebViewClient(this));
            view.Settings.JavaScriptEnabled = true;
            view.Settings.AllowFileAccess = true;
            view.Settings.UserAgentString += JsApiPage.GetCustomUserAgent();

            // only when android 5 or higher
            if((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
            {
                CookieManager.Instance.SetAcceptThirdPartyCookies(view, true);
            }
            
            return view;
        }

        SwipeRefreshLayout CreateRefreshLayout(Android.Views.View child)
        {
            // With Enabled false, the swipe gesture itself does not start a refresh.
            var layout = new SwipeRefreshLayout(Context)
            {
                Enabled = false,
                LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            };

            layout.AddView(child);
            return layout;
        }

        LinearLayout CreateLayout(Android.Views.View child)
        {
            var layout = new LinearLayout(Context)
            {
                LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            };

            layout.AddView(child);
            return layout;
        }
    }
}
