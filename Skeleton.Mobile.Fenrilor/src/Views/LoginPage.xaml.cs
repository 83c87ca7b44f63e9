/*
 * Hosts the sign-in web view. On appearing, the page hooks the navigation events and loads the
 * OpenID Connect authorization URL once. Each navigation is then checked, and callbacks are
 * cancelled and rerouted. The custom-scheme auth callback passes its query to the view model
 * login, and the page then loads the logout URL. The logout callback, or any later navigation,
 * ends in AfterLogout and the home page. Facebook and Google hosts are handed to view model
 * logins, and the login URL is reloaded if they fail. Four bool fields carry state between these
 * asynchronous event callbacks.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using System;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : FenrilorPage
    {
        /// <summary>
        /// Set after the first load, so a later OnAppearing keeps the current page instead of
        /// reloading the login URL.
        /// </summary>
        bool webViewInitialized;
        /// <summary>
        /// Stops a second Facebook login from starting while one is still awaited. On Android,
        /// OnAppearing and OnDisappearing also read it to toggle the progress view.
        /// </summary>
        bool facebookLoginRunning;
        /// <summary>
        /// Set by WebViewLogout. After that, the next navigation that matches no other branch
        /// finishes the flow through AfterLogout.
        /// </summary>
        bool logoutCalled;
        /// <summary>
        /// Set when the logout callback arrives, which tells AfterLogout it does not need to clear
        /// the session itself.
        /// </summary>
        bool logoutRedirectionSuccess;
        public LoginPage ()
        {
            InitializeComponent();
            logoutCalled = false;
            logoutRedirectionSuccess = false;
            this.BindingContext = new LoginViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The page can disappear and reappear during a Facebook login, and OnDisappearing
            // hides the progress view meanwhile, so it is shown again here.
            if(Device.RuntimePlatform == Device.Android && facebookLoginRunning)
            {
                ShowProgress(start:true);
            }
            // OnDisappearing detaches these handlers, so attaching them on every appearance does
            // not add them twice.
            webView.Navigating += WebView_Navigating;
            webView.Navigated += WebView_Navigated;
            if(!webViewInitialized)
            {
                webView.Source = new UrlWebViewSource { Url = GetLoginUrl() };
                webViewInitialized = true;
            }
        }

        private void WebView_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            #pragma warning disable CS4014
            ErrorLog.Instance.StartAddRecord(ErrorTypes.INF, $"Result:{e.Result}, Url:{e.Url}, NavigationEvent:{e.NavigationEvent}", "WebView_Navigated called");
            #pragma warning restore CS4014
            // These URLs are cancelled in WebView_Navigating, so their result says nothing about
            // the page shown. Returning early keeps the current visibility.
            if (e.Url.StartsWith("cz.skeleton.fenrilor", StringComparison.InvariantCulture) ||
                e.Url.Contains("facebook") || e.Url.Contains("accounts.google.com"))
            {
                return;
            }
            // The error panel and the web view are switched in opposite directions, so exactly one
            // of them is visible.
            errorMessage.IsVisible = e.Result != WebNavigationResult.Success;
            webView.IsVisible = e.Result == WebNavigationResult.Success;
        }

        #pragma warning disable IDE1006 // Naming Styles
        #pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// Exactly one of the content and the progress bar is visible at a time.
        /// </summary>
        void ShowProgress(bool start)
        {
            content.IsVisible = !start;
            progressBar.IsVisible = start;
        }
        #pragma warning restore IDE0060 // Remove unused parameter
        #pragma warning restore IDE1006 // Naming Styles

        
        async void WebView_Navigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            var uri = new Uri(e.Url);
			// This first block only decides e.Cancel. That flag has to be set before the handler
			// reaches its first await, because the event is handed back to the web view at that
			// point.
			if (uri.Scheme == "cz.skeleton.fenrilor" && uri.LocalPath.Contains("auth"))
			{
				// this is our callback, cancel the flow in the web view
				e.Cancel = true;
			}
            else if(uri.Host.Contains("facebook"))
            {
                e.Cancel = true;
            }
            else if(uri.Host.Contains("accounts.google.com"))
            {
                e.Cancel = true;
            }
            else if(uri.Host.Contains("www.ticketdesk.example") || uri.AbsolutePath.Contains("www.ticketdesk.example"))
            {
                e.Cancel = true;
            }

            // The handler returns to the web view here, so nothing after this line can change
            // cancellation.
            await Task.Yield();

            await ErrorLog.Instance.AddRecord(ErrorTypes.INF, $"Cancel:{e.Cancel}, Url:{e.Url}", "WebView_Navigation called");
            if(uri.Scheme == "cz.skeleton.fenrilor")
            {
                if(uri.LocalPath.Contains("auth"))
                {
					ShowProgress(start:true);
                    // With response_type=code, the query carries the authorization code. The web
                    // view session is logged out whatever the result.
                    bool? loginSuccess = await (BindingContext as LoginViewModel).FenrilorLogin(uri.Query);
                    //logoutAfterLogin
                    WebViewLogout();
                }
                else if(uri.LocalPath.Contains("logout"))
                {
                    await ErrorLog.Instance.AddRecord(ErrorTypes.INF, "Fenrilor user has been logged out in WebView after logging in.");
                    logoutRedirectionSuccess = true;
                    // Because the redirect flag is now true, AfterLogout skips clearing the
                    // session.
                    await AfterLogout();
                }
            }
            else if(uri.Host.Contains("facebook"))
            {
                ShowProgress(start:true);
                if(!facebookLoginRunning)
                {
                    //userFixDoNotAllowSameRequestMultipleTimes
                    facebookLoginRunning = true;
                    bool? loginSuccess = await (BindingContext as LoginViewModel).FacebookLogin();

                    // Null and false are both treated as failure, and the login page is loaded
                    // again.
                    if(loginSuccess == null || loginSuccess == false)
                    {
                        webView.Source = new UrlWebViewSource { Url = GetLoginUrl() };
                    }
                    facebookLoginRunning = false;
                }
            }
            else if(uri.Host.Contains("accounts.google.com"))
            {
                ShowProgress(start:true);
                bool? loginSuccess = await (BindingContext as LoginViewModel).GoogleLogin();

                if(loginSuccess == null || loginSuccess == false)
                {
                    webView.Source = new UrlWebViewSource { Url = GetLoginUrl() };
                }
            }
            else if(uri.Host.Contains("www.ticketdesk.example") || uri.AbsolutePath.Contains("www.ticketdesk.example"))
            {
                //Leave Web View -> Open www
                Device.OpenUri(new Uri("https://www.ticketdesk.example"));
            }
            else if (logoutCalled)
            {
                // The logout URL was requested but the navigation went elsewhere. The redirect
                // flag is still false here, so AfterLogout clears the web view session through the
                // platform service.
                await AfterLogout();
            }
            else if(uri.AbsoluteUri.Equals(GetLoginUrl()))
            {
                // Reaching the login URL means it is ready to use, so the progress view is hidden.
                ShowProgress(start:false);
            }
        }

        string GetLoginUrl()
        {
            // The redirect_uri decodes to cz.skeleton.fenrilor:/auth, which WebView_Navigating
            // matches by scheme and an "auth" path.
            return "https://account.ticketdesk.example/auth/realms/Fenrilor/protocol/openid-connect/auth?client_id=YOUR_CLIENT_ID&redirect_uri=cz.skeleton.fenrilor%3A%2Fauth&response_type=code&scope=openid+email";
        }
        string GetLogoutUrl()
        {
            return "https://account.ticketdesk.example/auth/realms/Fenrilor/protocol/openid-connect/logout?redirect_uri=cz.skeleton.fenrilor%3A%2Flogout";
        }

        void WebViewLogout()
        {
            webView.Source = new UrlWebViewSource { Url = GetLogoutUrl() };
            logoutCalled = true;
        }

        async Task AfterLogout()
        {
            if (!logoutRedirectionSuccess)
            {
                DependencyService.Get<IWebViewCleaner>().ClearSession();
                await ErrorLog.Instance.AddRecord(ErrorTypes.INF, "Cleared session in WebView after logging in.");
            }
            // Navigates through the root page first and only then restores the content view.
            await (Application.Current.MainPage as RootPage).RedirectToHomePage();
            ShowProgress(false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Mirrors OnAppearing, so the progress view is not left showing while the page is
            // hidden.
            if(Device.RuntimePlatform == Device.Android && facebookLoginRunning == true)
            {
                ShowProgress(start:false);
            }
            webView.Navigating -= WebView_Navigating;
            webView.Navigated -= WebView_Navigated;   
        }

        private void RetryButton_Clicked(object sender, EventArgs e)
        {
            // Reloads the login URL. WebView_Navigated then hides the error panel again if the
            // load succeeds.
            webView.Source = new UrlWebViewSource { Url = GetLoginUrl() };
        }
    }
}
