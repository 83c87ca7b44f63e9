// Stands in for the data behind the festival's web services: it loads the sample festival from the data folder,
// moves its dates so that the festival runs from yesterday to tomorrow, and keeps the accounts, sign-in codes and
// tokens, the zips of the custom pages and the folder where registrations, messages and error reports are written.
using System.Collections.Concurrent;
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Fenrilor.Server
{
    public class Festival
    {
        public string Key { get; set; }
        public string PublicUrl { get; set; }
        public DateTime FirstDay { get; set; }
        public string MinVersion { get; set; }
        public string UpdateMessage { get; set; }
        /// <summary>Optional: a version below it (but not below MinVersion) is offered the update and may go on.</summary>
        public string LatestVersion { get; set; }
        public string LatestMessage { get; set; }
        public string MobileApplication { get; set; }
        public string ErrorReportApplication { get; set; }
        public int ErrorReportMaxRequestSize { get; set; }
        public int ErrorReportRequestExpense { get; set; }
        public string EventiveApiKey { get; set; }
        public string EventiveBucket { get; set; }
    }

    public class User
    {
        public string Login { get; set; }
        public string SkeletonPassword { get; set; }
        public string AccountFile { get; set; }
        public EventiveAccount Eventive { get; set; }
        public string AccountXml { get; set; }
    }

    public class EventiveAccount
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public List<string> Tickets { get; set; }
    }

    public class PageEntry
    {
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public DateTime? DateUpdate { get; set; }
    }

    public class NewsEntry
    {
        public int ID { get; set; }
        public int ID_CustomPage { get; set; }
        public string DisplayName { get; set; }
        public string Perex { get; set; }
        public int? ID_Document { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DatePublish { get; set; }
        public string DocumentHash { get; set; }
    }

    public class FestivalData
    {
        private static readonly Regex DateTimeText = new Regex(@"\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}");

        private readonly ConcurrentDictionary<string, string> codes = new ConcurrentDictionary<string, string>();
        private readonly Dictionary<int, byte[]> pageZips = new Dictionary<int, byte[]>();
        private int stored;

        public FestivalData(string dataFolder, string storeFolder, string signInAs)
        {
            Festival = Read<Festival>(dataFolder, "festival.json", 0);
            // The festival's first day is moved to yesterday: its three days are yesterday, today and tomorrow.
            ShiftDays = (DateTime.Today.AddDays(-1) - Festival.FirstDay.Date).Days;
            DateTime now = DateTime.UtcNow;
            Version = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            ScheduleXml = Shift(File.ReadAllText(Path.Combine(dataFolder, "schedule.xml")));
            Schedule = XDocument.Parse(ScheduleXml);
            Users = Read<List<User>>(dataFolder, "users.json", 0);
            foreach (User user in Users)
            {
                user.AccountXml = Shift(File.ReadAllText(Path.Combine(dataFolder, "accounts", user.AccountFile)));
            }
            CustomPages = Read<List<PageEntry>>(dataFolder, "custompages.json", ShiftDays);
            News = Read<List<NewsEntry>>(dataFolder, "news.json", ShiftDays);
            foreach (string folder in Directory.GetDirectories(Path.Combine(dataFolder, "pages")))
            {
                using (var stream = new MemoryStream())
                {
                    ZipFile.CreateFromDirectory(folder, stream);
                    pageZips[int.Parse(Path.GetFileName(folder))] = stream.ToArray();
                }
            }
            // Every image the data names under PublicUrl/images/ is served, in each size its marker asks for.
            ImageNames = new Regex(Regex.Escape(Festival.PublicUrl + "images/") + @"([\w\-]+?)(_tiny|_small|_normal)?\.png")
                .Matches(ScheduleXml + string.Concat(Users.Select(x => x.AccountXml)))
                .Select(x => x.Groups[1].Value).ToHashSet();
            SignInAs = signInAs == null ? Users[0] : Users.FirstOrDefault(x => x.Login == signInAs)
                ?? throw new ArgumentException($"--sign-in-as {signInAs}: no such account in users.json");
            Store = storeFolder ?? Directory.CreateTempSubdirectory("fenrilor-server-").FullName;
            Directory.CreateDirectory(Store);
        }

        public Festival Festival { get; }
        public int ShiftDays { get; }
        /// <summary>Version of the data: the server's start, so the app downloads the moved dates again after a restart.</summary>
        public DateTime Version { get; }
        public string ScheduleXml { get; }
        public XDocument Schedule { get; }
        public List<User> Users { get; }
        public List<PageEntry> CustomPages { get; }
        public List<NewsEntry> News { get; }
        public HashSet<string> ImageNames { get; }
        public User SignInAs { get; }
        public string Store { get; }
        public string RoutePrefix => new Uri(Festival.PublicUrl).AbsolutePath;

        public byte[] GetPageZip(int id) => pageZips.TryGetValue(id, out byte[] zip) ? zip : null;

        private static T Read<T>(string folder, string name, int shiftDays)
        {
            string text = File.ReadAllText(Path.Combine(folder, name));
            return JsonSerializer.Deserialize<T>(shiftDays == 0 ? text : ShiftText(text, shiftDays));
        }

        private string Shift(string text) => ShiftText(text, ShiftDays);

        private static string ShiftText(string text, int days) => DateTimeText.Replace(text, m =>
            DateTime.ParseExact(m.Value, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture).AddDays(days).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));

        /// <summary>True when the app's last download (its Date, sent back as the "o" format) is older than this data.</summary>
        public bool IsChanged(string date)
        {
            return !DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime loaded)
                || loaded < Version;
        }

        /// <summary>The request hash of the framework: SHA-256 of the UTC time as "yyMMddhh" and the method name; the past hour counts too.</summary>
        public static bool IsHashValid(string hash, string method)
        {
            DateTime now = DateTime.UtcNow;
            return new[] { now, now.AddHours(-1) }.Any(x => Hash(x.ToString("yyMMddhh", CultureInfo.InvariantCulture) + method) == hash);
        }

        public static string Hash(string text) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)));

        /// <summary>Tokens are derived from the account, so they stay valid when the server restarts.</summary>
        public string Token(string kind, string value) => kind + "-" + Hash(kind + ":" + value + ":" + Festival.Key).Substring(0, 32);

        public string AccountToken(User user) => Token("acc", user.Login + "\n" + user.SkeletonPassword);
        public string IdToken(User user) => Token("idt", user.Login);
        public string AccessToken(User user) => Token("at", user.Login);
        public string EventiveToken(User user) => Token("ev", user.Eventive.Email);

        public string NewCode(User user)
        {
            string code = Guid.NewGuid().ToString("N");
            codes[code] = user.Login;
            return code;
        }

        /// <summary>A sign-in code is good once.</summary>
        public User TakeCode(string code) => code != null && codes.TryRemove(code, out string login) ? Users.First(x => x.Login == login) : null;

        /// <summary>Writes a readable file under the store folder; "{0}" in its path takes the time and the next number.</summary>
        public (int Number, string Path) Write(string path, string text)
        {
            int number = Interlocked.Increment(ref stored);
            path = Path.Combine(Store, string.Format(CultureInfo.InvariantCulture, path, $"{DateTime.Now:yyyyMMdd-HHmmss}-{number}"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return (number, path);
        }

        /// <summary>The film or film package and the screening that sells its tickets through Eventive under this event id.</summary>
        public (XElement Item, XElement Screening) FindEventiveScreening(string eventId)
        {
            XElement screening = Schedule.Descendants("Screening").FirstOrDefault(x => (string)x.Element("TicketingData") == eventId);
            return (screening?.Parent?.Parent, screening);
        }
    }
}
