using Skeleton.Mobile.Framework.Data.Models.Graphic;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Extensions
{
    /// <summary>
    /// Turns the platform-neutral colours of the data layer into Forms colours.
    /// </summary>
    public static class ColorExtension
    {
        public static Color GetColorFromPortableColor(this PortableColor color)
        {
            return Color.FromRgba(color.Red, color.Green, color.Blue, color.Alpha);
        }
    }
}
