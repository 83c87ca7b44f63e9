/*
 * Hosts Google Play services' native SignInButton for a shared GoogleLoginButton element. On the
 * first element change the renderer subscribes to the three outcome events of the GoogleManager
 * singleton. It also wires the button's click to GoogleManager.Instance.Login, so a tap starts
 * sign-in. The result comes back later through those events, and each is relayed to the matching
 * command on the element. Dispose removes the click handler and the subscriptions once, then
 * disposes the button.
 */
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Skeleton.Mobile.Fenrilor.Controls;
using Skeleton.Mobile.Fenrilor.Droid.Managers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Fenrilor.Droid.Renderers
{
    public class GoogleLoginButtonRenderer : ViewRenderer
    {
        /// <summary>
        /// Keeps the cleanup in Dispose from running more than once.
        /// </summary>
        private bool disposed;

        public GoogleLoginButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            // Only the first element change builds the button; no element property is read here,
            // so any element type works.
            if (Control == null)
            {
                GoogleManager.Instance.LoginSucceeded += Instance_LoginSucceeded;
                GoogleManager.Instance.LoginFailed += Instance_LoginFailed;
                GoogleManager.Instance.LoginCanceled += Instance_LoginCanceled;

                var googleNative = new SignInButton(base.Context);


                googleNative.Click += GoogleNativeBtn_Click;

                SetNativeControl(googleNative);
            }
        }

        /// <summary>
        /// When the element is not a GoogleLoginButton or the command is unset, the call is
        /// skipped.
        /// </summary>
        private void Instance_LoginCanceled(object sender, EventArgs e)
        {
            (Element as GoogleLoginButton)?.OnCancel?.Execute(null);
        }

        private void Instance_LoginFailed(object sender, string e)
        {
            (Element as GoogleLoginButton)?.OnError?.Execute(e);
        }

        private void Instance_LoginSucceeded(object sender, Backend.Models.SocialLoginResult e)
        {
            (Element as GoogleLoginButton)?.OnSuccess?.Execute(e);
        }

        void GoogleNativeBtn_Click(object sender, EventArgs e)
        {
            // The outcome is not returned here; it arrives through the events subscribed in
            // OnElementChanged.
            GoogleManager.Instance.Login();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                // Subscriptions and the click handler exist only if the control was created, so a
                // null Control means nothing to detach.
                if (Control != null)
                {
                    (Control as SignInButton).Click -= GoogleNativeBtn_Click;
                    GoogleManager.Instance.LoginSucceeded -= Instance_LoginSucceeded;
                    GoogleManager.Instance.LoginFailed -= Instance_LoginFailed;
                    GoogleManager.Instance.LoginCanceled -= Instance_LoginCanceled;
                    Control.Dispose();
                }
                disposed = true;
            }
            // The base cleanup runs on every call, including repeated ones.
            base.Dispose(disposing);
        }
    }
}
