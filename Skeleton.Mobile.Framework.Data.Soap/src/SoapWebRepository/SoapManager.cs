/*
 * Sends SOAP 1.1 or 1.2 requests as HTTP POSTs and turns the reply envelope into a ServiceResult.
 * The object overload of SendRequest<T> serializes the input to an XML fragment and passes it to
 * the string overload. That overload calls the private SendRequest, which wraps the fragment in an
 * envelope, sets the headers and content type, posts it, and retries on WebException. The reply
 * Body is then read: a {method}Response element becomes the deserialized {method}Result, and
 * otherwise a Fault becomes an exception. The soapVersion fixed in the constructor selects the
 * namespace, envelope layout, content type and SOAPAction header, and the static serializer cache
 * is shared by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Skeleton.Mobile.Framework.Data.Http.Tools;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.Soap.Models;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService;
using Skeleton.Mobile.Framework.Device.Exceptions;
using Skeleton.Mobile.Framework.Device.Network;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Tools.Nullable;

namespace Skeleton.Mobile.Framework.Data.Soap.SoapWebRepository
{
    public class SoapManager
    {
        /// <summary>
        /// Caps the retries after the first attempt. recursiveCount goes 0, 1, 2, 3, and the check
        /// recursiveCount &lt; 3 fails at 3, so at most four POSTs are made.
        /// </summary>
        private const byte MaxRecursiveCount = 3;

        /// <summary>
        /// XmlSerializer instances built with an XmlRootAttribute are not reused by the framework,
        /// so they are cached here, keyed by target type, root element name and root namespace.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, string, string>, XmlSerializer> RootedSerializers = new ConcurrentDictionary<Tuple<Type, string, string>, XmlSerializer>();

        private SoapVersion soapVersion;
        /// <summary>
        /// Zero until SetTimeout is called; it is passed unchanged to HttpClientStorage on each
        /// request.
        /// </summary>
        private int secondsTimeout;

        public SoapManager(string webServiceUrl, string xmlNamespace, SoapVersion soapVersion = SoapVersion.Unspecified, string webserviceInterface = "IApplicationWebservice")
        {
            WebServiceUrl = webServiceUrl;
            XmlNamespace = xmlNamespace;
            WebserviceInterface = webserviceInterface;

            if (soapVersion == SoapVersion.Unspecified)
            {
                if (WebServiceUrl.Contains("https"))
                {
                    this.soapVersion = SoapVersion.Soap12;
                    return;
                }
                this.soapVersion = SoapVersion.Soap11;
                return;
            }
            this.soapVersion = soapVersion;
        }

        public string WebServiceUrl { get; private set; }

        public string XmlNamespace { get; private set; }

        public string WebserviceInterface { get; private set; }

        /// <summary>
        /// Used both to build the request envelope and to find Envelope, Body and Fault in the
        /// reply, so the request and the reply are read with the same SOAP version.
        /// </summary>
        private string SoapNamespace
        {
            get
            {
                if (soapVersion == SoapVersion.Soap12)
                {
                    return "http://www.w3.org/2003/05/soap-envelope";
                }
                return "http://schemas.xmlsoap.org/soap/envelope/";
            }
        }

        /// <summary>
        /// Applies only to requests started after the call, because the value is read when each
        /// request obtains its client.
        /// </summary>
        public void SetTimeout(int timeSec)
        {
            secondsTimeout = timeSec;
        }

        public async Task<ServiceResult<T>> SendRequest<T>(string methodName, object input, CancellationToken token)
        {
            string xmlData = null;
            XmlSerializer serializer = new XmlSerializer(input.GetType());
            using (StringWriter stringWriter = new StringWriter())
            {
                // The XML declaration is omitted because the fragment is placed inside the method
                // element of the envelope.
                XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true };
                XmlWriter writer = XmlWriter.Create(stringWriter, settings);
                writer.WriteWhitespace("");
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Elements in the Skeleton.Framework data-contract namespace are written with the
                // "data" prefix.
                namespaces.Add("data", "http://schemas.datacontract.org/2004/07/Skeleton.Framework");
                serializer.Serialize(writer, input, namespaces);
                xmlData = stringWriter.ToString();
            }
            return await SendRequest<T>(methodName, xmlData, token);
        }

        /// <summary>
        /// Yields a Result when {method}Response has content, an unset result when that element is
        /// empty, and an Exception built from the Fault when it is absent. Parse failures are
        /// mapped to exceptions in the catch below.
        /// </summary>
        public async Task<ServiceResult<T>> SendRequest<T>(string methodName, string xmlData, CancellationToken token)
        {
            ServerResponse response = await SendRequest(methodName, xmlData, token, 0);
            try
            {
                XNamespace soapNamespace = SoapNamespace;
                XNamespace xmlNamespace = XmlNamespace;
                // A reply in the other SOAP version has no Envelope in this namespace, so body is
                // null.
                XElement body = XDocument.Load(new StringReader(response?.Response))?.Element(soapNamespace + "Envelope")?.Element(soapNamespace + "Body");
                if (body == null)
                {
                    throw new BadContentFormatException(response?.Response, "Bad content received.");
                }

                // For method "GetUser" this looks for "GetUserResponse" in XmlNamespace.
                XElement methodResponse = body.Element(xmlNamespace + (methodName + "Response"));
                ServiceResult<T> result = new ServiceResult<T>();
                if (methodResponse != null)
                {
                    if (!methodResponse.IsEmpty)
                    {
                        result.Result = DeserializeOutput<T>(methodResponse, xmlNamespace, methodName);
                    }
                }
                else
                {
                    result.Exception = DeserializeFault(body, soapNamespace);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (response.IsSuccessStatusCode)
                {
                    throw new BadContentFormatException(response.Response, ex.Message);
                }
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    throw new BadContentFormatException(response.Response, ex.Message);
                }
                throw new NetworkConnectionError(response?.StatusCode.ToString());
            }
        }

        /// <summary>
        /// Logs the start and end of each request. It returns the body and status even for error
        /// statuses, except 503, which throws ServiceUnavailableException carrying the body.
        /// </summary>
        private async Task<ServerResponse> SendRequest(string methodName, string xmlData, CancellationToken token, byte recursiveCount = 0)
        {
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "SoapServiceUrl: " + WebServiceUrl + ", MethodName: " + methodName + ", Namespace: " + XmlNamespace, "SOAP Request - Begin", false);

            string message = CreateXmlMessage(methodName, xmlData);
            StringContent content = GetContent(message);
            HttpResponseMessage response = null;
            ServerResponse output;
            try
            {
                // The client is disposed after each request, so the body is read inside this
                // block.
                using (SafetyHttpClient storage = await HttpClientStorage.GetSafetyHttpClient(secondsTimeout))
                {
                    SetHeaders(storage.Client.DefaultRequestHeaders, methodName);
                    response = await storage.Client.PostAsync(WebServiceUrl, content, token);
                    output = new ServerResponse
                    {
                        Response = await response.Content.ReadAsStringAsync(),
                        IsSuccessStatusCode = response.IsSuccessStatusCode,
                        StatusCode = response.StatusCode
                    };
                    if (output.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new ServiceUnavailableException(output.Response);
                    }
                }
            }
            catch (WebException)
            {
                // Retries only while the device reports a mobile or Wi-Fi connection and the count
                // is below MaxRecursiveCount. Each retry waits 5 seconds, and ++recursiveCount
                // passes the incremented count to the nested call.
                ConnectionType connectionType = Skeleton.Mobile.Framework.Device.Device.Instance.NetworkManager.GetCurrentConnectionType();
                if (recursiveCount < MaxRecursiveCount &&
                    (connectionType == ConnectionType.Mobile || Skeleton.Mobile.Framework.Device.Device.Instance.NetworkManager.GetCurrentConnectionType() == ConnectionType.Wifi))
                {
                    await Task.Delay(5000);
                    output = await SendRequest(methodName, xmlData, token, ++recursiveCount);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs on the retry path as well; the body has already been copied into output by
                // then.
                response?.Dispose();
            }

            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "MethodName: " + methodName, "SOAP Request - End", false);
            return output;
        }

        /// <summary>
        /// Clearing first means only the SOAPAction for this call is sent. SOAP 1.2 sends no
        /// SOAPAction header and carries the action in the envelope header instead.
        /// </summary>
        private void SetHeaders(HttpRequestHeaders headers, string methodName)
        {
            headers.Clear();
            if (soapVersion == SoapVersion.Soap11)
            {
                // With XmlNamespace "urn:svc/" and method "GetUser" this gives
                // "urn:svc/IApplicationWebservice/GetUser".
                headers.Add("SOAPAction", XmlNamespace.TrimEnd('/') + "/" + WebserviceInterface + "/" + methodName);
            }
        }

        /// <summary>
        /// The media types follow the SOAP standards: application/soap+xml for 1.2 and text/xml for
        /// 1.1.
        /// </summary>
        private StringContent GetContent(string xml)
        {
            if (soapVersion == SoapVersion.Soap12)
            {
                return new StringContent(xml, Encoding.UTF8, "application/soap+xml");
            }
            return new StringContent(xml, Encoding.UTF8, "text/xml");
        }

        private string CreateXmlMessage(string methodName, string xmlData)
        {
            if (soapVersion == SoapVersion.Soap12)
            {
                return CreateXmlMessage12(XmlNamespace, WebServiceUrl, methodName, xmlData);
            }
            return CreateXmlMessage11(methodName, xmlData);
        }

        /// <summary>
        /// The method element declares XmlNamespace as its default namespace, so unprefixed
        /// children in xmlData fall into it. xmlData is inserted verbatim, without escaping.
        /// </summary>
        private string CreateXmlMessage11(string methodName, string xmlData)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                   "                <soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n" +
                   "                    xmlns:xsd = \"http://www.w3.org/2001/XMLSchema\" \r\n" +
                   "                    xmlns:soap=\"" + SoapNamespace + "\" > \r\n" +
                   "                  <soap:Body>\r\n" +
                   "                    <" + methodName + " xmlns=\"" + XmlNamespace + "\">\r\n" +
                   "                        " + xmlData + "\r\n" +
                   "                    </" + methodName + ">\r\n" +
                   "                  </soap:Body>\r\n" +
                   "                </soap:Envelope>";
        }

        /// <summary>
        /// Adds WS-Addressing headers. Action is built like the 1.1 SOAPAction, MessageID is a new
        /// GUID on every call, and To is the service URL. Placeholders {6} and {9} both take
        /// methodName to open and close the method element.
        /// </summary>
        private string CreateXmlMessage12(string namespaceName, string url, string methodName, string xmlData)
        {
            return string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                "                <soap:Envelope xmlns:soap=\"{0}\"\r\n" +
                "                        xmlns:a=\"http://www.w3.org/2005/08/addressing\"> \r\n" +
                "                  <soap:Header>\r\n" +
                "                    <a:Action soap:mustUnderstand=\"1\">\r\n" +
                "                        {1}/{2}/{3}\r\n" +
                "                    </a:Action>\r\n" +
                "                    <a:MessageID>\r\n" +
                "                        urn:uuid:{4}\r\n" +
                "                    </a:MessageID>\r\n" +
                "                    <a:ReplyTo>\r\n" +
                "                        <a:Address>\r\n" +
                "                            http://www.w3.org/2005/08/addressing/anonymous\r\n" +
                "                        </a:Address>\r\n" +
                "                    </a:ReplyTo>\r\n" +
                "                    <a:To soap:mustUnderstand=\"1\">\r\n" +
                "                        {5}\r\n" +
                "                    </a:To>\r\n" +
                "                  </soap:Header>\r\n" +
                "                  <soap:Body>\r\n" +
                "                    <{6} xmlns=\"{7}\">\r\n" +
                "                        {8}\r\n" +
                "                    </{9}>\r\n" +
                "                  </soap:Body>\r\n" +
                "                </soap:Envelope>",
                SoapNamespace, namespaceName.TrimEnd('/'), WebserviceInterface, methodName, Guid.NewGuid(), url, methodName, XmlNamespace, xmlData, methodName);
        }

        /// <summary>
        /// Moves to the {method}Result child and deserializes it with a root of that name in
        /// XmlNamespace. A missing child leaves result null, and the resulting failure reaches the
        /// caller's catch. For T = int the root is not nullable.
        /// </summary>
        private T DeserializeOutput<T>(XElement result, XNamespace xmlNamespace, string methodName)
        {
            result = result.Element(xmlNamespace + (methodName + "Result"));
            XmlRootAttribute root = new XmlRootAttribute
            {
                ElementName = methodName + "Result",
                // XmlSerializer refuses a nullable root for a value type such as int.
                IsNullable = !typeof(T).IsValueType,
                Namespace = XmlNamespace
            };
            XmlSerializer serializer = RootedSerializers.GetOrAdd(Tuple.Create(typeof(T), root.ElementName, root.Namespace), key => new XmlSerializer(typeof(T), root));
            try
            {
                return (T)serializer.Deserialize(result.CreateReader());
            }
            catch (InvalidCastException)
            {
            }
            return default(T);
        }

        /// <summary>
        /// With a detail, this tries to recreate the server's exception type by name and otherwise
        /// returns a ValidationException with the detail message. Without a detail, it returns a
        /// plain Exception holding the Fault's text.
        /// </summary>
        private Exception DeserializeFault(XElement result, XNamespace soapNamespace)
        {
            result = result.Element(soapNamespace + "Fault");
            XmlRootAttribute root = new XmlRootAttribute
            {
                ElementName = "Fault",
                IsNullable = true,
                Namespace = soapNamespace.NamespaceName
            };
            XmlSerializer serializer = RootedSerializers.GetOrAdd(Tuple.Create(typeof(Fault), root.ElementName, root.Namespace), key => new XmlSerializer(typeof(Fault), root));
            Fault fault = serializer.Deserialize(result.CreateReader()) as Fault;

            Exception exception;
            if (fault.Detail != null)
            {
                // Type.GetType resolves names without an assembly qualifier only in the executing
                // assembly and the core library, so other types fall back to ValidationException.
                Type exceptionType = Type.GetType(fault.Detail.ExceptionDetail.Type);
                if (exceptionType != null && typeof(Exception).IsAssignableFrom(exceptionType))
                {
                    // This requires a constructor that takes one string; otherwise Activator
                    // throws, and SendRequest<T> maps the error.
                    exception = (Exception)Activator.CreateInstance(exceptionType, fault.Detail.ExceptionDetail.Message);
                }
                else
                {
                    exception = new ValidationException(fault.Detail.ExceptionDetail.Message);
                }
            }
            else
            {
                // XElement.Value joins all descendant text, so a faultcode "s:Client" and a
                // faultstring "Bad id" give "s:ClientBad id".
                exception = new Exception(result.Value);
            }
            return exception;
        }

        public enum SoapVersion
        {
            Unspecified = 0,
            Soap11 = 1,
            Soap12 = 2
        }
    }
}
