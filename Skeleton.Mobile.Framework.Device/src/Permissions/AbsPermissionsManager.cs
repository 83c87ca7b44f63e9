/*
 * Declares platform permission checks for location, camera, external storage and NFC. Each Get
 * method reports the current state as a bool. Each Request method takes a flag, true by default,
 * for whether a dialog may be shown, and the always-on location request also takes acceptInUse.
 */
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Permissions
{
    public abstract class AbsPermissionsManager
    {
        public abstract Task<bool> RequestLocationInUsePermission(bool canShowDilog = true);
        public abstract Task<bool> RequestLocationAlwaysPermission(bool acceptInUse, bool canShowDialog = true);
        public abstract Task<bool> GetLocationInUsePermission();
        public abstract Task<bool> GetLocationAlwaysPermission();

        public abstract Task<bool> RequestCameraPermission(bool canShowDialog = true);
        public abstract Task<bool> GetCameraPermission();

        public abstract Task<bool> RequestWriteExternalStoragePermission(bool canShowDilog = true);
        public abstract Task<bool> GetWriteExternalStoragePermission();

        public abstract Task<bool> RequestNfcPermission(bool canShowDilog = true);
        public abstract Task<bool> GetNfcPermission();
    }
}
