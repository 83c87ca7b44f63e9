// Stands in for Xamarin.Forms' Android WebViewRenderer and its FormsWebViewClient: the view's source is loaded
// (through the host's web browser), each address, a followed link's too, is sent to the view's Navigating
// handlers before it is loaded, and the end to its Navigated handlers, as the Android client reports them.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Host.Screen
{
    public class WebViewRenderer : IWebViewDelegate
    {
        private static readonly ConditionalWeakTable<WebView, WebViewRenderer> renderers = new ConditionalWeakTable<WebView, WebViewRenderer>();
        private readonly WebView view;
        private bool ignoreSourceChanges;
        private int load;

        private WebViewRenderer(WebView view)
        {
            this.view = view;
            view.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// The address shown, or what the page came from.
        /// </summary>
        public string Address { get; private set; } = "(empty)";

        /// <summary>
        /// The page shown, or null.
        /// </summary>
        public string Html { get; private set; }

        public static WebViewRenderer Attach(WebView view)
        {
            if (!renderers.TryGetValue(view, out WebViewRenderer renderer))
            {
                renderer = new WebViewRenderer(view);
                renderers.Add(view, renderer);
                renderer.Load();
            }
            return renderer;
        }

        public void LoadUrl(string url)
        {
            _ = LoadUrlAsync(url, ++load);
        }

        /// <summary>
        /// The page given as text is shown at once; only an address it is given as its base goes to the
        /// handlers.
        /// </summary>
        public void LoadHtml(string html, string baseUrl)
        {
            load++;
            Address = baseUrl ?? $"(page of {html?.Length ?? 0} characters)";
            Html = html;
            if (baseUrl != null && !Navigating(baseUrl))
            {
                Navigated(baseUrl, WebNavigationResult.Success);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName && !ignoreSourceChanges)
            {
                Load();
            }
        }

        private void Load()
        {
            view.Source?.Load(this);
        }

        /// <summary>
        /// A newer load stops this one: it then reports nothing more. An address cancelled leaves the page shown.
        /// </summary>
        private async Task LoadUrlAsync(string url, int number)
        {
            var (last, result, html) = await WebBrowser.Instance.Load(url, next => number != load || Navigating(next));
            // As the Android client, an address after the first that the view cancels (a redirect) ends the load unreported.
            if (number != load || (result == WebNavigationResult.Cancel && last != url))
            {
                return;
            }
            if (result != WebNavigationResult.Cancel)
            {
                Address = last;
                Html = html;
            }
            if (result == WebNavigationResult.Success)
            {
                // As the Android client, the view's source becomes the address shown.
                ignoreSourceChanges = true;
                ((IElementController)view).SetValueFromRenderer(WebView.SourceProperty, new UrlWebViewSource { Url = last });
                ignoreSourceChanges = false;
            }
            Navigated(last, result);
        }

        private bool Navigating(string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)view).SendNavigating(args);
            return args.Cancel;
        }

        private void Navigated(string url, WebNavigationResult result)
        {
            ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
        }
    }
}
