/*
 * Hosts the ticketing web flow. GetResult loads a URL and returns a task that completes when
 * navigation reaches the completion address. The result is true only for a result value of 1, and
 * false when the page goes away first. A spinner covers the web view until a page loads, and a
 * failed load is reported through NavigatingFailed.
 */
using Skeleton.Mobile.Fenrilor.Controls;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Modules.Ticketing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UrlTicketingWebPage : FenrilorPage
    {
        /// <summary>
        /// Replaced by each GetResult call, so every call awaits its own completion.
        /// </summary>
        private TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

        public EventHandler NavigatingFailed;

        public UrlTicketingWebPage()
        {
            InitializeComponent();
            WebView.Navigating += WebView_Navigating;
            WebView.Navigated += WebView_Navigated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps one subscription of each handler, since the constructor
            // already subscribed and OnDisappearing unsubscribes.
            WebView.Navigating -= WebView_Navigating;
            WebView.Navigating += WebView_Navigating;
            WebView.Navigated -= WebView_Navigated;
            WebView.Navigated += WebView_Navigated;
            WebView.IsVisible = false;
            ActivityIndicator.IsVisible = true;
            ActivityIndicator.IsRunning = true;
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            if (e.Result == WebNavigationResult.Success)
            {
                WebView.IsVisible = true;
                ActivityIndicator.IsVisible = false;
                ActivityIndicator.IsRunning = false;
            }
            else
            {
                NavigatingFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("https://tickets.example/ticketing"))
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    e.Cancel = true;
                }
               
                // Takes the text after "?result=" and gives true only when it is exactly "1". So
                // "?result=1" gives true, while "?result=0", "?result=1&x=2" or no such part give
                // false.
                var splitted = e.Url.Split(new string[] { "?result=" }, StringSplitOptions.None);
                if (splitted.Length > 1 && splitted[1] == "1")
                {
                    source.TrySetResult(true);
                }
               
                // Ignored when true was already set, because only the first TrySetResult completes
                // the task.
                source.TrySetResult(false);
                RootNavigationPage.PopAsync();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Completes any still-pending result with false, for example when the user navigates
            // back before finishing.
            source.TrySetResult(false);
            WebView.Navigating -= WebView_Navigating;
            WebView.Navigated -= WebView_Navigated;
        }

        public async Task<bool> GetResult(string url)
        {
            source = new TaskCompletionSource<bool>();
            WebView.Source = new UrlWebViewSource()
            {
                Url = url
            };

            return await source.Task;
        }
    }
}
