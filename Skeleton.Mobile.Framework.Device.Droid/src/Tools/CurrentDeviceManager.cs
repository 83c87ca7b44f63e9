/*
 * Reports operating system, build and memory figures for the Android device. It reads Build
 * constants and the Java runtime again on each property access. Only the unique device id uses the
 * stored Context, which RefreshContext replaces.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Java.Lang;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Device.Droid.Tools
{
	public class CurrentDeviceManager : AbsCurrentDeviceManager, IContextTool
	{
		Context context;

		public override string OS => "Android";
		public override string OSVersion => Build.VERSION.Release;
		public override string DeviceType => Build.Model + " " + Build.Device + " (" + Build.Product + ")";
		/// <summary>
		/// This is the runtime's heap limit minus the heap it has allocated so far, so these are
		/// process heap figures. For example, a 256 MB limit with 40 MB allocated gives 216 MB.
		/// </summary>
		public override ulong AvailableMemory => TotalMemory - UsingMemory;
		public override ulong TotalMemory => (ulong)Runtime.GetRuntime().MaxMemory();
        public override ulong UsingMemory => (ulong)Runtime.GetRuntime().TotalMemory();
        /// <summary>
        /// Reads the Android ID secure setting through the current Context's content resolver.
        /// </summary>
        public override string UniqueDeviceId => Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        public override string PushNotificationPlatformId => "google";

        public override int SdkInt => (int) Build.VERSION.SdkInt;



    public CurrentDeviceManager(Context context)
		{
			this.context = context;
		}

		public void RefreshContext(Context context)
		{
			this.context = context;
		}
	}
}
