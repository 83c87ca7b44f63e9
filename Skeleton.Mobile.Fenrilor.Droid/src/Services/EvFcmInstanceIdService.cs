/*
 * Handles Firebase instance-ID events: when the base service passes in a new registration token,
 * the token is logged as a debug record and then used to refresh this user's device registration.
 */
using System.Threading;
using Android.App;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Controls.Droid.PushNotification.Services;

namespace Skeleton.Mobile.Fenrilor.Droid.Services
{
    /// <summary>
    /// Exported = false keeps other apps from starting this service.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    internal class EvFcmInstanceIdService : FcmInstanceIdService
    {
        protected override string SenderId => "YOUR_FCM_SENDER_ID";
        protected override string AppId => "Fenrilor";

        protected override async void RegisterDevice(string appId, string token)
        {
            await Framework.Error.Log.ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Debug, "FCM Registration Token: " + token, "PushRegistrationService.OnHandleIntent", "Registration Completed");
            // Runs only after the debug record has been awaited; CancellationToken.None means the
            // refresh cannot be cancelled.
            await UserManager.Instance.RefreshDeviceRegistration(token, CancellationToken.None);
        }
    }
}
