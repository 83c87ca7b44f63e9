/*
 * An abstract Android application base that, on creation, installs an Android device object as the
 * shared Device.Instance, built from the application context and the assembly a subclass supplies.
 * CurrentActivity holds whatever activity was last passed to ActivityOnResume and stays null until
 * that happens. IsApplicationInForeground scans the running processes for a foreground one named
 * after this package.
 */
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Skeleton.Mobile.Framework.Device;
using Application = Android.App.Application;
using AndroidDevice = Skeleton.Mobile.Framework.Device.Droid.Device;

namespace Skeleton.Mobile.Framework.Device.Droid.Applications
{
    public abstract class ActivityTrackerApplication : Application
    {
        public abstract Assembly ExecutingAssembly { get; }

        public ActivityTrackerApplication(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();

            // base.OnCreate runs first, and only then is the device built, so later code reading
            // Device.Instance sees this object; ExecutingAssembly comes from the subclass.
            Skeleton.Mobile.Framework.Device.Device.Instance = new AndroidDevice(ApplicationContext, ExecutingAssembly);
        }

        public virtual void ActivityOnResume(Activity activity)
        {
            currentActivity = activity;
        }

        public void KillApplication()
        {
            // Ends the whole process by its own pid at once, rather than finishing activities.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        public Activity CurrentActivity
        {
            get { return currentActivity; }
        }

        private Activity currentActivity;

        public bool IsApplicationInForeground
        {
            get
            {
                ActivityManager activityManager = (ActivityManager)ApplicationContext.GetSystemService(ActivityService);

                IList<ActivityManager.RunningAppProcessInfo> runningProcesses = activityManager.RunningAppProcesses;
                // A null process list is treated as not in foreground.
                if (runningProcesses == null)
                {
                    return false;
                }

                string packageName = ApplicationContext.PackageName;
                foreach (ActivityManager.RunningAppProcessInfo processInfo in runningProcesses)
                {
                    if (processInfo.Importance == Importance.Foreground)
                    {
                        // The name must equal the package name exactly, so a process named like
                        // "package:remote" does not count.
                        if (processInfo.ProcessName == packageName)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
