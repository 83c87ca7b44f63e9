/*
 * Adds lifecycle tracking on top of the exception handling of its base class. Each overridden
 * callback runs the base implementation first. It then passes the activity to the matching
 * ActivityOn method of the application, but only when the application context is the controls'
 * ActivityTrackerApplication. Otherwise the callbacks add nothing. Destruction is not forwarded.
 */
using Android.OS;

namespace Skeleton.Mobile.Framework.Controls.Droid.Activities
{
    /// <summary>
    /// Activita s možností trackování (sledování v logu
    /// </summary>
    public class SupportTrackedActivity : SupportExceptionActivity
    {   
        /// <summary>
        ///     Called when [create].
        /// </summary>
        /// <param name="savedInstanceState">The bundle.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // From Lollipop on, the window is made responsible for drawing the system bar
            // backgrounds, so status and navigation bar colours set on the window take effect.
            // Earlier versions lack this flag.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            }

            // The type check keeps these activities usable under any other Application class;
            // there, tracking is simply skipped.
            if (this.ApplicationContext is Applications.ActivityTrackerApplication)
            {
                (this.ApplicationContext as Applications.ActivityTrackerApplication).ActivityOnCreate(this);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (this.ApplicationContext is Applications.ActivityTrackerApplication)
            {
                (this.ApplicationContext as Applications.ActivityTrackerApplication).ActivityOnStart(this);
            }
        }

        /// <summary>
        ///     Called when [resume].
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (this.ApplicationContext is Applications.ActivityTrackerApplication)
            {
                (this.ApplicationContext as Applications.ActivityTrackerApplication).ActivityOnResume(this);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (this.ApplicationContext is Applications.ActivityTrackerApplication)
            {
                (this.ApplicationContext as Applications.ActivityTrackerApplication).ActivityOnPause(this);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (this.ApplicationContext is Applications.ActivityTrackerApplication)
            {
                (this.ApplicationContext as Applications.ActivityTrackerApplication).ActivityOnStop(this);
            }
        }
    }
}
