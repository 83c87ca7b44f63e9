using System;
using Android.Runtime;
using Android.Webkit;
using Skeleton.Mobile.Fenrilor.Droid.Renderers;
using Skeleton.Mobile.Fenrilor.JSAPI.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Droid.Tools.WebView
{
    /// <summary>
    /// Routes WebView navigation and page-load events to the renderer's page, and after each load
    /// defines the JavaScript wrappers that call SkeletonJSBridge.
    /// </summary>
    class SkeletonWebViewClient : WebViewClient
    {
        /// <summary>
        /// Renderer WebView
        /// </summary>
        private JsApiPageRenderer renderer;

        /// <summary>
        /// Počet opakovaných pokusov otvoriť WebView pre autorizovaný požiadavok na prehliadanie stránky pomocou HTTP.
        /// </summary>
        private int httpAuthRequestCount;

        /// <summary>
        /// Inicializuje novú inštanciu WebView clienta.
        /// </summary>
        /// <param name="renderer">Renderer WebView.</param>
        public SkeletonWebViewClient(JsApiPageRenderer renderer)
        {
            this.renderer = renderer;
            httpAuthRequestCount = 0;
        }

        /// <summary>
        /// Constructor used by the runtime when the Java peer is re-created. The renderer stays
        /// null, which the checks below allow for.
        /// </summary>
        protected SkeletonWebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Skontroluje či sa má zrušiť prechod na novú stránku.
        /// </summary>
        /// <param name="url">URL adresa novej stránky na ktorú sa má prejsť.</param>
        /// <returns>Vráti informáciu o tom či sa má zrušiť prechod na novú stránku.</returns>
        private bool CheckCanceled(string url)
        {
            // Starts as cancelled, so when no page is attached every link navigation inside the
            // view is blocked. Returning true stops the WebView from loading the URL.
            bool canceled = true;

            if (renderer?.Page != null)
            {
                canceled = false;
                // upozorni parent page na navigovanie
                renderer.Page.OnWebViewNavigating(url, ref canceled);
            }

            return canceled;
        }

        /// <summary>
        /// API 24+ overload; the string overload below serves older versions. Both go through the
        /// same check.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            return CheckCanceled(request.Url.ToString());
        }

        [Obsolete("Musí tu být dokud budeme podporovat Android 7 a nižší")]
        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
        {
            return CheckCanceled(url);
        }

        /// <summary>
        /// Metóda volaná pri začiatku otvárania stránky vo WebView.
        /// </summary>
        /// <param name="view">Webview.</param>
        /// <param name="url">Otváraná URL adresa.</param>
        /// <param name="favicon">Fav-icona</param>
        public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            if (renderer?.Page != null)
            {
                bool cancelLoad = false;
                // The page can be asked again here for a URL that ShouldOverrideUrlLoading already
                // passed. This also covers loads that do not come from link clicks.
                renderer.Page.OnWebViewNavigating(url, ref cancelLoad);

                if (cancelLoad)
                {
                    view.StopLoading();
                    return;
                }

                base.OnPageStarted(view, url, favicon);
            }
        }

        /// <summary>
        /// Metóda volaná pri dokončení otvárania a zobrazenia stránky vo WebView.
        /// </summary>
        /// <param name="view">Webview.</param>
        /// <param name="url">Otvorená URL adresa.</param>
        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);

            if (renderer != null && renderer.Page != null)
            {
                renderer.Page.OnWebViewNavigated(url, true);
                renderer.StopRefreshing();
            }

            if (view != null)
            {
                // The wrappers are defined before onPageFinished runs, so that function can
                // already call them. They have to be redefined after every load because a new page
                // loses them.
                foreach (var action in JavaScriptActions.AllActions)
                {
                    view.EvaluateJavascript(
                        "javascript: " + GetFunction(action), null);
                }

                view.EvaluateJavascript("javascript:onPageFinished()", null);
            }

            ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Log, $"url: {url}", "SkeletonWebViewClient.OnPageFinished", false);
        }

        /// <summary>
        /// Metóda volaná pri chybe pri otvorení stránky vo WebView.
        /// </summary>
        /// <param name="view">Webview.</param>
        /// <param name="request">Otváraná URL adresa.</param>
        /// <param name="error">Chybová hláška.</param>
        public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
        {
            // Android also reports sub-resource failures here, not only main-page failures, so the
            // page may see a failed navigation while the document itself loaded.
            base.OnReceivedError(view, request, error);

            if (renderer != null && renderer.Page != null)
            {
                renderer.Page.OnWebViewNavigated(request?.Url?.ToString(), false);
                renderer.StopRefreshing();
            }
        }

        /// <summary>
        /// Vráti funkciu pre JsApi s definovaným parametrom
        /// </summary>
        /// <param name="action">Názov JS funkcie.</param>
        /// <returns>Javascriptová funkcia.</returns>
        private string GetFunction(string action)
        {
            // Example: for "showToast" this gives "function showToast(data) { var stringified =
            // JSON.stringify(data); skeletonJSBridge.showToast(stringified); }". The page passes
            // objects and the bridge receives a JSON string. The action name is inserted as is, so
            // it must be a valid JavaScript identifier.
            return "function " + action + "(data) { var stringified = JSON.stringify(data); skeletonJSBridge." + action + "(stringified); }";
        }
    }
}
