/*
 * Exposes native actions to scripts in a JsApiPage's WebView. Each exported method forwards its
 * action name and data string unchanged to the page's JavaScriptAction on the main thread, and the
 * page decides what the action does. SkeletonWebViewClient injects one global function per action
 * that JSON-stringifies its argument before calling the bridge, so data normally arrives as JSON
 * text.
 */
using Android.Webkit;
using Java.Interop;
using Skeleton.Mobile.Fenrilor.Droid.Renderers;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Droid.Tools.WebView
{
    /// <summary>
    /// JavaScript rozhranie webview na Androide. Zachytáva volania, ktoré pochádzajú z webview.
    /// </summary>
    class SkeletonJSBridge : Java.Lang.Object
    {
        /// <summary>
        /// Renderer webview.
        /// </summary>
        readonly JsApiPageRenderer renderer;

        /// <summary>
        /// Keeps the renderer rather than the page, so each call reaches whichever page is attached
        /// at that moment.
        /// </summary>
        public SkeletonJSBridge(JsApiPageRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Zachytí volanie z webview na obrazovke.
        /// </summary>
        /// <param name="action">JavaScript akcia.</param>
        /// <param name="data">String obsahujúci data odoslané z js volania.</param>
        private void CallJavaScriptAction(string action, string data)
        {
            // Calls from JavaScript arrive on a WebView background thread, so the page is invoked
            // through BeginInvokeOnMainThread; with no attached page the call is dropped.
            if (renderer.Page != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    renderer.Page.JavaScriptAction(action, data);
                });
            }
        }

        /// <summary>
        /// Scripts call the Export name, not the C# name, and it must equal the forwarded action
        /// string. JavascriptInterface is what makes the method callable from page scripts.
        /// </summary>
        [JavascriptInterface]
        [Export("showDialog")]
        public void ShowDialog(string data)
        {
            CallJavaScriptAction("showDialog", data);
        }

        [JavascriptInterface]
        [Export("showEntryDialog")]
        public void ShowEntryDialog(string data)
        {
            CallJavaScriptAction("showEntryDialog", data);
        }

        [JavascriptInterface]
        [Export("showToast")]
        public void ShowToast(string data)
        {
            CallJavaScriptAction("showToast", data);
        }

        [JavascriptInterface]
        [Export("setLocalNotification")]
        public void SetLocalNotification(string data)
        {
            CallJavaScriptAction("setLocalNotification", data);
        }

        [JavascriptInterface]
        [Export("deleteLocalNotification")]
        public void DeleteLocalNotification(string data)
        {
            CallJavaScriptAction("deleteLocalNotification", data);
        }

        [JavascriptInterface]
        [Export("setSettings")]
        public void SetSettings(string data)
        {
            CallJavaScriptAction("setSettings", data);
        }

        [JavascriptInterface]
        [Export("getSettings")]
        public void GetSettings(string data)
        {
            // Like every method here it returns void, so the script gets no value back from the
            // call itself.
            CallJavaScriptAction("getSettings", data);
        }

        [JavascriptInterface]
        [Export("readNFC")]
        public void ReadNFC(string data)
        {
            CallJavaScriptAction("readNFC", data);
        }

        [JavascriptInterface]
        [Export("readQR")]
        public void ReadQR(string data)
        {
            CallJavaScriptAction("readQR", data);
        }

        [JavascriptInterface]
        [Export("getGpsLocation")]
        public void GetGpsLocation(string data)
        {
            CallJavaScriptAction("getGpsLocation", data);
        }

        [JavascriptInterface]
        [Export("addToolbarItem")]
        public void AddToolbarItem(string data)
        {
            CallJavaScriptAction("addToolbarItem", data);
        }

        [JavascriptInterface]
        [Export("removeToolbarItem")]
        public void RemoveToolbarItem(string data)
        {
            CallJavaScriptAction("removeToolbarItem", data);
        }

        [JavascriptInterface]
        [Export("openApp")]
        public void OpenApp(string data)
        {
            CallJavaScriptAction("openApp", data);
        }

        [JavascriptInterface]
        [Export("writeLog")]
        public void WriteLog(string data)
        {
            CallJavaScriptAction("writeLog", data);
        }

        [JavascriptInterface]
        [Export("setBackgroundWorking")]
        public void SetBackgroundWorking(string data)
        {
            CallJavaScriptAction("setBackgroundWorking", data);
        }

        [JavascriptInterface]
        [Export("readBarcode")]
        public void ReadBarcode(string data)
        {
            CallJavaScriptAction("readBarcode", data);
        }

        /// <summary>
        /// The C# name differs here, but scripts and the page both see only
        /// "fenrilorApp_orderCompleted".
        /// </summary>
        [JavascriptInterface]
        [Export("fenrilorApp_orderCompleted")]
        public void Eventive_OrderCompleted(string data)
        {
            CallJavaScriptAction("fenrilorApp_orderCompleted", data);
        }
    }
}
