/*
 * Adjusts the standard Xamarin.Forms WebView control once it exists by turning off multiple-window
 * support and allowing file access. Everything else about the control is left to the base
 * renderer.
 */
using Android.Content;
using Android.Webkit;
using Skeleton.Mobile.Fenrilor.Droid.Tools.WebView;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;

namespace Skeleton.Mobile.Fenrilor.Droid.Renderers
{
    class SkeletonWebViewRenderer : WebViewRenderer
    {
        public SkeletonWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Settings.SetSupportMultipleWindows(false);
                Control.Settings.AllowFileAccess = true;
            }

        }

    }
}
