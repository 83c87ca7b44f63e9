using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Map
{
    /// <summary>
    /// Circle for the older Map; Id is public and freely settable.
    /// </summary>
    [System.Obsolete("Místo tohoto modelu nyní používejte modely z Controls.Forms.Map.Models")]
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

        public string Id { get; set; }
    }
}
