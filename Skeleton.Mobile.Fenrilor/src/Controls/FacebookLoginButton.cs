/*
 * Adds to the shared login button a bindable string array of permission names, which defaults to
 * public_profile and email.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    public class FacebookLoginButton : LoginButton
    {

        /// <summary>
        /// The default array is a single instance shared by every button that never sets
        /// Permissions, so changing its elements in place affects all of them.
        /// </summary>
        public static readonly BindableProperty PermissionsProperty = BindableProperty.Create(
            nameof(Permissions),
            typeof(string[]),
            typeof(FacebookLoginButton),
            new string[] { "public_profile", "email" },
            BindingMode.OneWay);

        public string[] Permissions
        {
            get
            {
                return (string[])GetValue(PermissionsProperty);
            }
            set
            {
                SetValue(PermissionsProperty, value);
            }
        }
    }
}
