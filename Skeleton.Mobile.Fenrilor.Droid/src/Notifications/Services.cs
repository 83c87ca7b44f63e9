/*
 * Holds the process-wide INotifications implementation and creates the Android one lazily on first
 * read. The setter replaces it, and setting null makes the next read create a new instance.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Droid.DependencyServices;


namespace Skeleton.Mobile.Fenrilor.Droid.Notifications
{
    public static class Services
    {
        public static INotifications AndroidNotifications
        {
            get
            {
                if (androidNotifications == null)
                {
                    androidNotifications = new DependencyServices.Notifications();
                }

                return androidNotifications;
            }

            set => androidNotifications = value;
        }

        private static INotifications androidNotifications;
    }
}
