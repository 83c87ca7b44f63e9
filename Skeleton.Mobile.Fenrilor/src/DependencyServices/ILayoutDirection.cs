/*
 * Declares a platform call that sets layout direction, where true selects left-to-right.
 */
namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface ILayoutDirection
    {
        void SetLayoutDirection(bool leftToRight);
    }
}
