using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Label limited to MaxLines lines.
    /// </summary>
    public class LinesLabel : Label
    {
    }
}
