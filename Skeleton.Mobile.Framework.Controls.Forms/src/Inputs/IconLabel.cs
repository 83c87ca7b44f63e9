using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Label that shows an icon glyph of an icon font (FontFamily) as its text.
    /// </summary>
    public class IconLabel : Label
    {
    }
}
