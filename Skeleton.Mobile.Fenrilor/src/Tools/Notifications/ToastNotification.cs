/*
 * Shows a message as a long-duration toast through the device dialog service.
 */
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Tools.Notifications
{
    public static class ToastNotification
    {
        public static void Notify(string message)
        {
            Device.Instance.Dialogs.ShowToast(message, Length.Long);
        }
    }
}
