// Stands in for 002's JsApiPageRenderer with its web view client and its JavaScript bridge (skeletonJSBridge):
// the page's address loads through the host's web browser with the page's cookies, each address goes first to
// the page's OnWebViewNavigating (which may cancel it) and the end to OnWebViewNavigated; what the app sends to
// the page's script is printed; `js ACTION [ARGS]` is the page's script calling the bridge.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Host.App
{
    public class JsApiPageRenderer
    {
        private static readonly ConditionalWeakTable<JsApiPage, JsApiPageRenderer> renderers = new ConditionalWeakTable<JsApiPage, JsApiPageRenderer>();
        private readonly JsApiPage page;
        private string address = "(empty)";
        private int load;

        private JsApiPageRenderer(JsApiPage page)
        {
            this.page = page;
            page.PropertyChanged += OnPropertyChanged;
            page.InvokeJavaScript += (sender, javaScript) => System.Console.WriteLine("The page's script runs: " + javaScript);
        }

        public static void Attach(Page page)
        {
            if (page is JsApiPage jsApiPage && !renderers.TryGetValue(jsApiPage, out _))
            {
                var renderer = new JsApiPageRenderer(jsApiPage);
                renderers.Add(jsApiPage, renderer);
                renderer.LoadUrl();
            }
        }

        public static string Address(Page page)
        {
            return page is JsApiPage jsApiPage && renderers.TryGetValue(jsApiPage, out JsApiPageRenderer renderer) ? renderer.address : null;
        }

        /// <summary>
        /// The bridge's call: the action and its data go to the page on the UI thread.
        /// </summary>
        public static string Command(Page page, string command)
        {
            if (!(page is JsApiPage jsApiPage))
            {
                return "This page has no script.";
            }
            string[] parts = command.Split(new[] { ' ' }, 2);
            if (parts[0].Length == 0)
            {
                return "js needs an action.";
            }
            Device.BeginInvokeOnMainThread(() => jsApiPage.JavaScriptAction(parts[0], parts.Length > 1 ? parts[1] : string.Empty));
            return null;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(JsApiPage.URL))
            {
                LoadUrl();
            }
            else if (e.PropertyName == nameof(JsApiPage.Cookies) && page.Cookies != null)
            {
                WebBrowser.Instance.SetCookies(page.Cookies);
            }
        }

        private void LoadUrl()
        {
            if (page.Cookies != null)
            {
                WebBrowser.Instance.SetCookies(page.Cookies);
            }
            if (!string.IsNullOrEmpty(page.URL))
            {
                _ = LoadUrlAsync(page.URL, ++load);
            }
        }

        /// <summary>
        /// A newer load stops this one: it then reports nothing more. A cancelled address ends the load.
        /// </summary>
        private async Task LoadUrlAsync(string url, int number)
        {
            address = url;
            var (last, result, _) = await WebBrowser.Instance.Load(url, next =>
            {
                bool cancel = number != load;
                if (!cancel)
                {
                    page.OnWebViewNavigating(next, ref cancel);
                }
                return cancel;
            });
            if (number == load && result != WebNavigationResult.Cancel)
            {
                address = last;
                page.OnWebViewNavigated(last, result == WebNavigationResult.Success);
            }
        }
    }
}
