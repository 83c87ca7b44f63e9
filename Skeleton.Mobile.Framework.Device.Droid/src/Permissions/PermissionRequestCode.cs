/*
 * Distinct codes that tie each permission result to its request.
 */
namespace Skeleton.Mobile.Framework.Device.Droid.Permissions
{
    internal enum PermissionRequestCode
    {
        Location = 1000,
        Camera = 1001,
        CameraOnly = 1002,
        WriteExternalStorage = 1003,
        Nfc = 1004
    }
}
