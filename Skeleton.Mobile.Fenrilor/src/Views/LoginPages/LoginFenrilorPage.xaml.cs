/*
 * Shows a sign-in web page and steers sign-in by intercepting the web view's navigations.
 * WebView_Navigating cancels redirects to the app's own scheme and pages of the social providers,
 * then hands them to the view model's login methods. On failure it clears the web session and
 * reloads the sign-in URL. After a successful scheme sign-in it loads the logout URL, and the
 * resulting redirect runs AfterLogout, which goes to the home page or pops this page. Handlers are
 * attached in OnAppearing and detached in OnDisappearing, so navigations are only intercepted
 * while the page is shown.
 */
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Views.LoginPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginFenrilorPage : FenrilorPage
    {
        /// <summary>
        /// Set on the first appearance so that later appearances do not reload the sign-in page and
        /// lose what the user has entered.
        /// </summary>
        private bool webViewInitialized;
        /// <summary>
        /// True while a Facebook login is awaited. It blocks a second concurrent Facebook login and
        /// drives the Android progress toggling on appear and disappear.
        /// </summary>
        private bool facebookLoginRunning;
        /// <summary>
        /// Set by WebViewLogout and never reset, so every later navigation other than the logout
        /// URL itself is treated as the end of logout.
        /// </summary>
        private bool logoutCalled;
        /// <summary>
        /// True once the logout redirect has reached the app scheme, which lets AfterLogout skip
        /// the native session clearing.
        /// </summary>
        private bool logoutRedirectionSuccess;

        public LoginFenrilorPage()
        {
            InitializeComponent();

            logoutCalled = false;
            logoutRedirectionSuccess = false;

            BindingContext = new LoginFenrilorViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On Android the page can disappear and reappear while the Facebook login is still
            // awaited, and OnDisappearing hid the progress, so it is shown again here.
            if (Device.RuntimePlatform == Device.Android && facebookLoginRunning)
            {
                ShowProgress(true);
            }

            // Subscribed on every appearance and unsubscribed in OnDisappearing, which keeps one
            // subscription per visible period.
            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;

            if (!webViewInitialized)
            {
                webView.Source = new UrlWebViewSource()
                {
                    Url = (GetLoginUrl()),
                };

                webViewInitialized = true;
            }
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Framework.Error.Log.ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.Information, $"Result:{e.Result}, Url:{e.Url}, NavigationEvent:{e.NavigationEvent}", "WebView_Navigated called");

            // Results for these redirects are handled in WebView_Navigating, so they are skipped
            // here and never switch the page to the error view.
            if (e.Url.StartsWith("cz.skeleton.fenrilor") || e.Url.Contains("facebook") || e.Url.Contains("accounts.google.com"))
            {
                return;
            }
            // On any other page a non-success result hides the web view behind the error message,
            // until a later successful navigation, for example after Retry, shows it again.
            errorMessage.IsVisible = !(e.Result == WebNavigationResult.Success);
            webView.IsVisible = (e.Result == WebNavigationResult.Success);
        }

        private void ShowProgress(bool start)
        {
            content.IsVisible = !start;
            progressBar.IsVisible = start;
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            Uri uri = new Uri(e.Url);
            
            // Cancellation is decided before the first await, because the web view reads e.Cancel
            // as soon as the handler yields.
            if (uri.Scheme == "cz.skeleton.fenrilor" && uri.LocalPath.Contains("auth"))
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
            else if (uri.Host.Contains("www.fenrilor.example") || uri.AbsolutePath.Contains("www.fenrilor.example"))
            {
                e.Cancel = true;
            }

            // Control goes back to the web view here, so from this point on nothing can change
            // whether the navigation is cancelled.
            await Task.Yield();

            await Framework.Error.Log.ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Information, $"Cancel:{e.Cancel}, Url:{e.Url}", "WebView_Navigation called");

            // A null result from the view model counts as failure, the same as false.
            bool? success;
            if (uri.Scheme == "cz.skeleton.fenrilor")
            {
                if (uri.LocalPath.Contains("auth"))
                {
                    ShowProgress(true);

                    // The redirect's whole query string, including its leading '?', is passed as
                    // Uri.Query returns it.
                    success = await (BindingContext as LoginFenrilorViewModel).FenrilorLogin(uri.Query);

                    if (success != true)
                    {
                        // Clearing the session before reloading makes a failed sign-in start again
                        // on an empty sign-in page.
                        DependencyService.Get<IWebViewCleaner>().ClearSession();
                        webView.Source = new UrlWebViewSource()
                        {
                            Url = (GetLoginUrl()),
                        };
                        return;
                    }

                    // After a sign-in has succeeded, the web session is signed out so
                    // the next visit shows an empty sign-in page. The logout redirect comes back
                    // through this handler.
                    WebViewLogout();
                }
                else if (uri.LocalPath.Contains("logout"))
                {
                    await Framework.Error.Log.ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Information, "Fenrilor user has been logged out in WebView after logging in.");

                    logoutRedirectionSuccess = true;

                    await AfterLogout();
                }
            }
            else if (uri.Host.Contains("facebook"))
            {
                // Progress is shown even when the guard below ignores a repeated Facebook
                // navigation.
                ShowProgress(true);

                if (!facebookLoginRunning)
                {
                    facebookLoginRunning = true;
                    success = await (BindingContext as LoginFenrilorViewModel).FacebookLogin();

                    //is success is true than There is no needed return back to login site
                    if (!success.HasValue || !success.Value)
                    {
                        webView.Source = new UrlWebViewSource()
                        {
                            Url = (GetLoginUrl()),
                        };
                    }

                    // Reset only after the awaited login returns, so Facebook navigations that
                    // arrive meanwhile are ignored.
                    facebookLoginRunning = false;
                }
            }
            else if (uri.Host.Contains("accounts.google.com"))
            {
                ShowProgress(true);
                // Unlike Facebook, there is no guard here, so each Google navigation starts a new
                // login.
                success = await (BindingContext as LoginFenrilorViewModel).GoogleLogin();

                //is success is true than There is no needed return back to login site
                if (!success.HasValue || !success.Value)
                {
                    webView.Source = new UrlWebViewSource()
                    {
                        Url = (GetLoginUrl()),
                    };
                }
            }
            else if (uri.Host.Contains("www.fenrilor.example") || uri.AbsolutePath.Contains("www.fenrilor.example"))
            {
                // Links to the public site open outside the app, and the navigation itself was
                // cancelled above.
                Device.OpenUri(new Uri("https://www.fenrilor.example"));

                success = false;
            }
            else if (logoutCalled && !e.Url.Equals(GetLogoutUrl()))
            {
                await AfterLogout();
            }
            else if (uri.AbsoluteUri.Equals(GetLoginUrl()))
            {
                // The progress is hidden again once the sign-in page itself loads, for example
                // after a failed login reloaded it.
                ShowProgress(false);
            }
        }

        private string GetLoginUrl()
        {
            return "https://account.fenrilor.example/auth/realms/Fenrilor/protocol/openid-connect/auth?client_id=ev-mobile-app&redirect_uri=cz.skeleton.fenrilor%3A%2Fauth&response_type=code&scope=openid+email";
        }

        private string GetLogoutUrl()
        {
            return "https://account.fenrilor.example/auth/realms/Fenrilor/protocol/openid-connect/logout?redirect_uri=cz.skeleton.fenrilor%3A%2Flogout";
        }

        private void WebViewLogout()
        {
            webView.Source = new UrlWebViewSource()
            {
                Url = GetLogoutUrl(),
            };

            logoutCalled = true;
        }

        private async Task AfterLogout()
        {
            // This is a fallback for when the logout redirect never reached the app scheme.
            if (!logoutRedirectionSuccess)
            {
                DependencyService.Get<IWebViewCleaner>().ClearSession();
                await Framework.Error.Log.ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Information, "Cleared session in WebView after logging in.");
            }

            // When this page is the navigation root there is nothing to pop, so the whole main
            // page is switched to the home page.
            if (RootPage.RootNavigationPage.RootPage == this)
            {
                await (Application.Current.MainPage as RootPage).RedirectToHomePage();
            }
            else
            {
                await RootPage.RootNavigationPage.PopAsync();
            }

            ShowProgress(false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Mirrors OnAppearing, so the content is visible again if the page returns without the
            // login finishing.
            if (Device.RuntimePlatform == Device.Android && facebookLoginRunning)
            {
                ShowProgress(false);
            }

            webView.Navigating -= WebView_Navigating;
            webView.Navigated -= WebView_Navigated;
        }

        private void RetryButton_Clicked(object sender, EventArgs e)
        {
            // Reloads the sign-in page, and a successful result in WebView_Navigated makes the web
            // view visible again.
            webView.Source = new UrlWebViewSource()
            {
                Url = (GetLoginUrl()),
            };
        }
    }
}
