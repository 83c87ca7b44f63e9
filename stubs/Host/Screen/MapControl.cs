// Stands in for 008's SkeletonMapRenderer, the Android renderer of 009's SkeletonMap: it is the map's control
// (SetControl), zooms on points by their bounding box, links each pin to a native id as the cluster renderer does,
// and sends a tap on a pin, then on its info window, through the map's own ControlPinClicked and
// ControlInfoWindowClicked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms.Maps;

namespace Skeleton.Mobile.Fenrilor.Host.Screen
{
    public class MapControl : IMapControl
    {
        private static readonly ConditionalWeakTable<SkeletonMap, MapControl> controls = new ConditionalWeakTable<SkeletonMap, MapControl>();
        private readonly SkeletonMap map;
        private int nextId;

        private MapControl(SkeletonMap map)
        {
            this.map = map;
        }

        /// <summary>
        /// The pin whose info window is open, as the map opens it when a pin's click is not taken.
        /// </summary>
        public CustomMapPin InfoWindow { get; private set; }

        public static MapControl Attach(SkeletonMap map)
        {
            if (!controls.TryGetValue(map, out MapControl control))
            {
                control = new MapControl(map);
                controls.Add(map, control);
                map.SetControl(control);
            }
            control.ConnectPins();
            return control;
        }

        /// <summary>
        /// The region round the points' bounding box, from its centre to the farther corner and a fifth more.
        /// </summary>
        public async Task ZoomOn(IList<Gps> points)
        {
            await Task.Yield();
            if (points != null && points.Count > 0)
            {
                var southWest = new Position(points.Min(p => p.Latitude), points.Min(p => p.Longitude));
                var northEast = new Position(points.Max(p => p.Latitude), points.Max(p => p.Longitude));
                var center = new Position((southWest.Latitude + northEast.Latitude) / 2, (southWest.Longitude + northEast.Longitude) / 2);
                double radius = Math.Max(Distance.BetweenPositions(northEast, center).Meters, Distance.BetweenPositions(southWest, center).Meters) * 1.2;
                map.MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromMeters(radius)));
            }
        }

        public void PinTapped(CustomMapPin pin)
        {
            ConnectPins();
            if (!map.ControlPinClicked(pin.NativeId))
            {
                InfoWindow = pin;
            }
        }

        public void InfoWindowTapped()
        {
            map.ControlInfoWindowClicked(InfoWindow.NativeId);
        }

        private void ConnectPins()
        {
            foreach (CustomMapPin pin in map.CustomPins.Where(p => p.NativeId == null))
            {
                SkeletonMap.ConnectNativePinToAbstractPin("m" + nextId++, pin);
            }
            if (InfoWindow != null && !map.CustomPins.Contains(InfoWindow))
            {
                InfoWindow = null;
            }
        }
    }
}
