/*
 * Chooses and builds the ticketing handler for a ticketable item from the ticketing type the
 * backend reports for its ID. Link types open the item's ticketing data as a URI in the external
 * launcher. Smart types load the user's first badge and run a filled-in URL inside
 * UrlTicketingWebPage, whose result reports success. Eventive types are passed to
 * EventiveTicketing. The link and smart handlers log an analytics event before each buy or cancel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Device;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Modules.Ticketing
{
    static class TicketingFactory
    {
        /// <summary>
        /// Returns null when the item has no ticketing ID, but throws when an ID is set and the
        /// manager finds no type for it. Types are tested in the order Smart, Eventive, Link, and
        /// any other subtype throws.
        /// </summary>
        public static async Task<ITicketing> GetTicketing(ITicketable ticketable, IBackgroundPage viewModel = null)
        {
            if (ticketable.TicketingId == null)
            {
                // ticketing is not set
                return null;
            }

            var manager = new TicketingManager();
            var ticketingType = await manager.GetTicketingType(ticketable.TicketingId.Value);
            if (ticketingType == null)
            {
                throw new Exception($"Ticketing with ID={ticketable.TicketingId} was not found.");
            }

            var smart = ticketingType as SmartTicketingType;
            if (smart != null)
            {
                return await SmartTicketing.CreateTicketing(ticketable, smart, viewModel);
            }

            var eventive = ticketingType as EventiveTicketingType;
            if (eventive != null)
            {
                return new EventiveTicketing(ticketable, eventive);
            }

            if (ticketingType is LinkTicketingType)
            {
                return new LinkTicketing(ticketable);
            }

            throw new Exception("TicketingType unknown");
        }




        /// <summary>
        /// Handles link ticketing: both buy and cancel open TicketingData as an absolute URI, so
        /// that string must parse as a Uri or the constructor throws.
        /// </summary>
        class LinkTicketing : ITicketing
        {
            private ITicketable ticketable;

            public LinkTicketing(ITicketable ticketable)
            {
                this.ticketable = ticketable;
            }


            public bool IsTicketingEnabled
            {
                get
                {
                    return true; // enabled always
                }
            }

            public int? TicketingId
            {
                get
                {
                    return ticketable.TicketingId;
                }
            }


            /// <summary>
            /// Completes with false right away, so nothing that happens in the browser reaches the
            /// caller.
            /// </summary>
            public Task<bool> BuyTicket()
            {
                DependencyService.Get<IFirebaseAnalyticsService>(DependencyFetchTarget.GlobalInstance)?.LogEvent("LinkTicketing_BuyTicket", FirebaseAnalyticsParameterName.ItemId, ticketable.TicketingId.ToString());                
                Launcher.OpenAsync(new Uri(ticketable.TicketingData));
                return Task.FromResult(false);
            }

            public Task<bool> CancelTicket()
            {
                DependencyService.Get<IFirebaseAnalyticsService>(DependencyFetchTarget.GlobalInstance)?.LogEvent("LinkTicketing_CancelTicket", FirebaseAnalyticsParameterName.ItemId, ticketable.TicketingId.ToString());                   
                Launcher.OpenAsync(new Uri(ticketable.TicketingData));
                return Task.FromResult(false);
            }
        }


        class SmartTicketing : ITicketing
        {
            private ITicketable ticketable;
            private User user;
            private Badge badge;

            private SmartTicketingType smartTicketingType;


            /// <summary>
            /// Fetches badges through BadgeManager while ManagerAssistant is tied to the given
            /// page, and takes the first badge. If the list is empty or null, the badge is null.
            /// The badge is then paired with the current user.
            /// </summary>
            public static async Task<ITicketing> CreateTicketing(ITicketable ticketable, SmartTicketingType smartTicketingType, IBackgroundPage viewModel)
            {
                Badge badge = null;
                var manager = new BadgeManager();
                using (new ManagerAssistant(viewModel, manager, string.Empty, false, false, true, true))
                {
                    var badges = await manager.GetBadges();
                    badge = badges?.FirstOrDefault();
                }
                return new SmartTicketing(UserManager.Instance.CurrentUser, badge, ticketable, smartTicketingType);
            }

            private SmartTicketing(User user, Badge badge, ITicketable ticketable, SmartTicketingType smartTicketingType)
            {
                this.ticketable = ticketable;
                this.user = user;
                this.badge = badge;
                this.smartTicketingType = smartTicketingType;
            }

            /// <summary>
            /// Checks user and badge first, so a disabled handler throws instead of building a URL.
            /// The page is pushed before GetResult runs, and the returned task completes when the
            /// page reports a result or disappears.
            /// </summary>
            public async Task<bool> BuyTicket()
            {
                DependencyService.Get<IFirebaseAnalyticsService>(DependencyFetchTarget.GlobalInstance)?.LogEvent("SmartTicketing_BuyTicket", FirebaseAnalyticsParameterName.ItemId, ticketable.TicketingId.ToString());                
                ValidateTicketingState();

                string completedUrl = CreateUrl(ticketable, user, badge, smartTicketingType.Url);

                UrlTicketingWebPage page = new UrlTicketingWebPage();
                page.NavigatingFailed += NavigatingFailed;
                await RootNavigationPage.PushAsync(page);
                return await page.GetResult(completedUrl);
            }


            /// <summary>
            /// Same flow as BuyTicket, but with the type's CancelUrl template.
            /// </summary>
            public async Task<bool> CancelTicket()
            {
                DependencyService.Get<IFirebaseAnalyticsService>(DependencyFetchTarget.GlobalInstance)?.LogEvent("SmartTicketing_CancelTicket", FirebaseAnalyticsParameterName.ItemId, ticketable.TicketingId.ToString());                
                ValidateTicketingState();

                string completedUrl = CreateUrl(ticketable, user, badge, smartTicketingType.CancelUrl);

                UrlTicketingWebPage page = new UrlTicketingWebPage();
                page.NavigatingFailed += NavigatingFailed;
                await RootNavigationPage.PushAsync(page);
                return await page.GetResult(completedUrl);
            }

            /// <summary>
            /// False when there is no current user or no badge was found; BuyTicket and
            /// CancelTicket throw InvalidOperationException in that state.
            /// </summary>
            public bool IsTicketingEnabled
            {
                get
                {
                    return (user != null && badge != null);
                }
            }

            public int? TicketingId => ticketable.TicketingId;

            /// <summary>
            /// Fills a composite format template by fixed positions: {0} user Id, {1} badge Id, {2}
            /// badge barcode, {3} ticketing ID, {4} ticketing data, {5} the user's ticketing badge
            /// ID. For example, with user Id 7 and barcode "AB12", the template
            /// "pay?u={0}&amp;c={2}" becomes "pay?u=7&amp;c=AB12".
            /// </summary>
            protected virtual string CreateUrl(ITicketable ticketable, User user, Badge badge, string url)
            {
                return string.Format(url, user.Id, badge.Id, badge.Barcode, ticketable.TicketingId, ticketable.TicketingData, user.TicketingBadgeID);
            }

            /// <summary>
            /// Runs when the page's web view fails to load. It pops the page, and the page's
            /// OnDisappearing then completes the pending result with false. After that it shows a
            /// localized connection dialog.
            /// </summary>
            private async void NavigatingFailed(object sender, EventArgs eventArgs)
            {
                await RootNavigationPage.PopAsync();
                Skeleton.Mobile.Framework.Device.Device.Instance.Dialogs.ShowDialog("UrlTicketing_ConnectionDialogTitle".LocalizeResx(), "UrlTicketing_ConnectionDialogMessage".LocalizeResx());
            }

            private void ValidateTicketingState()
            {
                if (user == null)
                {
                    throw new InvalidOperationException("Application trying use URL ticketing but user is null");
                }

                if (badge == null)
                {
                    throw new InvalidOperationException("Application trying use URL ticketing but badge is null");
                }
            }
        }

    }
}
