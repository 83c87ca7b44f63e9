using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Picker of the framework's apps.
    /// </summary>
    public class SkeletonPicker : Picker
    {
    }
}
