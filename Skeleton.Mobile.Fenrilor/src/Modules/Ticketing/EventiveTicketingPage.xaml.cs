/*
 * Lets a caller await the outcome of a ticketing order shown on this page. GetResult replaces the
 * completion source, merges any given cookies into Cookies, assigns URL and awaits. OrderCompleted
 * resolves the await with true, leaving the page resolves it with false, and a failed navigation
 * raises NavigatingFailed.
 */
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Modules.Ticketing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventiveTicketingPage : JsApiPage
    {
        TaskCompletionSource<bool> source = new TaskCompletionSource<bool>();

        public EventHandler NavigatingFailed;

        public EventiveTicketingPage()
        {
            InitializeComponent();
        }

        public override void OnWebViewNavigated(string url, bool success = true) {
            base.OnWebViewNavigated(url, success);
            if (!success)
                NavigatingFailed?.Invoke(this, EventArgs.Empty);
        }

        public override void OnWebViewNavigating(string url, ref bool cancel) {
            base.OnWebViewNavigating(url, ref cancel);
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            // TrySetResult does nothing if OrderCompleted already set true, so the first outcome
            // wins.
            source.TrySetResult(false);
        }

        public void OrderCompleted() {
            source.TrySetResult(true);
        }

        public async Task<bool> GetResult(string url, CookieCollection cookies = null)
        {
            // A fresh source per call keeps a source resolved by an earlier visit from returning
            // at once.
            source = new TaskCompletionSource<bool>();
            if (cookies != null) {
                if (Cookies == null)
                    Cookies = new CookieCollection();
                Cookies.Add(cookies);
            }
            URL = url;
            return await source.Task;
        }
    }
}
