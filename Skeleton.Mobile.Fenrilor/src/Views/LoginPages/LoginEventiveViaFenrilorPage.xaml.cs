/*
 * Hosts a WebView sign-in page that loads the Eventive auth URL and reacts to each navigation.
 * Redirects to the app's own URL scheme pass their query string to the view model. Facebook and
 * Google hosts are cancelled in the WebView and handed to native logins, and public-site links
 * open in the external browser. The four flags carry the login and logout stages between
 * navigation events until AfterLogout clears the session if needed and leaves the page.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.LoginPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginEventiveViaFenrilorPage : Abstract.FenrilorPage
    {
        /// <summary>
        /// Set after the first load so that returning to the page keeps the WebView where it was.
        /// </summary>
        bool webViewInitialized;
        /// <summary>
        /// Prevents a second Facebook login from starting while one is awaited, and tells
        /// OnAppearing and OnDisappearing on Android whether to show the progress view.
        /// </summary>
        bool facebookLoginRunning;
        /// <summary>
        /// Set once the logout URL is loaded; after that, any otherwise unmatched navigation
        /// finishes the page.
        /// </summary>
        bool logoutCalled;
        /// <summary>
        /// Set when the logout redirect arrives, so AfterLogout skips clearing the WebView session.
        /// </summary>
        bool logoutRedirectionSuccess;

        public LoginEventiveViaFenrilorPage()
        {
            InitializeComponent();
            logoutCalled = false;
            logoutRedirectionSuccess = false;
            BindingContext = new LoginEventiveViaFenrilorViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android && facebookLoginRunning)
            {
                ShowProgress(true);
            }

            // Handlers are attached on each appearance and detached in OnDisappearing, so there is
            // one subscription per visible period.
            webView.Navigating += WebView_Navigating;

            webView.Navigated += WebView_Navigated;

            if (!webViewInitialized)
            {
                webView.Source = new UrlWebViewSource() { Url = GetLoginUrl() };

                webViewInitialized = true;
            }
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Framework.Error.Log.ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Info, string.Format("Result:{0}, Url:{1}, NavigationEvent:{2}", e.Result, e.Url, e.NavigationEvent), "WebView_Navigated called");
            // Navigations that WebView_Navigating cancels are skipped, so those cancelled loads do
            // not bring up the error message.
            if (e.Url.StartsWith("cz.skeleton.fenrilor")
                || e.Url.Contains("facebook")
                || e.Url.Contains("accounts.google.com"))
            {
                return;
            }

            // Any other failed load hides the WebView and shows the error until
            // RetryButton_Clicked reloads.
            errorMessage.IsVisible = e.Result != WebNavigationResult.Success;
            webView.IsVisible = e.Result == WebNavigationResult.Success;
        }

        private void ShowProgress(bool start)
        {
            content.IsVisible = !start;
            progressBar.IsVisible = start;
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            Uri uri = new Uri(e.Url);

            // Cancel must be decided before the first await, because the WebView reads e.Cancel as
            // soon as this async void handler yields.
            if (uri.Scheme == "cz.skeleton.fenrilor"
                && uri.LocalPath.Contains("auth"))
            {
                e.Cancel = true;
            }
            else if (uri.Host.Contains("facebook"))
            {
                e.Cancel = true;
            }
            else if (uri.Host.Contains("accounts.google.com"))
            {
                e.Cancel = true;
            }
            else if (uri.Host.Contains("www.fenrilor.com") || uri.AbsolutePath.Contains("www.fenrilor.com"))
            {
                e.Cancel = true;
            }
            await Task.Yield();

            bool? loginResult = null;

            await Framework.Error.Log.ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Info, string.Format("Cancel:{0}, Url:{1}", e.Cancel, e.Url), "WebView_Navigation called");

            if (uri.Scheme == "cz.skeleton.fenrilor")
            {
                if (uri.LocalPath.Contains("fenrilor_login"))
                {
                    ShowProgress(true);

                    // The query is passed with its leading question mark, and AfterLogout leaves
                    // the page whatever the result.
                    loginResult = await (BindingContext as LoginEventiveViaFenrilorViewModel).FenrilorLogin(uri.Query);
                    await AfterLogout();
                }
                else if (uri.LocalPath.Contains("auth"))
                {
                    ShowProgress(true);

                    loginResult = await (BindingContext as LoginFenrilorViewModel).FenrilorLogin(uri.Query);
                    // Loading the logout URL ends the web session, and its redirect to the logout
                    // path returns here to finish the page.
                    WebViewLogout();
                }
                else if (uri.LocalPath.Contains("logout"))
                {
                    await Framework.Error.Log.ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Info, "Fenrilor user has been logged out in WebView after logging in.");

                    logoutRedirectionSuccess = true;
                    await AfterLogout();
                }
            }
            else if (uri.Host.Contains("facebook"))
            {
                ShowProgress(true);

                // Further Facebook navigations during a running login are cancelled without
                // starting another login.
                if (!facebookLoginRunning)
                {
                    facebookLoginRunning = true;

                    loginResult = await (BindingContext as LoginFenrilorViewModel).FacebookLogin();
                    // A null or false result reloads the login page.
                    if (!loginResult.HasValue || !loginResult.Value)
                    {
                        webView.Source = new UrlWebViewSource() { Url = GetLoginUrl() };
                    }

                    facebookLoginRunning = false;
                }
            }
            else if (uri.Host.Contains("accounts.google.com"))
            {
                ShowProgress(true);

                loginResult = await (BindingContext as LoginFenrilorViewModel).GoogleLogin();
                if (!loginResult.HasValue || !loginResult.Value)
                {
                    webView.Source = new UrlWebViewSource() { Url = GetLoginUrl() };
                }
            }
            else if (uri.Host.Contains("www.fenrilor.com") || uri.AbsolutePath.Contains("www.fenrilor.com"))
            {
                // The page stays on the login form while the site opens externally.
                await Launcher.OpenAsync(new Uri("https://www.fenrilor.com"));
                loginResult = false;
            }
            //when directed onto fenrilor login url again, after logout
            else if(logoutCalled)
            {
                await AfterLogout();
            }
            else if(uri.AbsoluteUri.Equals(GetLoginUrl()))
            {
                // This catches the reload after a failed social login and hides the progress view.
                ShowProgress(false);
            }
        }

        string GetLoginUrl()
        {
            // The redirect is URL-encoded, for example cz.skeleton.fenrilor%3a%2ffenrilor_login.
            return
                "https://api.eventive.org/auth/fenrilor"
                + "?redirect=" + HttpUtility.UrlEncode("cz.skeleton.fenrilor:/fenrilor_login")
                + "&api_key=" + Backend.Configuration.BackendConfigurationFactory.EventiveApiKey;
        }

        /// <summary>
        /// The redirect is already encoded and leads to the app-scheme logout path handled in
        /// WebView_Navigating.
        /// </summary>
        string GetLogoutUrl()
        {
            return
                "https://account.fenrilor.com/auth/realms/Fenrilor/protocol/openid-connect/logout"
                + "?redirect_uri=cz.skeleton.fenrilor%3A%2Flogout";
        }

        void WebViewLogout()
        {
            webView.Source = new UrlWebViewSource() { Url = GetLogoutUrl() };
            logoutCalled = true;
        }

        async Task AfterLogout()
        {
            if (!logoutRedirectionSuccess)
            {
                // The cleaner is resolved from the platform DependencyService on each call.
                DependencyService.Get<IWebViewCleaner>().ClearSession();
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Cleared session in WebView after logging in.");
            }

            // A root page has nothing to pop, so the app switches to its home page instead.
            if (RootPage.RootNavigationPage.RootPage == this)
            {
                await ((Application.Current.MainPage as RootPage).RedirectToHomePage());
            }
            else
            {
                await Task.Yield();
                await Task.Delay(200);
                await RootPage.RootNavigationPage.PopAsync();
            }
            // Restores the content that the login branches hid behind the progress view.
            ShowProgress(false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Drops the progress view that OnAppearing shows during an Android Facebook login.
            if (Device.RuntimePlatform == Device.Android && facebookLoginRunning)
            {
                ShowProgress(false);
            }

            webView.Navigating -= WebView_Navigating;

            webView.Navigated -= WebView_Navigated;
        }

        #region Event Handlers
        void RetryButton_Clicked(object sender, EventArgs e)
        {
            // Once this load succeeds, WebView_Navigated shows the WebView again.
            webView.Source = new UrlWebViewSource() { Url = GetLoginUrl() };
        }
        #endregion
    }
}
