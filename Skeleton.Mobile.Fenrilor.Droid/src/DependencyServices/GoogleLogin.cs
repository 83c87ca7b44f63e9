/*
 * Android Google sign-in service that forwards to the GoogleManager singleton. Login uses the
 * awaitable LoginAsync path, and Logout awaits sign-out but discards its success flag.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Droid.Managers;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
	public class GoogleLogin : IGoogleLogin
    {
		public async Task<SocialLoginResult> Login()
		{
			return await GoogleManager.Instance.LoginAsync();
		}

		public async Task Logout()
		{
			await GoogleManager.Instance.Logout();
		}
	}
}
