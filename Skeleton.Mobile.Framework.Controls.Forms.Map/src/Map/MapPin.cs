/*
 * Describes one map pin as a bindable object. Position, title and subtitle are bindable
 * properties, so they can take data bindings and raise change notifications, while image, colour,
 * z-order and id are plain properties. A caller reports a tap through OnTap, which raises Clicked
 * and reports whether any handler was attached.
 */
using System;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Map
{
    /// <summary>
    /// Marked obsolete; the attribute points callers to the pin models in the Models namespace
    /// instead.
    /// </summary>
    [Obsolete("Místo tohoto modelu nyní používejte modely z Controls.Forms.Map.Models")]
    public class MapPin : BindableObject
    {
        /// <summary>
        /// The default is null, so Position reads null until it is set; the as cast in the getter
        /// also yields null for any stored value that is not a Gps.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            propertyName: "Position",
            returnType: typeof(Gps),
            declaringType: typeof(MapPin),
            defaultValue: null
            );

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
           propertyName: "Title",
           returnType: typeof(string),
           declaringType: typeof(MapPin),
           defaultValue: null
           );

        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(
           propertyName: "Subtitle",
           returnType: typeof(string),
           declaringType: typeof(MapPin),
           defaultValue: null
           );

        public Gps Position
        {
            get { return GetValue(PositionProperty) as Gps; }
            set { SetValue(PositionProperty, value); }
        }

        public string Title
        {
            get { return GetValue(TitleProperty) as string; }
            set { SetValue(TitleProperty, value); }
        }

        public string Subtitle
        {
            get { return GetValue(SubtitleProperty) as string; }
            set { SetValue(SubtitleProperty, value); }
        }

        public string ImagePath { get; set; }
        public byte[] ImageData { get; set; }
        public string ImageName { get; set; }
        public Color? Color { get; set; }
        public float ZIndex { get; set; }
        public string Id { get; set; }

        public event EventHandler Clicked;

        /// <summary>
        /// With no Clicked subscriber, it returns false and raises nothing; otherwise it runs the
        /// handlers and returns true.
        /// </summary>
        public bool OnTap()
        {
            if (Clicked == null)
            {
                return false;
            }
            else
            {
                Clicked?.Invoke(this, EventArgs.Empty);
                return true;
            }
        }
    }
}
