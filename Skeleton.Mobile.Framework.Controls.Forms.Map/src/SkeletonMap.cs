/*
 * Extends the Forms map with observable collections of pins, circles and polylines, and links each
 * model to its drawn item through a native id. Platform code sets NativeId through the static
 * Connect methods, then routes clicks and drags back through the Control methods, which look pins
 * up by that id. Zooming goes to an IMapControl registered with SetControl; before that, zoom
 * calls do nothing. Taps reach Tapped through the public OnTap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map
{
    public class SkeletonMap : Xamarin.Forms.Maps.Map
    {
        /// <summary>
        /// Null until SetControl runs; both zoom methods check it before use.
        /// </summary>
        private IMapControl mapControl;

        #region Events

        /// <summary>
        /// Map was tapped
        /// </summary>
        public event EventHandler<MapTapEventArgs> Tapped;

        #endregion

        /// <summary>
        /// Connect native pin to abstract pin
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pin"></param>
        public static void ConnectNativePinToAbstractPin(string id, CustomMapPin pin)
        {
            // No null check, so a null pin throws NullReferenceException.
            pin.NativeId = id;
        }

        /// <summary>
        /// Connect native circle to abstract circle
        /// </summary>
        /// <param name="id"></param>
        /// <param name="circle"></param>
        public static void ConnectNativeCircleToAbstractCircle(string id, MapCircle circle)
        {
            circle.NativeId = id;
        }

        /// <summary>
        /// Connect native polyline to abstract polyline
        /// </summary>
        /// <param name="id"></param>
        /// <param name="polyline"></param>
        public static void ConnectNativePolylineToAbstractPolyline(string id, Polyline polyline)
        {
            polyline.NativeId = id;
        }

        public SkeletonMap()
        {
            CustomPins = new ObservableCollection<CustomMapPin>();
            Circles = new ObservableCollection<MapCircle>();
            Polylines = new ObservableCollection<Polyline>();
            ShowMapToolbar = true;
        }

        public void SetControl(IMapControl mapControl)
        {
            this.mapControl = mapControl;
        }

        public bool ControlPinClicked(string id)
        {
            // SingleOrDefault throws InvalidOperationException if two pins share the id. Pins that
            // were never connected all have a null NativeId, so a null id with two such pins
            // throws.
            var found = CustomPins.SingleOrDefault(item => item.NativeId == id);

            if (found == null)
                return false;

            // Returns the pin's own result, or false when no pin matches.
            return found.OnClick();
        }

        public bool ControlInfoWindowClicked(string id)
        {
            var found = CustomPins.SingleOrDefault(item => item.NativeId == id);

            if (found == null)
                return false;
            
            return found.OnInfoWindowClick();
        }

        public void ControlPinDraggedStart(string id)
        {
            var found = CustomPins.SingleOrDefault(item => item.NativeId == id);

            // An unknown id is ignored silently.
            found?.OnPinDraggedStart();
        }

        public void ControlPinDraggedEnd(string id, Gps newPosition)
        {
            var found = CustomPins.SingleOrDefault(item => item.NativeId == id);

            if (found != null)
            {
                // The new position is stored before OnPinDraggedEnd, so its handlers see the
                // dropped location.
                found.Position = newPosition;
                found.OnPinDraggedEnd();
            }
        }

        public async Task ZoomOnAllPins()
        {
            if (mapControl != null)
            {
                // With no pins this passes an empty list, whereas ZoomOn skips null or empty
                // input.
                await mapControl.ZoomOn(CustomPins.Select(item => item.Position).ToList());

                var region = VisibleRegion;
            }
        }

        public async Task ZoomOn(List<Gps> points)
        {
            if (mapControl != null && points != null && points.Count > 0)
            {
                await mapControl.ZoomOn(points);
                var region = VisibleRegion;
            }
        }

        /// <summary>
        /// Set to true in the constructor and only stored here.
        /// </summary>
        public bool ShowMapToolbar { get; set; }

        public Color? ClusterColor { get; set; }

        /// <summary>
        /// Cluster z-index
        /// </summary>
        public float? ClusterZIndex { get; set; }

        #region Pins

        /// <summary>
        /// The private setter keeps the collection created in the constructor for the map's
        /// lifetime; Add and Remove raise CollectionChanged.
        /// </summary>
        public ObservableCollection<CustomMapPin> CustomPins { get; private set; }

        #endregion Pins

        #region Circles

        public ObservableCollection<MapCircle> Circles { get; private set; }

        #endregion Circles

        #region Polylines

        public ObservableCollection<Polyline> Polylines { get; private set; }

        #endregion Polylines

        public void OnTap(Position coordinate)
        {
            // Wraps a raw coordinate so platform code can raise Tapped without building the event
            // args itself.
            OnTap(new MapTapEventArgs{Position = coordinate});
        }


        /// <summary>
        /// Virtual so subclasses can intercept taps; an override that skips the base call stops
        /// Tapped from firing.
        /// </summary>
        protected virtual void OnTap(MapTapEventArgs e)
        {
            Tapped?.Invoke(this, e);
        }
    }
}
