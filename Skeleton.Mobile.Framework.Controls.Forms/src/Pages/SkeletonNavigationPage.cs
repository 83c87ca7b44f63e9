using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Pages
{
    /// <summary>
    /// Navigation page of the framework's apps.
    /// </summary>
    public class SkeletonNavigationPage : NavigationPage
    {
        public SkeletonNavigationPage(Page root) : base(root)
        {
        }
    }
}
