/*
 * Hosts the Facebook SDK's native LoginButton for a shared FacebookLoginButton element and relays
 * the login outcome back to it. On the first element change the renderer subscribes to the three
 * outcome events of the FacebookManager singleton. It then builds the button with the element's
 * read permissions and registers it with MainActivity's callback manager, with FacebookManager as
 * the callback. Each event goes to the matching command on the current element. Dispose undoes the
 * registration and the subscriptions, since otherwise the long-lived singleton would keep
 * referencing and calling this renderer.
 */
using Android.Content;
using Skeleton.Mobile.Fenrilor.Controls;
using Skeleton.Mobile.Fenrilor.Droid.Managers;
using System;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Fenrilor.Droid.Renderers
{
    public class FacebookLoginButtonRenderer : ViewRenderer
    {
        /// <summary>
        /// Makes the cleanup in Dispose run at most once, however often Dispose is called.
        /// </summary>
        private bool disposed;

        public FacebookLoginButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            // Only the first element change creates the control, so the permissions are read from
            // the first element only.
            if (Control == null)
            {
                FacebookManager.Instance.LoginSucceeded += Instance_LoginSucceeded;
                FacebookManager.Instance.LoginFailed += Instance_LoginFailed;
                FacebookManager.Instance.LoginCanceled += Instance_LoginCanceled;

                // The renderer must be paired with a FacebookLoginButton, because
                // element.Permissions is read without a null check.
                var element = e.NewElement as FacebookLoginButton;

                LoginButton fbLoginButton = new LoginButton(context: base.Context);
                // NativeWithFallback signs in through the installed Facebook app when possible and
                // otherwise falls back to a web dialog.
                fbLoginButton.LoginBehavior = Xamarin.Facebook.Login.LoginBehavior.NativeWithFallback;
                fbLoginButton.SetReadPermissions(element.Permissions);
                // Login results flow through MainActivity.CallbackManager into
                // FacebookManager.Instance, which raises the events subscribed above; Dispose
                // unregisters from the same manager.
                fbLoginButton.RegisterCallback(MainActivity.CallbackManager, FacebookManager.Instance);

                SetNativeControl(fbLoginButton);
            }
        }

        /// <summary>
        /// If the element is gone or of another type, or the command is unset, the
        /// null-conditionals turn the call into a no-op.
        /// </summary>
        private void Instance_LoginCanceled(object sender, EventArgs e)
        {
            (Element as FacebookLoginButton)?.OnCancel?.Execute(null);
        }

        /// <summary>
        /// The failure message is passed on as the command parameter.
        /// </summary>
        private void Instance_LoginFailed(object sender, string e)
        {
            (Element as FacebookLoginButton)?.OnError?.Execute(e);
        }

        private void Instance_LoginSucceeded(object sender, Backend.Models.SocialLoginResult e)
        {
            (Element as FacebookLoginButton)?.OnSuccess?.Execute(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                // Control is null only if no element change ever ran, and then no subscriptions
                // were made, so there is nothing to undo.
                if (Control != null)
                {
                    (Control as LoginButton).UnregisterCallback(MainActivity.CallbackManager);
                    FacebookManager.Instance.LoginSucceeded -= Instance_LoginSucceeded;
                    FacebookManager.Instance.LoginFailed -= Instance_LoginFailed;
                    FacebookManager.Instance.LoginCanceled -= Instance_LoginCanceled;
                    Control.Dispose();
                }
                disposed = true;
            }
            // The base cleanup runs on every call, after the renderer's own.
            base.Dispose(disposing);
        }
    }
}
