using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Image clipped to the circle (ellipse) that fits its size.
    /// </summary>
    public class ImageCircle : Image
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width > 0 && height > 0)
            {
                Clip = new EllipseGeometry(new Point(width / 2, height / 2), width / 2, height / 2);
            }
        }
    }
}
