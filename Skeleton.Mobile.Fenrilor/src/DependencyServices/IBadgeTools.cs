/*
 * Declares a platform call that sets a badge count to an integer.
 */
namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IBadgeTools
    {
        void SetBadgeCount(int count);
    }
}
