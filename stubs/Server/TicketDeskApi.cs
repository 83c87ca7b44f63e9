// Stands in for the ticket desk of the URL ticketing type (SmartTicketingType in schedule.xml: /buy and /cancel with
// the user, badge, barcode and screening): it sells or cancels at once, without a page of its own, and sends the web
// view to the app's completion address (UrlTicketingWebPage) with result 1, or 0 when the badge and its barcode are
// not the user's.
using System.Xml.Linq;

namespace Fenrilor.Server
{
    public static class TicketDeskApi
    {
        private const string Completed = "https://tickets.example/ticketing?result=";

        public static void Map(WebApplication app, FestivalData data)
        {
            IResult Done(string user, string badge, string code) => Results.Redirect(Completed + (data.Users.Any(x =>
            {
                XElement account = XDocument.Parse(x.AccountXml).Root;
                return (string)account.Element("Id") == user && account.Descendants("Badge")
                    .Any(b => (string)b.Element("Id") == badge && (string)b.Element("Barcode") == code);
            }) ? "1" : "0"));

            app.MapGet("/buy", (string user, string badge, string code) => Done(user, badge, code));
            app.MapGet("/cancel", (string user, string badge, string code) => Done(user, badge, code));
        }
    }
}
