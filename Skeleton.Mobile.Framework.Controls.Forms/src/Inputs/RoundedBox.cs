using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Box with rounded corners (CornerRadius).
    /// </summary>
    public class RoundedBox : BoxView
    {
    }
}
