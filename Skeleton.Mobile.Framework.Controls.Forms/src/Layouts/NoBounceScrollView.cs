using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Layouts
{
    /// <summary>
    /// Scroll view that stops at its ends instead of bouncing past them.
    /// </summary>
    public class NoBounceScrollView : ScrollView
    {
    }
}
