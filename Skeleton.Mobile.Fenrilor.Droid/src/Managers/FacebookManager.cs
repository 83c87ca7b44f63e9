/*
 * Singleton that runs Facebook login and turns the SDK's callbacks into an awaitable
 * SocialLoginResult. Init must first be called with the Activity, and Instance throws until then.
 * Login stores a fresh TaskCompletionSource, registers this object as the callback on
 * MainActivity's CallbackManager and starts the login. OnSuccess, OnCancel or OnError then calls
 * HandleResult, which completes the task and unregisters the callback.
 */
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Android.App;

namespace Skeleton.Mobile.Fenrilor.Droid.Managers
{
	public class FacebookManager : Java.Lang.Object, IFacebookCallback
	{
		/// <summary>
		/// Holds the result of the pending Login; each Login call replaces it, and HandleResult
		/// completes it.
		/// </summary>
		private TaskCompletionSource<SocialLoginResult> source;
		private Activity context;

		private static FacebookManager instance;

		private FacebookManager(Activity context)
		{
			this.context = context;
		}

		public static FacebookManager Instance
		{
			get
			{
				if (instance == null)
				{
					throw new System.Exception("You need to call FacebookManager.Init(Context) in MainActivity.");
				}
				else
				{
					return instance;
				}
			}
		}

		public static void Init(Activity context)
		{
			instance = new FacebookManager(context);
		}

		public async Task<SocialLoginResult> Login(string[] permissions)
		{
			source = new TaskCompletionSource<SocialLoginResult>();

			var callbackManager = MainActivity.CallbackManager;

			// Registers this object as the callback each time Login runs; HandleResult removes the
			// registration once a result arrives.
			LoginManager.Instance.RegisterCallback(callbackManager, this);
			LoginManager.Instance.SetLoginBehavior(LoginBehavior.NativeWithFallback);
			LoginManager.Instance.LogInWithReadPermissions(context, permissions);

			return await source.Task;
		}

		private async void HandleResult(string error, bool isCancelled, AccessToken token)
		{
			var res = new SocialLoginResult();
			res.Error = error;
			res.Cancelled = isCancelled;
			// Success needs no error text, no cancel and a token. For example, OnCancel gives
			// Cancelled true, Success false, and null for Id and AuthToken.
			res.Success = string.IsNullOrEmpty(error) && !isCancelled && token != null;
			res.Id = token?.UserId;
			res.AuthToken = token?.Token;

			// TrySetResult ignores a second completion, so a repeated callback cannot throw here.
			source?.TrySetResult(res);

			var callbackManager = MainActivity.CallbackManager;

			// Don't forget to unregister
			LoginManager.Instance.UnregisterCallback(callbackManager);
		}

		public void Logout()
		{
			LoginManager.Instance.LogOut();
		}

		public void OnCancel()
		{
			HandleResult(null, true, null);
		}

		public void OnError(FacebookException error)
		{
			HandleResult(error.Message, false, null);
		}

		public void OnSuccess(Java.Lang.Object result)
		{
			// The result is cast to LoginResult; its AccessToken supplies the user id and the
			// token copied into the result.
			var res = result as LoginResult;
			HandleResult(null, false, res.AccessToken);
		}
	}
}
