/*
 * Opens this app's store listing, with a link built from the running package name, through a view
 * intent limited to the com.android.vending package.
 */
using System;
using Android.Content;
using Android.Net;

using Skeleton.Mobile.Fenrilor.DependencyServices;
using Android.App;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
	public class StoreLinker : IStoreLinker
    {
		// Opens playstore inside of playstore app
		public void OpenStoreOnThis()
		{
			var intent = new Intent(Intent.ActionView);
			// NewTask is required because the activity is started from the application context
			// rather than from an Activity.
			intent.AddFlags(ActivityFlags.NewTask);
			intent.SetData(Android.Net.Uri.Parse($"https://play.google.com/store/apps/details?id={Application.Context.PackageName}"));
			intent.SetPackage("com.android.vending");
			Application.Context.StartActivity(intent);
		}
	}
}
