/*
 * Extends the device-level tracker application so that application start, activity creation,
 * resume and pause are written to ErrorLog, labelled with each activity's full type name. The
 * methods are async void, so callers such as SupportTrackedActivity go on without waiting for the
 * log write.
 */
using Skeleton.Mobile.Framework.Error.Log;
using System;
using Android.App;
using Skeleton.Mobile.Framework.Device.Droid.Applications;

namespace Skeleton.Mobile.Framework.Controls.Droid.Applications
{
    public abstract class ActivityTrackerApplication : Device.Droid.Applications.ActivityTrackerApplication
    {
        public ActivityTrackerApplication(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
           : base(javaReference, transfer)
        {
        }

        public async override void OnCreate()
        {
            base.OnCreate();
            await ErrorLog.Instance.AppStarted();
        }

        public async void ActivityOnCreate(Activity activity)
        {
            base.ActivityOnResume(activity);

            await ErrorLog.Instance.AddRecord(ErrorTypes.Event,
                $"{activity.GetType().FullName} - OnCreate", false);
        }

        /// <summary>
        /// Empty hook called from OnStart of tracked activities; subclasses override it to react,
        /// as with ActivityOnStop.
        /// </summary>
        public virtual void ActivityOnStart(Activity activity)
        {
        }

        public override async void ActivityOnResume(Activity activity)
        {
            base.ActivityOnResume(activity);
            // Reports the resumed activity as the current page.
            await ErrorLog.Instance.OnPageChanged(activity.GetType().FullName);
        }

        public async void ActivityOnPause(Activity activity)
        {
            base.ActivityOnResume(activity);
            await ErrorLog.Instance.AddRecord(ErrorTypes.Event,
                $"{activity.GetType().FullName} - OnPause", false);
        }

        public virtual void ActivityOnStop(Activity activity)
        {
            
        }
    }
}
