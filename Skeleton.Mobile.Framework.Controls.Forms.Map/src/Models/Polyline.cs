/*
 * Describes a line through an array of Gps points with an optional colour;
 * SkeletonMap.ConnectNativePolylineToAbstractPolyline fills NativeId.
 */
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Models
{
    public class Polyline
    {
        public Polyline(Gps[] points)
        {
            // The caller's array reference is kept, not copied.
            Points = points;
            LineColor = null;
        }

        public Color? LineColor { get; set; }

        public string NativeId { get; internal set; }

        public Gps[] Points { get; private set; }
    }
}
