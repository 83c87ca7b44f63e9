/*
 * Android Facebook sign-in service that forwards to the FacebookManager singleton, passing the
 * requested read permissions through; FacebookManager.Init must have run or Instance throws.
 */
using System;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Droid.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
    public class FacebookLogin : IFacebookLogin
    {
		public async Task<SocialLoginResult> Login(string[] permissions)
		{
			return await FacebookManager.Instance.Login(permissions);
		}

		public void Logout()
		{
			FacebookManager.Instance.Logout();
		}
	}
}
