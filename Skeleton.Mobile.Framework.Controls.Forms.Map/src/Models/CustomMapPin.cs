/*
 * Models a map pin whose position, title, subtitle and colour are bindable properties, with image
 * source, z-order, dragging and clustering settings as plain properties. Code inside this assembly
 * reports drags through the internal OnPinDraggedStart and OnPinDraggedEnd methods and can assign
 * NativeId. Taps on the pin and on its info window go through OnClick and OnInfoWindowClick, which
 * raise the matching events and return a flag to the caller.
 */
using System;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;



namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Models
{
    public class CustomMapPin : BindableObject
    {
        public event EventHandler Clicked;
        public event EventHandler InfoWindowClicked;
        public event EventHandler PinDraggedStart;
        public event EventHandler PinDraggedEnd;

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            propertyName: "Position",
            returnType: typeof(Gps),
            declaringType: typeof(CustomMapPin),
            defaultValue: null
            );
  
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
           propertyName: "Title",
           returnType: typeof(string),
           declaringType: typeof(CustomMapPin),
           defaultValue: null
           );
  
        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create(
           propertyName: "Subtitle",
           returnType: typeof(string),
           declaringType: typeof(CustomMapPin),
           defaultValue: null
           );
  
        /// <summary>
        /// The property is a nullable Color with a null default, so Color reads null until it is
        /// set, and the getter unboxes through as Color?.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
           propertyName: "Color",
           returnType: typeof(Color?),
           declaringType: typeof(CustomMapPin),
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

        public Color? Color
        {
            get { return GetValue(ColorProperty) as Color?; }
            set { SetValue(ColorProperty, value); }
        }

        public string ImagePath { get; set; }
        /// <summary>
        /// Image converted to byte[]
        /// </summary>
        public byte[] ImageData { get; set; }
        /// <summary>
        /// Asset image without extension (e.g. red-pin)
        /// </summary>
        /// <value>The name of the image.</value>
        public string ImageName { get; set; }
        public float ZIndex { get; set; }
        /// <summary>
        /// The setter is internal, so only code in this assembly can assign the id; callers outside
        /// it can only read it.
        /// </summary>
        public string NativeId { get; internal set; }
        public bool Draggable { get; set; }
        /// <summary>
        /// ClickedPreventDefault indicates to plugins whether they should take action after being clicked.
        /// The default value for this property is true for matching existing behavior.
        /// </summary>
        public bool ClickedPreventDefault { get; set; } = true;

        public bool IsClusterCalled { get; set; } = true;


        public bool IsClustered { get; set; } = false;

        /// <summary>
        /// It is internal, so only this assembly can raise PinDraggedStart; the null-conditional
        /// invoke makes it a no-op when nothing is subscribed.
        /// </summary>
        internal void OnPinDraggedStart()
        {
            PinDraggedStart?.Invoke(this, EventArgs.Empty);
        }

        internal void OnPinDraggedEnd()
        {
            PinDraggedEnd?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// When a Clicked handler exists, the handlers run first and the result is
        /// ClickedPreventDefault, which is true unless changed. With no handler it returns false
        /// whatever that flag holds. Example: with a handler attached and ClickedPreventDefault set
        /// to false, it returns false.
        /// </summary>
        public bool OnClick()
        {
            if (Clicked != null)
            {
                Clicked(this, EventArgs.Empty);
                return ClickedPreventDefault;
            }
            return false;
        }

        /// <summary>
        /// Unlike OnClick, it returns true whenever an InfoWindowClicked handler ran; no
        /// prevent-default flag takes part here.
        /// </summary>
        public bool OnInfoWindowClick()
        {
            if (InfoWindowClicked != null)
            {
                InfoWindowClicked(this, EventArgs.Empty);
                return true;
            }
            return false;
        }


    }
}
