// Stands in for the Android head's Facebook, Google and Apple sign-ins (their SDKs' sign-in screens): each
// signs in at once and hands the app a token of its kind, which stubs/Server takes for the account it was
// started with (an Apple token is a code that the sign-in service exchanges).
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class FacebookLogin : IFacebookLogin
    {
        public Task<SocialLoginResult> Login(string[] permissions)
        {
            return Task.FromResult(new SocialLoginResult { Success = true, Id = "host-facebook-user", AuthToken = "facebook-" + Guid.NewGuid().ToString("N") });
        }

        public void Logout()
        {
        }
    }

    public class GoogleLogin : IGoogleLogin
    {
        public Task<SocialLoginResult> Login()
        {
            return Task.FromResult(new SocialLoginResult { Success = true, Id = "host-google-user", AuthToken = "google-" + Guid.NewGuid().ToString("N") });
        }

        public Task Logout()
        {
            return Task.CompletedTask;
        }
    }

    public class AppleLogin : IAppleLogin
    {
        public Task<SocialLoginResult> Login()
        {
            return Task.FromResult(new SocialLoginResult { Success = true, Id = "host-apple-user", AuthToken = "apple-" + Guid.NewGuid().ToString("N") });
        }

        public void Logout()
        {
        }
    }
}
