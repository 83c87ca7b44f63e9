/*
 * Declares a platform call that clears web view session state.
 */
namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IWebViewCleaner
    {
        void ClearSession();
    }
}
