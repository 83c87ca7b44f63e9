// Stands in for the festival's app web service (FenrilorConfigurationFactory.AppWebServiceList, "Production"): the
// state check, the schedule and account downloads, the sign-in checks, custom pages, news, documents, pictures and the
// messages to people who are here.
using System.Globalization;
using System.Xml.Linq;

namespace Fenrilor.Server
{
    public static class FestivalApi
    {
        public static void Map(WebApplication app, FestivalData data)
        {
            string api = data.RoutePrefix + "api/";
            string files = data.RoutePrefix + "files/";
            Festival festival = data.Festival;

            // A wrong festival key: replies that have Code and Message carry them, the others are refused with 401.
            object WrongKey() => new { Code = 401, Message = "Unknown festival key." };

            app.MapGet(api + "CheckState", (string Key, string Version) =>
            {
                if (Key != festival.Key)
                {
                    return Results.Json(WrongKey());
                }
                // A version below the festival's minimum must update first; one below the latest may update or go on.
                bool old = System.Version.TryParse(Version, out Version version) && version < System.Version.Parse(festival.MinVersion);
                bool behind = !old && version != null && festival.LatestVersion != null && version < System.Version.Parse(festival.LatestVersion);
                return Results.Json(new { Message = old ? festival.UpdateMessage : behind ? festival.LatestMessage : string.Empty, ShowPage = old || behind, IsUpdate = old || behind, IsContinue = !old });
            });

            app.MapGet(api + "FestivalPublic", (string Key, string Date) =>
            {
                if (Key != festival.Key)
                {
                    return Results.Json(WrongKey());
                }
                bool changed = data.IsChanged(Date);
                return Results.Json(new { IsChange = changed, Url = changed ? festival.PublicUrl + "files/schedule.xml" : null, Date = data.Version });
            });

            app.MapGet(files + "schedule.xml", () => Results.Text(data.ScheduleXml, "application/xml"));

            // The account of a sign-in; its reply has no Code, so a refusal is an HTTP status.
            app.MapGet(api + "festivalskeletonverify", (string CurrentServiceType, string Token, string Key) =>
            {
                if (Key != festival.Key)
                {
                    return Results.StatusCode(401);
                }
                User user = FindSignedIn(data, CurrentServiceType, Token);
                return user == null ? Results.StatusCode(403) : Results.Json(new { Login = user.Login, SkeletonPassword = user.SkeletonPassword });
            });

            app.MapGet(api + "FestivalUserLogin", (string Key, string UserName, string SkeletonPassword, string Date) =>
            {
                if (Key != festival.Key)
                {
                    return Results.Json(WrongKey());
                }
                User user = data.Users.FirstOrDefault(x => x.Login == UserName && x.SkeletonPassword == SkeletonPassword);
                if (user == null)
                {
                    return Results.Json(new { Code = 403, Message = "Wrong login or password." });
                }
                bool changed = data.IsChanged(Date);
                return Results.Json(new
                {
                    IsChange = changed,
                    Url = changed ? $"{festival.PublicUrl}files/account.xml?Token={data.AccountToken(user)}" : null,
                    Date = data.Version
                });
            });

            app.MapGet(files + "account.xml", (string Token) =>
            {
                User user = data.Users.FirstOrDefault(x => data.AccountToken(x) == Token);
                return user == null ? Results.StatusCode(403) : Results.Text(user.AccountXml, "application/xml");
            });

            app.MapGet(api + "custompage", (string Key, string DateUpdate) =>
            {
                if (Key != festival.Key)
                {
                    return Results.StatusCode(401);
                }
                DateTime? since = ParseDate(DateUpdate);
                return Results.Json(data.CustomPages
                    .Where(x => since == null || x.DateUpdate > since)
                    .Select(x => new { x.ID, x.DisplayName, Url = $"{festival.PublicUrl}files/pages/{x.ID}.zip", x.DateUpdate }));
            });

            app.MapGet(api + "news", (string Key, string DateUpdate) =>
            {
                if (Key != festival.Key)
                {
                    return Results.StatusCode(401);
                }
                // News appear once published; with DateUpdate only those changed after it.
                DateTime? since = ParseDate(DateUpdate);
                return Results.Json(data.News
                    .Where(x => x.DatePublish <= DateTime.Now && (since == null || x.DateUpdate > since))
                    .OrderByDescending(x => x.DatePublish)
                    .Select(x => new
                    {
                        x.ID,
                        x.ID_CustomPage,
                        x.DisplayName,
                        x.Perex,
                        Url = $"{festival.PublicUrl}files/pages/{x.ID_CustomPage}.zip",
                        x.ID_Document,
                        x.DateUpdate,
                        x.DatePublish,
                        x.DocumentHash
                    }));
            });

            app.MapGet(files + "pages/{id:int}.zip", (int id) =>
            {
                byte[] zip = data.GetPageZip(id);
                return zip == null ? Results.NotFound() : Results.File(zip, "application/zip");
            });

            app.MapGet(api + "DocumentDetail", (int? ID, string Hash, string Width, string Height) =>
            {
                if (!FestivalData.IsHashValid(Hash, "DocumentDetail"))
                {
                    return Results.StatusCode(403);
                }
                if (ID == null || !data.News.Any(x => x.ID_Document == ID))
                {
                    return Results.NotFound();
                }
                // The client sends an empty size when it has none.
                int width = Math.Clamp(int.TryParse(Width, out int w) ? w : 256, 1, 1024);
                int height = Math.Clamp(int.TryParse(Height, out int h) ? h : width, 1, 1024);
                return Results.File(Png.Create("document" + ID, width, height), "image/png");
            });

            app.MapGet(data.RoutePrefix + "images/{name}", (string name) =>
            {
                string stem = Path.GetFileNameWithoutExtension(name);
                string size = new[] { "_tiny", "_small", "_normal" }.FirstOrDefault(stem.EndsWith);
                stem = size == null ? stem : stem.Substring(0, stem.Length - size.Length);
                if (!data.ImageNames.Contains(stem) || Path.GetExtension(name) != ".png")
                {
                    return Results.NotFound();
                }
                int pixels = size switch { "_tiny" => 32, "_small" => 64, "_normal" => 128, _ => 256 };
                return Results.File(Png.Create(stem, pixels, pixels * 3 / 4), "image/png");
            });

            app.MapGet(api + "wih", (string Key, string Login_Sender, int? ID_Recipient, string Subject, string Body, string Hash) =>
            {
                if (Key != festival.Key || !FestivalData.IsHashValid(Hash, "wih"))
                {
                    return Results.Json("Unknown festival key or hash.");
                }
                // A message goes only to a person the sender sees among the people here, and only when that person has an e-mail.
                User sender = data.Users.FirstOrDefault(x => x.Login == Login_Sender);
                XElement person = sender == null ? null : XDocument.Parse(sender.AccountXml).Descendants("PersonHere")
                    .FirstOrDefault(x => (int?)x.Element("Id") == ID_Recipient);
                if (person == null || (bool?)person.Element("HasEmail") != true)
                {
                    return Results.Json("Unknown sender or recipient.");
                }
                data.Write(Path.Combine("messages", "{0}.txt"), $"From: {sender.Login}\nTo: {person.Element("Name")?.Value} (Id {ID_Recipient})\nSubject: {Subject}\n\n{Body}\n");
                return Results.Json("OK");
            });
        }

        private static DateTime? ParseDate(string date) =>
            DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value) ? value : null;

        /// <summary>
        /// The account behind a sign-in: a code from the sign-in page (Fenrilor), a token from its token endpoint
        /// (Apple), an Eventive token, or a Facebook or Google token of the host's stand-ins, which stands for the
        /// account the server signs in as.
        /// </summary>
        private static User FindSignedIn(FestivalData data, string serviceType, string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            switch (serviceType?.ToLowerInvariant())
            {
                case "fenrilor":
                    return data.TakeCode(token);
                case "apple":
                    return data.Users.FirstOrDefault(x => data.IdToken(x) == token);
                case "eventive":
                    return data.Users.FirstOrDefault(x => x.Eventive != null && data.EventiveToken(x) == token);
                case "facebook":
                case "google":
                    return data.SignInAs;
                default:
                    return null;
            }
        }
    }
}
