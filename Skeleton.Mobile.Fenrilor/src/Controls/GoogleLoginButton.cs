/*
 * Adds nothing to the shared login button and only gives it a distinct type.
 */
namespace Skeleton.Mobile.Fenrilor.Controls
{
    public class GoogleLoginButton : LoginButton
    {
    }
}
