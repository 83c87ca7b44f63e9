/*
 * Android implementation of the app's Apple sign-in service: both calls go straight to the shared
 * AppleManager singleton, so that manager must be ready before Login or Logout is used, and its
 * result comes back unchanged.
 */
using System;
using System.Threading.Tasks;
using Android.App;

using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Droid.Managers;
using AndroidX.AppCompat.App;
using Skeleton.Mobile.Framework.Controls.Droid.Fonts;
using Skeleton.Mobile.Framework.Device;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
    class AppleLogin : IAppleLogin
    {
        public async Task<SocialLoginResult> Login()
        {
            return await AppleManager.Instance.Login();
        }

        public void Logout()
        {
            AppleManager.Instance.Logout();
        }
    }
}
