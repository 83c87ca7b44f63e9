// Stands in for the engine of Android's web views (Android.Webkit.WebView) and its CookieManager: a page loads
// through the server like every web call; each address it goes to, redirects included, is first offered to the
// page, which may cancel it; cookies are kept by the addresses the code names, one store for all web views.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Host.Net
{
    public class WebBrowser
    {
        private const int MaxRedirects = 20;
        private readonly HttpClient http;
        private readonly CookieContainer cookies = new CookieContainer();

        public WebBrowser(Uri server)
        {
            http = new HttpClient(new ServerHandler(server, false));
        }

        public static WebBrowser Instance { get; set; }

        /// <summary>
        /// As CookieManager.SetCookie: a cookie it can't take is left out.
        /// </summary>
        public void SetCookies(CookieCollection collection)
        {
            foreach (Cookie cookie in collection)
            {
                try
                {
                    cookies.Add(cookie);
                }
                catch (CookieException)
                {
                }
            }
        }

        /// <summary>
        /// As CookieManager.RemoveSessionCookie: the cookies without an expiry go.
        /// </summary>
        public void RemoveSessionCookies()
        {
            foreach (Cookie cookie in cookies.GetAllCookies())
            {
                if (cookie.Expires == DateTime.MinValue)
                {
                    cookie.Expired = true;
                }
            }
        }

        /// <summary>
        /// Loads url, asking navigating before each address (true cancels). Gives the last address, how it
        /// ended and the page shown: an answer from the server, whatever its status, is a page shown; an address
        /// that is not the web's, or no answer, is a failure.
        /// </summary>
        public async Task<(string Url, WebNavigationResult Result, string Html)> Load(string url, Func<string, bool> navigating)
        {
            for (int i = 0; i <= MaxRedirects; i++)
            {
                if (navigating(url))
                {
                    return (url, WebNavigationResult.Cancel, null);
                }
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return (url, WebNavigationResult.Failure, null);
                }
                var request = new HttpRequestMessage(HttpMethod.Get, uri);
                string cookie = cookies.GetCookieHeader(uri);
                if (cookie.Length > 0)
                {
                    request.Headers.Add("Cookie", cookie);
                }
                HttpResponseMessage response;
                try
                {
                    response = await http.SendAsync(request);
                }
                catch (HttpRequestException)
                {
                    return (url, WebNavigationResult.Failure, null);
                }
                using (response)
                {
                    if (response.Headers.TryGetValues("Set-Cookie", out IEnumerable<string> setCookies))
                    {
                        foreach (string setCookie in setCookies)
                        {
                            try
                            {
                                cookies.SetCookies(uri, setCookie);
                            }
                            catch (CookieException)
                            {
                            }
                        }
                    }
                    if (!ServerHandler.IsRedirect(response.StatusCode) || response.Headers.Location == null)
                    {
                        return (url, WebNavigationResult.Success, await response.Content.ReadAsStringAsync());
                    }
                    url = new Uri(uri, response.Headers.Location).OriginalString;
                }
            }
            return (url, WebNavigationResult.Failure, null);
        }
    }
}
