// Stands in for the Eventive API (FenrilorConfigurationFactory.EventiveWebService): signing in with e-mail and password
// or with a token of the festival's sign-in service, and each person's tickets, built from the screenings of the
// schedule whose ticketing data name the ticket's Eventive event.
using System.Text.Json;
using System.Xml.Linq;

namespace Fenrilor.Server
{
    public static class EventiveApi
    {
        public static void Map(WebApplication app, FestivalData data)
        {
            Festival festival = data.Festival;

            // An error travels as the code and message in the body, which the app reads from a successful reply.
            IResult Error(string code, string message) => Results.Json(new { error = new { code, message } });

            app.MapPost("/people/login", (JsonElement body) =>
            {
                string email = body.TryGetProperty("email", out JsonElement e) ? e.GetString() : null;
                string password = body.TryGetProperty("password", out JsonElement p) ? p.GetString() : null;
                User user = data.Users.FirstOrDefault(x => x.Eventive != null && string.Equals(x.Eventive.Email, email, StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Eventive.Password != password)
                {
                    return Error("invalid_credentials", "The e-mail or password is not correct.");
                }
                EventiveAccount account = user.Eventive;
                // This stub fixes every account's details beyond name, e-mail and phone: no
                // mailing address, no payment summary, and SMS tickets and Facebook off. The real
                // Eventive service reports each account's own settings.
                return Results.Json(new
                {
                    id = account.Id,
                    token = data.EventiveToken(user),
                    details = new
                    {
                        name = account.Name,
                        email = account.Email,
                        phone_number = account.PhoneNumber,
                        mailing_address = (string)null,
                        sms_tickets_enabled = false,
                        payment_method_summary = (string)null,
                        facebook_connected = false,
                        facebook_user_id = (string)null
                    }
                });
            });

            app.MapPost("/people/auth_fenrilor", (JsonElement body) =>
            {
                string bearer = body.TryGetProperty("bearer_token", out JsonElement b) ? b.GetString() : null;
                string bucket = body.TryGetProperty("event_bucket", out JsonElement e) ? e.GetString() : null;
                string apiKey = body.TryGetProperty("api_key", out JsonElement k) ? k.GetString() : null;
                if (apiKey != festival.EventiveApiKey || bucket != festival.EventiveBucket)
                {
                    return Error("invalid_api_key", "Unknown API key or event bucket.");
                }
                User user = data.Users.FirstOrDefault(x => x.Eventive != null && data.AccessToken(x) == bearer);
                if (user == null)
                {
                    return Error("invalid_bearer_token", "The sign-in token is not valid.");
                }
                return Results.Json(new
                {
                    id = user.Eventive.Id,
                    token = data.EventiveToken(user),
                    event_buckets = new[] { festival.EventiveBucket },
                    details = new
                    {
                        name = user.Eventive.Name,
                        email = user.Eventive.Email,
                        sms_tickets_enabled = false,
                        facebook_connected = false,
                        facebook_user_id = (string)null,
                        fenrilor_person_id = user.Login
                    }
                });
            });

            app.MapGet("/people/self/tickets", (string token, string api_key, string conditions) =>
            {
                if (api_key != festival.EventiveApiKey)
                {
                    return Error("invalid_api_key", "Unknown API key.");
                }
                User user = data.Users.FirstOrDefault(x => x.Eventive != null && data.EventiveToken(x) == token);
                if (user == null)
                {
                    return Error("invalid_token", "The token is not valid or has expired.");
                }
                string bucket = conditions == null ? null : JsonDocument.Parse(conditions).RootElement.GetProperty("event_bucket").GetString();
                var tickets = user.Eventive.Tickets
                    .Where(x => bucket == null || bucket == festival.EventiveBucket)
                    .Select(eventId => (EventId: eventId, Found: data.FindEventiveScreening(eventId)))
                    .Where(x => x.Found.Screening != null)
                    .Select(x => Ticket(festival, user, x.EventId, x.Found.Item, x.Found.Screening));
                return Results.Json(new { tickets });
            });

            // The page that signs in to Eventive through the festival's sign-in service: the sign-in page, whose
            // account link sends the app back to its redirect address with a token of the account the server signs in as.
            app.MapGet("/auth/fenrilor", (string redirect, string api_key) =>
                api_key != festival.EventiveApiKey || string.IsNullOrEmpty(redirect)
                    ? Results.BadRequest("Unknown API key or no redirect address.")
                    : SignInApi.Page(data.SignInAs, redirect + (redirect.Contains('?') ? "&" : "?") + "token=" + data.AccessToken(data.SignInAs)));
        }

        private static object Ticket(Festival festival, User user, string eventId, XElement item, XElement screening)
        {
            DateTime start = (DateTime)screening.Element("Start");
            DateTime end = start.AddMinutes((int?)screening.Element("DurationMinutes") ?? 0);
            // The purchase time is made up as a week before the screening, where the real service
            // gives the time the order was actually placed.
            DateTime bought = start.AddDays(-7);
            // Every ticket here gets the same standard ticket bucket at the same price and an
            // event with no images, where real Eventive tickets carry the bucket, price and images
            // of their own order and event.
            return new
            {
                id = $"{user.Eventive.Id}-{eventId}",
                event_bucket = festival.EventiveBucket,
                tenant_slug = "festival",
                ticket_bucket = new { id = "standard", name = "Standard", price = 150 },
                @event = new
                {
                    id = eventId,
                    event_bucket = festival.EventiveBucket,
                    name = (string)item.Element("MainTitle"),
                    description = (string)item.Element("DescriptionShort"),
                    is_virtual = false,
                    is_dated = true,
                    start_time = start,
                    end_time = end,
                    images = new { }
                },
                order = $"order-{user.Eventive.Id}-{eventId}",
                qr_code_path = $"/qr/{user.Eventive.Id}-{eventId}",
                created_at = bought,
                used_at = start,
                expires_at = end,
                unlocked_until = end,
                probably_customer_cancellable = start > DateTime.Now,
                probably_customer_transferable = start > DateTime.Now
            };
        }
    }
}
