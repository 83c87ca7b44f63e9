using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.JSAPI
{
    /// <summary>
    /// Carries out the page-script actions that are not about the page's own toolbar or loading
    /// indicator. The result, when not blank, is handed back to the page's script.
    /// </summary>
    public static class JSAPIFactory
    {
        /// <summary>
        /// Eventive's checkout calls this when an order is complete.
        /// </summary>
        public const string OrderCompletedAction = "fenrilorApp_orderCompleted";

        public static async Task<string> JavaScriptAction(string action, string data)
        {
            switch (action)
            {
                case OrderCompletedAction:
                    // The ticketing page shown on top is the one whose order completed.
                    (RootPage.RootNavigationPage?.CurrentPage as EventiveTicketingPage)?.OrderCompleted();
                    return null;
                default:
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Warning, $"Unknown JavaScript action: {action}, data: {data}");
                    return null;
            }
        }
    }
}
