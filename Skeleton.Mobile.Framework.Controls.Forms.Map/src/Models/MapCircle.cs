using Skeleton.Mobile.Framework.Controls.Forms.Map.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Models
{
    /// <summary>
    /// Circle shown by SkeletonMap; NativeId is set inside this assembly once the native circle
    /// exists.
    /// </summary>
    public class MapCircle
    {
        public Position Position { get; set; }

        /// <summary>
        /// Radius in meters
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// Color of the circle
        /// </summary>
        public Color? FillColor { get; set; }

        /// <summary>
        /// Circle border color
        /// </summary>
        public Color? StrokeColor { get; set; }

        public float StrokeWidth { get; set; }

        public string NativeId { get; internal set; }
    }
}
