// Stands in for the Android permissions manager: the person at the host refuses every permission.
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Permissions;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Every check and request gives the same finished false task at once; no prompt is shown,
    /// whatever canShowDialog says.
    /// </summary>
    public class PermissionsManager : AbsPermissionsManager
    {
        private static readonly Task<bool> Refused = Task.FromResult(false);

        public override Task<bool> RequestLocationInUsePermission(bool canShowDilog = true) => Refused;
        public override Task<bool> RequestLocationAlwaysPermission(bool acceptInUse, bool canShowDialog = true) => Refused;
        public override Task<bool> GetLocationInUsePermission() => Refused;
        public override Task<bool> GetLocationAlwaysPermission() => Refused;

        public override Task<bool> RequestCameraPermission(bool canShowDialog = true) => Refused;
        public override Task<bool> GetCameraPermission() => Refused;

        public override Task<bool> RequestWriteExternalStoragePermission(bool canShowDilog = true) => Refused;
        public override Task<bool> GetWriteExternalStoragePermission() => Refused;

        public override Task<bool> RequestNfcPermission(bool canShowDilog = true) => Refused;
        public override Task<bool> GetNfcPermission() => Refused;
    }
}
