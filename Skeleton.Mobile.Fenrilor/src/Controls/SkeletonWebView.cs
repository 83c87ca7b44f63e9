using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    /// <summary>
    /// The app's web view; the platform renderer gives it the app's user agent and script bridge.
    /// </summary>
    public class SkeletonWebView : WebView
    {
    }
}
