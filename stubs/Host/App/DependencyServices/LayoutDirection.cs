// Stands in for the Android head's LayoutDirection (switching the activity's theme between left-to-right and
// right-to-left): the text screen has one direction, so the choice is only kept.
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class LayoutDirection : ILayoutDirection
    {
        public static bool LeftToRight { get; private set; } = true;

        public void SetLayoutDirection(bool leftToRight)
        {
            LeftToRight = leftToRight;
        }
    }
}
