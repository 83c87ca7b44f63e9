/*
 * Holds one shared notifications service, resolved from DependencyService on first read and then
 * cached; a null resolution is retried on the next read.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools.Notifications
{
    public static class CrossNotifications
    {
        static INotifications current;
        public static INotifications Current
        {
            get { return current ?? (current = DependencyService.Get<INotifications>()); }
            set { current = value; }
        }
    }
}
