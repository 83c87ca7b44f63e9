/*
 * Catches unhandled exceptions for an activity by subscribing to both the Android runtime's raiser
 * and the AppDomain event. It reports the first one through FatalErrorLog and then calls
 * KillApplication on the application. Subscription happens in OnCreate, is repeated in OnResume
 * only when hasHandler shows none is active, and is removed in OnDestroy. Both events are static,
 * so each live instance holds its own subscription.
 */
using Android.Runtime;
using Skeleton.Mobile.Framework.Device.Droid.Applications;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using AndroidX.AppCompat.App;
using Android.OS;

namespace Skeleton.Mobile.Framework.Controls.Droid.Activities
{
    /// <summary>
    /// Třída s implementace obsluhy výjimek
    /// </summary>
    public class SupportExceptionActivity : AppCompatActivity
    {
        /// <summary>
        /// Set by whichever handler runs first, so one instance reports at most one exception even
        /// when both events fire for the same failure.
        /// </summary>
        private bool wasHandled;
        private bool hasHandler;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentException;
            AppDomain.CurrentDomain.UnhandledException += AppDomainException;
            hasHandler = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (!hasHandler)
            {
                AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentException;
                AppDomain.CurrentDomain.UnhandledException += AppDomainException;
                hasHandler = true;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentException;
            AppDomain.CurrentDomain.UnhandledException -= AppDomainException;
            hasHandler = false;
        }

        private void AppDomainException(object sender, UnhandledExceptionEventArgs e)
        {
            if (!wasHandled)
            {
                wasHandled = true;
                HandleException(e.ExceptionObject as Exception);
            }
        }

        /// <summary>
        /// Nastala chyba v aplikaci
        /// </summary>
        void AndroidEnvironmentException(object sender, RaiseThrowableEventArgs e)
        {
            if (!wasHandled)
            {
                wasHandled = true;
                // Marking the throwable as handled tells the Android runtime that this handler has
                // taken care of it.
                e.Handled = true;
                this.HandleException(e.Exception);
            }
        }

        /// <summary>
        /// Zpracovat chybu
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual async void HandleException(Exception e)
        {
            // Logging finishes first. The continuation ends the process only when the application
            // derives from the device tracker application; otherwise the app keeps running after
            // the log.
            await FatalErrorLog.Instance.HandleException(e, false).ContinueWith((s) =>
            {
                if (this.Application is ActivityTrackerApplication)
                {
                    (this.Application as ActivityTrackerApplication).KillApplication();
                }
            });
        }
    }
}
