/*
 * A Forms map subclass that keeps plain lists of custom pins and circles and turns update and zoom
 * requests into parameterless events. It draws nothing itself and carries no data in its events,
 * so subscribers must read CustomPins and CustomCircles when CustomItemsUpdated fires. Changing
 * the lists raises nothing, so callers must call UpdatePins or UpdateCircles afterwards; both end
 * in CustomItemsUpdated.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps;
using EventArgs = System.EventArgs;

namespace Skeleton.Mobile.Framework.Controls.Forms.Map.Map
{
    [System.Obsolete("Místo této mapy nyní používejte Controls.Forms.Map.SkeletonMap")]
    public class Map : Xamarin.Forms.Maps.Map
    {
        /// <summary>
        /// Defaults to true and is only stored here.
        /// </summary>
        public bool ShowAndroidMapToolbar { get; set; } = true;

        public Map()
        {
            // The lists start empty rather than null, though the public setters can still replace
            // them.
            CustomPins = new List<MapPin>();
            CustomCircles = new List<MapCircle>();
        }

        public List<MapPin> CustomPins { get; set; }
        public List<MapCircle> CustomCircles { get; set; }

        public event System.EventHandler CustomItemsUpdated;
        public event System.EventHandler ZoomOnAllRequest;
        public event System.EventHandler MapCustomItemsLoaded;

        private void OnPinsUpdated()
        {
            CustomItemsUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OnCirclesUpdated()
        {
            CustomItemsUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OnZoomOnAllRequest()
        {
            ZoomOnAllRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// List&lt;T&gt; gives no change notifications, so this call is the only signal that the
        /// pins changed.
        /// </summary>
        public void UpdatePins()
        {
            OnPinsUpdated();
        }

        public void UpdateCircles()
        {
            OnPinsUpdated();
        }

        public void ZoomOnAll()
        {
            OnZoomOnAllRequest();
        }

        /// <summary>
        /// Public and never called inside this class, so the code that finished loading the items
        /// must call it to raise MapCustomItemsLoaded.
        /// </summary>
        public void OnMapCustomItemsLoaded()
        {
            MapCustomItemsLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
