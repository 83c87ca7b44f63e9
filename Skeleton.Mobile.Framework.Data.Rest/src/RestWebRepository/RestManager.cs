using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Skeleton.Mobile.Framework.Data.Http.Tools;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Device.Exceptions;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Tools.Nullable;

namespace Skeleton.Mobile.Framework.Data.Rest.RestWebRepository
{
    /// <summary>
    /// Calls a REST service over the shared HTTP client; data go as JSON and replies are read as
    /// JSON of type T. A failing status becomes the framework's exception of its kind.
    /// </summary>
    public class RestManager<T>
    {
        /// <param name="baseUrl">Address of the service, joined with the method and its parameters.</param>
        /// <param name="authorizationToken">Sent as a bearer token when not empty.</param>
        /// <param name="headers">Further headers of every request.</param>
        public RestManager(string baseUrl, string authorizationToken = "", Dictionary<string, string> headers = null)
        {
            BaseUrl = baseUrl;
            AuthorizationToken = authorizationToken;
            Headers = headers;
        }

        public string BaseUrl { get; private set; }

        public string AuthorizationToken { get; private set; }

        public Dictionary<string, string> Headers { get; private set; }

        /// <summary>
        /// Content type of the data sent by POST.
        /// </summary>
        public string ContentType { get; set; } = "application/json";

        public async Task<T> SendGetRequest(string methodUrl, string parameters, bool withoutOutput = false)
        {
            string content = await SendRequest(HttpMethod.Get, methodUrl, parameters, null, CancellationToken.None, null, withoutOutput);
            return withoutOutput ? default(T) : Deserialize(content);
        }

        public async Task<T> SendPostRequest(string methodUrl, object data, bool withoutOutput = false)
        {
            string content = await SendRequest(HttpMethod.Post, methodUrl, string.Empty, JsonConvert.SerializeObject(data), CancellationToken.None, null, withoutOutput);
            return withoutOutput ? default(T) : Deserialize(content);
        }

        /// <summary>
        /// The reply as it came.
        /// </summary>
        /// <param name="timeoutInSeconds">Timeout of the shared client; null keeps the current one.</param>
        public Task<string> SendGetRequestWithRawResult(string methodUrl, string parameters, CancellationToken cancellationToken, int? timeoutInSeconds = null, bool withoutOutput = false)
        {
            return SendRequest(HttpMethod.Get, methodUrl, parameters, null, cancellationToken, timeoutInSeconds, withoutOutput);
        }

        /// <summary>
        /// Posts the body as it is, of <see cref="ContentType"/>, and gives the reply as it came.
        /// </summary>
        public Task<string> SendPostRequestWithRawResult(string methodUrl, string body)
        {
            return SendRequest(HttpMethod.Post, methodUrl, string.Empty, body, CancellationToken.None, null, false);
        }

        /// <summary>
        /// The address of a method: base address, method and parameters ("?a=b") one after another.
        /// </summary>
        protected virtual string GetUrl(string methodUrl, string parameters)
        {
            return BaseUrl + methodUrl + parameters;
        }

        private async Task<string> SendRequest(HttpMethod method, string methodUrl, string parameters, string body, CancellationToken cancellationToken, int? timeoutInSeconds, bool withoutOutput)
        {
            // The parameters are left out of the log, as they can carry tokens and passwords.
            string url = GetUrl(methodUrl, string.Empty);
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, method + " " + url, "REST Request - Begin", false);

            using (HttpRequestMessage request = new HttpRequestMessage(method, GetUrl(methodUrl, parameters)))
            {
                // Headers go with the request, so they do not stay on the client that others share.
                if (!string.IsNullOrEmpty(AuthorizationToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AuthorizationToken);
                }

                if (Headers != null)
                {
                    foreach (KeyValuePair<string, string> header in Headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                if (body != null)
                {
                    request.Content = new StringContent(body, Encoding.UTF8);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue(ContentType) { CharSet = "utf-8" };
                }

                string content;
                using (SafetyHttpClient storage = await HttpClientStorage.GetSafetyHttpClient(timeoutInSeconds ?? 0))
                using (HttpResponseMessage response = await storage.Client.SendAsync(request, cancellationToken))
                {
                    content = withoutOutput && response.IsSuccessStatusCode ? null : await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Error, content, "REST Request - " + url, ((int)response.StatusCode).ToString(), false);
                        throw CreateException(response, content);
                    }
                }

                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, method + " " + url, "REST Request - End", false);
                return content;
            }
        }

        private static Exception CreateException(HttpResponseMessage response, string content)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return new VerificationException(response.ReasonPhrase + " \r\n " + content);
                case HttpStatusCode.ServiceUnavailable:
                    return new ServiceUnavailableException(content);
                case HttpStatusCode.InternalServerError:
                    return new InternalServerErrorException(content);
                case HttpStatusCode.BadRequest:
                    return new NetworkConnectionError("Bad Request - " + content, response.StatusCode);
                default:
                    return new NetworkConnectionError(response.StatusCode + " - " + content, response.StatusCode);
            }
        }

        private static T Deserialize(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            catch (JsonException ex)
            {
                throw new BadContentFormatException(content, ex.Message);
            }
        }
    }
}
