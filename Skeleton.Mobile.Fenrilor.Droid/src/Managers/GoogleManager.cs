/*
 * Singleton that drives Google sign-in through a GoogleApiClient and returns the outcome as an
 * awaitable SocialLoginResult. Init stores the Activity and the client id used to request an ID
 * token, and Instance throws until Init has run. GetGoogleClient builds the client once and waits
 * for a connection callback; LoginAsync then launches the sign-in intent with request code 9001.
 * The result does not come back here by itself: HandleAuthResult must be called with the
 * GoogleSignInResult, which it maps to success, cancel or error before completing the task that
 * LoginAsync created.
 */
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using Xamarin.Essentials;
using Android.App;
using Android.Content;

using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Android.OS;
using Android.Gms.Common;
using AndroidX.Fragment.App;

namespace Skeleton.Mobile.Fenrilor.Droid.Managers
{
	public class GoogleManager : Java.Lang.Object, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
	{
		private GoogleApiClient googleSignInClient;
		private TaskCompletionSource<SocialLoginResult> source;
		/// <summary>
		/// Completed by the connection callbacks: true on connect, false on failure or suspension.
		/// </summary>
		private TaskCompletionSource<bool> connectedGoogleClientSource;
		private Activity context;
		private string clientId;
		/// <summary>
		/// Request code passed to StartActivityForResult so the sign-in activity result can be told
		/// apart from other results.
		/// </summary>
		public const int GoogleLoginResultCode = 9001;

		private static GoogleManager instance;

		private GoogleManager(Activity context, string clientId)
		{
			this.context = context;
			this.clientId = clientId;
		}

		public static GoogleManager Instance
		{
			get
			{
				if (instance == null)
				{
					throw new System.Exception("You need to call GoogleManager.Init(Context) in MainActivity.");
				}
				else
				{
					return instance;
				}
			}
		}

		public static void Init(Activity context, string clientId)
		{
			instance = new GoogleManager(context, clientId);
		}

		/// <summary>
		/// Starts sign-in without creating a TaskCompletionSource. HandleAuthResult can then only
		/// complete a source left by an earlier LoginAsync, if one exists.
		/// </summary>
		public async void Login()
		{
			var googleClient = await GetGoogleClient();
			var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(googleClient);
			context.StartActivityForResult(signInIntent, GoogleLoginResultCode);
		}

		public async Task<SocialLoginResult> LoginAsync()
		{
			// Created before awaiting the client, so a result that arrives during sign-in has a
			// task to complete.
			source = new TaskCompletionSource<SocialLoginResult>();
			var googleClient = await GetGoogleClient();
			var signInIntent = Auth.GoogleSignInApi.GetSignInIntent(googleClient);
			context.StartActivityForResult(signInIntent, GoogleLoginResultCode);
			return await source.Task;
		}

		/// <summary>
		/// Connects the client first if needed, then returns whether Google reported the sign-out
		/// as successful.
		/// </summary>
		public async Task<bool> Logout()
		{
			var googleClient = await GetGoogleClient();
			var result = await Auth.GoogleSignInApi.SignOut(googleClient);
			return result.Status.IsSuccess;
		}

		private async Task<GoogleApiClient> GetGoogleClient()
		{
			// The client is built and awaited only once; later calls reuse it without waiting.
			if (googleSignInClient == null)
			{
				connectedGoogleClientSource = new TaskCompletionSource<bool>();
				var googleSignInOptions = new Android.Gms.Auth.Api.SignIn.GoogleSignInOptions
					.Builder(Android.Gms.Auth.Api.SignIn.GoogleSignInOptions.DefaultSignIn)
					.RequestEmail()
					.RequestId()
					.RequestIdToken(clientId)
					.Build();
				// EnableAutoManage ties the connection to the Activity's lifecycle and needs a
				// FragmentActivity, which is why context is cast.
				googleSignInClient = new GoogleApiClient.Builder(context)
					.EnableAutoManage(context as FragmentActivity, this)
					.AddConnectionCallbacks(this)
					.AddOnConnectionFailedListener(this)
					.AddApi(Auth.GOOGLE_SIGN_IN_API, googleSignInOptions)
					.Build();
				// Waits for OnConnected, OnConnectionFailed or OnConnectionSuspended. The bool is
				// not inspected, so the client is returned whether or not it connected.
				await connectedGoogleClientSource.Task;
			}
			return googleSignInClient;
		}

		// Failed connection
		public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
		{
			connectedGoogleClientSource?.TrySetResult(false);
		}

		// Success connection
		public void OnConnected(Bundle connectionHint)
		{
			connectedGoogleClientSource?.TrySetResult(true);
		}

		//Suspend connection
		public void OnConnectionSuspended(int cause)
		{
			connectedGoogleClientSource?.TrySetResult(false);
		}

		public void HandleAuthResult(GoogleSignInResult result)
		{
			// Checked in order: success, then the cancel status code, then the failure status
			// code. Any other code becomes "Error code: " plus the number, so code 8 gives "Error
			// code: 8".
			if (result.IsSuccess && result.Status.IsSuccess)
			{
				HandleResult(null, false, result);
			}
			else if (result.Status.StatusCode == GoogleSignInStatusCodes.SignInCancelled)
			{
				HandleResult(null, true, result);
			}
			else if (result.Status.StatusCode == GoogleSignInStatusCodes.SignInFailed)
			{
				HandleResult(result.Status.StatusMessage, false, result);
			}
			else
			{
				HandleResult("Error code: " + result.Status.StatusCode, false, result);
			}
		}

		private void HandleResult(string error, bool isCancelled, GoogleSignInResult result)
		{
			var res = new SocialLoginResult();
			res.Error = error;
			res.Cancelled = isCancelled;
			// Success needs no error, no cancel and a signed-in account. Id and AuthToken come
			// from that account's id and ID token, or are null when there is no account.
			res.Success = string.IsNullOrEmpty(error) && !isCancelled && result?.SignInAccount != null;
			res.Id = result?.SignInAccount?.Id;
			res.AuthToken = result?.SignInAccount?.IdToken;
			// Does nothing when no LoginAsync has created a source; TrySetResult ignores a
			// repeated completion.
			source?.TrySetResult(res);
		}
	}
}
