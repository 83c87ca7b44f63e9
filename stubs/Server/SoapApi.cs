// Stands in for the SOAP services of the framework: device registration for push notifications
// (IApplicationWebservice RegisterClient / UnregisterClient, SOAP 1.2) and the error reports (IReportError
// GetSettings / Report, SOAP 1.1). Any path takes them; the operation is the element in the envelope's body, and the
// answer uses the envelope and service namespaces of the request.
using System.Text;
using System.Xml.Linq;

namespace Fenrilor.Server
{
    /// <summary>
    /// One POST route takes any path and answers 404 when the body is not XML, its root is not an
    /// Envelope or its Body is empty. Field returns the first descendant of the operation with the
    /// given local name, in any namespace. A handler refuses a request by throwing
    /// InvalidOperationException, which becomes a SOAP fault with status 500. Any other result is
    /// wrapped in {method}Response and {method}Result in the operation's namespace. Device files
    /// are named from ClientID and a hash of DeviceID, with no "{0}" in the path, so registering
    /// the same device again overwrites its file.
    /// </summary>
    public static class SoapApi
    {
        private const string ReportErrorNamespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError";

        public static void Map(WebApplication app, FestivalData data)
        {
            Directory.CreateDirectory(Path.Combine(data.Store, "devices"));
            app.MapPost("/{**path}", async (HttpRequest request) =>
            {
                XElement envelope;
                try
                {
                    envelope = XDocument.Parse(await new StreamReader(request.Body).ReadToEndAsync()).Root;
                }
                catch (System.Xml.XmlException)
                {
                    return Results.NotFound();
                }
                XNamespace soap = envelope.Name.Namespace;
                XElement operation = envelope.Element(soap + "Body")?.Elements().FirstOrDefault();
                if (envelope.Name.LocalName != "Envelope" || operation == null)
                {
                    return Results.NotFound();
                }
                string Field(string name) => operation.Descendants().FirstOrDefault(x => x.Name.LocalName == name)?.Value;

                string method = operation.Name.LocalName;
                object result;
                try
                {
                    result = method switch
                    {
                        "RegisterClient" => RegisterClient(data, Field),
                        "UnregisterClient" => UnregisterClient(data, Field),
                        "GetSettings" => new XElement[]
                        {
                            new XElement(XName.Get("MaxRequestSize", ReportErrorNamespace), data.Festival.ErrorReportMaxRequestSize),
                            new XElement(XName.Get("RequestExpense", ReportErrorNamespace), data.Festival.ErrorReportRequestExpense)
                        },
                        "Report" => new XElement(XName.Get("ID", ReportErrorNamespace), Report(data, operation, Field)),
                        _ => throw new InvalidOperationException($"The operation {method} is not supported.")
                    };
                }
                catch (InvalidOperationException e)
                {
                    // The client reads a fault with the SOAP 1.1 children in the envelope's own namespace.
                    return Reply(request, soap, new XElement(soap + "Fault",
                        new XElement("faultcode", "s:Client"),
                        new XElement("faultstring", new XAttribute(XNamespace.Xml + "lang", "en-US"), e.Message)), 500);
                }
                XNamespace service = operation.Name.Namespace;
                return Reply(request, soap, new XElement(service + (method + "Response"),
                    result == null ? null : new XElement(service + (method + "Result"), result)), 200);
            });
        }

        private static IResult Reply(HttpRequest request, XNamespace soap, XElement content, int status)
        {
            var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap), new XElement(soap + "Body", content));
            return Results.Text(envelope.ToString(SaveOptions.DisableFormatting), request.ContentType?.Split(';')[0] ?? "text/xml", Encoding.UTF8, status);
        }

        private static void CheckHash(Func<string, string> field, string method, FestivalData data)
        {
            if (!FestivalData.IsHashValid(field("Hash"), method) || field("ID_MobileApplication") != data.Festival.MobileApplication)
            {
                throw new InvalidOperationException("Invalid hash or mobile application.");
            }
        }

        private static string DeviceFile(Func<string, string> field) =>
            $"{field("ClientID")}-{FestivalData.Hash(field("DeviceID") ?? string.Empty).Substring(0, 16)}.txt";

        /// <summary>Registers a device token for a language (ClientID); the token it replaces is dropped.</summary>
        private static object RegisterClient(FestivalData data, Func<string, string> field)
        {
            CheckHash(field, "RegisterClient", data);
            if (string.IsNullOrEmpty(field("DeviceID")))
            {
                throw new InvalidOperationException("DeviceID is empty.");
            }
            string devices = Path.Combine(data.Store, "devices");
            if (!string.IsNullOrEmpty(field("DeviceIDOld")))
            {
                File.Delete(Path.Combine(devices, DeviceFile(x => x == "DeviceID" ? field("DeviceIDOld") : field(x))));
            }
            return data.Write(Path.Combine("devices", DeviceFile(field)),
                $"ClientID: {field("ClientID")}\nDeviceID: {field("DeviceID")}\nID_MobileApplication: {field("ID_MobileApplication")}\nID_MobilePlatform: {field("ID_MobilePlatform")}\nRegistered: {DateTime.Now:s}\n").Number;
        }

        private static object UnregisterClient(FestivalData data, Func<string, string> field)
        {
            CheckHash(field, "UnregisterClient", data);
            File.Delete(Path.Combine(data.Store, "devices", DeviceFile(field)));
            return null;
        }

        /// <summary>Keeps an error report as a text file, with its log files and database backup beside it.</summary>
        private static int Report(FestivalData data, XElement operation, Func<string, string> field)
        {
            if (field("ID_APLIKACE") != data.Festival.ErrorReportApplication)
            {
                throw new InvalidOperationException("Unknown application.");
            }
            int size = operation.ToString(SaveOptions.DisableFormatting).Length;
            if (size > data.Festival.ErrorReportMaxRequestSize * 1024)
            {
                throw new InvalidOperationException($"The report is larger than {data.Festival.ErrorReportMaxRequestSize} KiB.");
            }
            var text = new StringBuilder();
            foreach (string name in new[] { "ID_APLIKACE", "Email", "Comment", "Error", "StackTrace", "OSName", "OSVersion", "OSEdition", "SPVersion", "CPU", "TotalMemory", "AvailableMemory", "IsHidden" })
            {
                text.Append(name).Append(": ").AppendLine(field(name));
            }
            (int id, string report) = data.Write(Path.Combine("reports", "{0}", "report.txt"), text.ToString());
            string folder = Path.GetDirectoryName(report);
            foreach (XElement log in operation.Descendants().Where(x => x.Name.LocalName == "FileInfo"))
            {
                string name = Path.GetFileName(log.Elements().FirstOrDefault(x => x.Name.LocalName == "Nazev")?.Value ?? "log.txt");
                File.WriteAllBytes(Path.Combine(folder, name), Convert.FromBase64String(log.Elements().FirstOrDefault(x => x.Name.LocalName == "Data")?.Value ?? string.Empty));
            }
            if (!string.IsNullOrEmpty(field("BackupData")))
            {
                File.WriteAllBytes(Path.Combine(folder, "backup.db3"), Convert.FromBase64String(field("BackupData")));
            }
            return id;
        }
    }
}
