/*
 * Buys or cancels a ticket by opening an in-app web page at a URL filled in from the ticketable
 * item, but only when the user has an Eventive login. Both public actions log an analytics event
 * and format the matching URL from the ticketing type. They then hand that URL to
 * PerformTicketAction. That method either pushes the web page with the user's token as a cookie
 * and awaits its result, or pushes the login page and reports false. A failed page navigation pops
 * the page and shows a connection dialog.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views.LoginPages;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Fenrilor.Modules.Ticketing
{
    class EventiveTicketing : ITicketing
    {
        ITicketable ticketable;
        EventiveTicketingType eventiveTicketingType;

        public EventiveTicketing(ITicketable ticketable, EventiveTicketingType eventiveTicketingType)
        {
            this.ticketable = ticketable;
            this.eventiveTicketingType = eventiveTicketingType;
        }

        public async Task<bool> BuyTicket()
        {
            Xamarin.Forms.DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("EventiveTicketing_BuyTicket", FirebaseAnalyticsParameterName.ItemId, ticketable.TicketingId.ToString());
            string completedUrl = CreateUrl(ticketable, eventiveTicketingType.Url);
            bool result = await PerformTicketAction(completedUrl);
            // IsBought follows the outcome, so a buy attempt without a login marks the item as not
            // bought.
            ticketable.IsBought = result;
            return result;
        }

        public async Task<bool> CancelTicket()
        {
            if (UserManager.Instance.IsEventiveLoggedIn)
            {
                Xamarin.Forms.DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("EventiveTicketing_CancelTicket", FirebaseAnalyticsParameterName.ItemId, ticketable.TicketingId.ToString());
                string completedUrl = CreateUrl(ticketable, eventiveTicketingType.CancelUrl);
                return await PerformTicketAction(completedUrl);
            }
            // Without a login there is nothing to cancel, so this reports success and leaves
            // IsBought untouched.
            return true;
        }

        private async Task<bool> PerformTicketAction(String completedUrl)
        {
            if (UserManager.Instance.IsEventiveLoggedIn)
            {
                var eventivePage = new EventiveTicketingPage();
                // The handler is subscribed before the push, so a failure while the page loads is
                // already handled.
                eventivePage.NavigatingFailed += NavigatingFailed;
                await RootNavigationPage.PushAsync(eventivePage);
                System.Net.CookieCollection cookies = new System.Net.CookieCollection();

                // The stored user token goes to the page as a cookie on the .eventive.org domain,
                // so the web flow runs as the logged-in user; the cookie is set to expire 30 days
                // from now.
                System.Net.Cookie cookie =
                    new System.Net.Cookie("eventive-token", UserManager.Instance.CurrentEventiveUser.Token, "/", ".eventive.org");
                cookie.Expires = DateTime.Now.AddDays(30);
                cookies.Add(cookie);

                return await eventivePage.GetResult(completedUrl, cookies);
                
            }
            await RootNavigationPage.PushAsync(new LoginEventivePage());
            return false;
        }

        private async void NavigatingFailed(object sender, EventArgs e)
        {
            await RootNavigationPage.PopAsync();
            Device.Instance.Dialogs.ShowDialog("UrlTicketing_ConnectionDialogTitle".LocalizeResx(), "UrlTicketing_ConnectionDialogMessage".LocalizeResx());
        }

        protected virtual string CreateUrl(ITicketable ticketable, string url)
        {
            // Placeholder {0} receives TicketingId and {1} receives TicketingData; for example,
            // the pattern "t/{0}?x={1}" with id 42 and data "ab" gives "t/42?x=ab". A null id
            // formats as an empty string.
            return String.Format(url, ticketable.TicketingId, ticketable.TicketingData);
        }

        public bool IsTicketingEnabled => true;
        public int? TicketingId => ticketable.TicketingId;
    }
}
