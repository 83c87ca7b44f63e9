/*
 * Keeps Google Map markers and marker clusters on Android in step with a SkeletonMap's CustomPins
 * collection and with each pin's properties. SetElement attaches to the pin collection and adds
 * the current pins. Until OnMapReady supplies the native map, plain pins wait in mapMarkersCache
 * as MarkerOptions and clustered pins wait in nativeClusterItems. OnMapReady then builds the
 * ClusterManager and the markers from them, and because it reads element.ClusterColor, SetElement
 * must run first. Collection changes pass through a one-slot semaphore, marker events go back to
 * the element by marker id, and pin property changes patch a marker in place or rebuild it.
 */
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Device.Location;
using Skeleton.Mobile.Framework.Tools.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools
{
    using Android.Content;
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;
    using Com.Google.Maps.Android.Clustering;
    using global::Android.Graphics;
    using System.ComponentModel;
    using Xamarin.Forms.Platform.Android;
    using Clustering;
    using Xamarin.Forms;

    internal class CustomMapPinCollection : IDisposable
    {
        #region Fields

        /// <summary>
        /// Bitmap cache keyed by string, filled through pin.GetBitmap and pin.CreateMarker and
        /// handed to the ClusterRenderer, so all of them share one set. Dispose disposes every
        /// entry and sets this field to null, after which AddPins does nothing.
        /// </summary>
        Dictionary<string, Bitmap> bitmaps;
        /// <summary>
        /// Descriptor cache shared the same way as bitmaps and disposed along with them.
        /// </summary>
        Dictionary<string, BitmapDescriptor> colors;
        /// <summary>
        /// MarkerOptions for non-clustered pins added while nativeMap is null; OnMapReady turns
        /// each entry into a marker and then empties the cache.
        /// </summary>
        Dictionary<CustomMapPin, MarkerOptions> mapMarkersCache;
        /// <summary>
        /// Markers currently on the map; a pin finds its marker by comparing Marker.Id with its
        /// NativeId.
        /// </summary>
        List<Marker> nativeMarkers;
        /// <summary>
        /// Cluster items for clustered pins, collected even before a map exists so that OnMapReady
        /// can pass them to the new ClusterManager.
        /// </summary>
        List<ClusterItem> nativeClusterItems;
        SkeletonMap element;
        GoogleMap nativeMap;
        Context context;
        /// <summary>
        /// An initial count of 1 lets only one CollectionChanged handler run at a time, including
        /// across its awaits.
        /// </summary>
        SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Null until OnMapReady runs, hence the null-conditional calls elsewhere.
        /// </summary>
        ClusterManager clusterManager;

        #endregion

        #region Constructors

        public CustomMapPinCollection(Context context)
        {
            this.context = context;
            bitmaps = new Dictionary<string, Bitmap>();
            colors = new Dictionary<string, BitmapDescriptor>();
            nativeMarkers = new List<Marker>();
            nativeClusterItems = new List<ClusterItem>();
            mapMarkersCache = new Dictionary<CustomMapPin, MarkerOptions>();
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Detaches from the element and the map, then disposes cached bitmaps, descriptors and
        /// native markers and drops the lists. The null bitmaps field is what later turns AddPins
        /// into a no-op.
        /// </summary>
        public void Dispose()
        {
            if (element != null)
            {
                element.CustomPins.CollectionChanged -= CustomPins_CollectionChanged;
                element = null;
            }

            clusterManager?.Dispose();

            if (nativeMap != null)
            {
                nativeMap.MarkerClick -= NativeMap_MarkerClick;
                nativeMap.InfoWindowClick -= NativeMap_MarkerWindowClick;
                nativeMap.MarkerDragStart -= NativeMap_MarkerDragStart;
                nativeMap.MarkerDragEnd -= NativeMap_MarkerDragEnd;
                nativeMap = null;
            }
            context = null;
            foreach (var bitmap in bitmaps)
                bitmap.Value.Dispose();
            bitmaps = null;
            foreach (var color in colors)
                color.Value.Dispose();
            colors = null;
            foreach (var marker in nativeMarkers)
                marker.Dispose();
            nativeMarkers = null;
            nativeClusterItems = null;
        }

        #endregion

        #region Public methods

        public void OnMapReady(GoogleMap nativeMap)
        {
            this.nativeMap = nativeMap;
            this.nativeMap.MarkerClick += NativeMap_MarkerClick;
            this.nativeMap.InfoWindowClick += NativeMap_MarkerWindowClick;
            this.nativeMap.MarkerDragStart += NativeMap_MarkerDragStart;
            this.nativeMap.MarkerDragEnd += NativeMap_MarkerDragEnd;

            // A manager from an earlier map is disposed and replaced. The renderer receives the
            // same colors and bitmaps dictionaries that the pins fill, plus the optional cluster
            // color.
            clusterManager?.Dispose();
            clusterManager = new ClusterManager(context, nativeMap);
            Android.Graphics.Color? clusterColor = null;
            if (element.ClusterColor.HasValue)
                clusterColor = element.ClusterColor.Value.ToAndroid();
            clusterManager.Renderer = new ClusterRenderer(context, nativeMap, clusterManager, colors, bitmaps, clusterColor);
            // Cluster items gathered before the map existed are added now. The manager becomes the
            // camera-idle listener, so clusters are recomputed after the camera stops moving.
            clusterManager.AddItems(nativeClusterItems);
            nativeMap.SetOnCameraIdleListener(clusterManager);

            // nativeMap is already assigned above, which CreateMarker needs; the cache is cleared
            // only after every queued pin has a marker.
            foreach (var pin in mapMarkersCache)
                CreateMarker(pin.Value, pin.Key);
            mapMarkersCache.Clear();
        }

        /// <summary>
        /// The previous element's subscription is dropped and its pins removed, the new element's
        /// current pins are added, and only then is CollectionChanged subscribed. This path does
        /// not take the semaphore.
        /// </summary>
        public async Task SetElement(SkeletonMap element)
        {
            if (this.element != null)
            {
                this.element.CustomPins.CollectionChanged -= CustomPins_CollectionChanged;
                RemovePins(this.element.CustomPins.ToArray());
            }
            this.element = element;
            await AddPins(this.element.CustomPins.ToArray());
            this.element.CustomPins.CollectionChanged += CustomPins_CollectionChanged;
        }

        #endregion

        #region Event handlers

        private void NativeMap_MarkerWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            element.ControlInfoWindowClicked(e.Marker.Id);
        }

        private void NativeMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // The element's boolean result becomes Handled, so the element decides whether the map
            // treats the click as consumed.
            e.Handled = element.ControlPinClicked(e.Marker.Id);
        }

        private void NativeMap_MarkerDragEnd(object sender, GoogleMap.MarkerDragEndEventArgs e)
        {
            // The pin's final position is read from the native marker and passed on as a Gps
            // value.
            element.ControlPinDraggedEnd(e.Marker.Id, new Gps { Latitude = e.Marker.Position.Latitude, Longitude = e.Marker.Position.Longitude });
        }

        private void NativeMap_MarkerDragStart(object sender, GoogleMap.MarkerDragStartEventArgs e)
        {
            element.ControlPinDraggedStart(e.Marker.Id);
        }

        /// <summary>
        /// Overlapping notifications queue on the semaphore, so one change's removals and adds
        /// finish before the next change starts. A Reset carries no item lists, so it rebuilds from
        /// the element's whole collection instead.
        /// </summary>
        private async void CustomPins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            await semaphore.WaitAsync();
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    await ResetMarkersAndClusterItems();
                    return;
                }

                // A null OldItems or NewItems (an Add has no OldItems, for example) becomes a null
                // array, which RemovePins and AddPins treat as nothing to do.
                var deletedPins = e.OldItems?.ConvertToList<CustomMapPin>()?.ToArray();
                // Removals run before adds; for a Replace action, both lists are filled and each
                // is applied.
                RemovePins(deletedPins);
                var addedPins = e.NewItems?.ConvertToList<CustomMapPin>()?.ToArray();
                await AddPins(addedPins);
            }
            finally
            {
                // Released in finally, so an ArgumentException from RemovePins for an unknown pin
                // does not leave the semaphore held.
                semaphore.Release();
            }
        }

        /// <summary>
        /// Removes every marker from the map and drops cached options. Detaches the handler from
        /// cached and clustered pins and removes the cluster items from the manager when one
        /// exists. Then re-adds the element's full pin list.
        /// </summary>
        private async Task ResetMarkersAndClusterItems()
        {
            foreach (var marker in nativeMarkers)
            {
                marker.Remove();
            }
            nativeMarkers = new List<Marker>();
            foreach (var cachedPin in mapMarkersCache.Keys)
                cachedPin.PropertyChanged -= Pin_PropertyChanged;
            mapMarkersCache.Clear();
            foreach (var clusterItem in nativeClusterItems)
                clusterItem.MapPin.PropertyChanged -= Pin_PropertyChanged;
            if (clusterManager != null)
            {
                foreach (var clusterItem in nativeClusterItems)
                {
                    clusterManager.RemoveItem(clusterItem);
                }
            }
            nativeClusterItems = new List<ClusterItem>();
            await AddPins(element.CustomPins.ToArray());
        }

        /// <summary>
        /// Adds or re-adds each pin. A pin that already has a NativeId is removed first, so a
        /// rebuild replaces its old native object; the ArgumentException thrown when nothing
        /// matches is swallowed. Null input, or a disposed collection with null bitmaps, adds
        /// nothing.
        /// </summary>
        private async Task AddPins(params CustomMapPin[] addedPins)
        {
            if (addedPins != null && bitmaps != null)
            {
                foreach (var pin in addedPins)
                {
                    if (!string.IsNullOrEmpty(pin.NativeId))
                    {
                        try
                        {
                            RemovePins(new CustomMapPin[] { pin });
                        }
                        catch (ArgumentException) { }
                    }
                    // Unsubscribing first keeps at most one handler per pin when a pin is added
                    // again.
                    pin.PropertyChanged -= Pin_PropertyChanged;
                    pin.PropertyChanged += Pin_PropertyChanged;
                    // Clustered pins become ClusterItems with an icon from GetBitmap. They join
                    // the manager at once if it exists; otherwise OnMapReady adds them from
                    // nativeClusterItems.
                    if (pin.IsClustered)
                    {
                        ClusterItem clusterItem = new ClusterItem(pin)
                        {
                            Icon = await pin.GetBitmap(context, colors, bitmaps)
                        };
                        nativeClusterItems.Add(clusterItem);
                        clusterManager?.AddItem(clusterItem);
                    }
                    else
                    {
                        // Without a map the options are queued, and the indexer overwrites rather
                        // than throws if the same pin is queued twice.
                        var markerOptions = await pin.CreateMarker(context, colors, bitmaps);
                        if (nativeMap != null)
                            CreateMarker(markerOptions, pin);
                        else
                            mapMarkersCache[pin] = markerOptions;
                    }

                    // IsClusterCalled forces a recluster after this pin is added; the call is
                    // skipped while no manager exists.
                    if (pin.IsClusterCalled)
                        clusterManager?.Cluster();
                }
            }
        }

        /// <summary>
        /// Looks up the pin's live marker by NativeId and its queued options; either may be null,
        /// and for a clustered pin both are.
        /// </summary>
        private void Pin_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var abstractPin = sender as CustomMapPin;
            var nativePin = nativeMarkers?.SingleOrDefault(item => item.Id == abstractPin.NativeId);
            MarkerOptions markerOptions = null;
            if (mapMarkersCache.ContainsKey(abstractPin))
                markerOptions = mapMarkersCache[abstractPin];
            OnMarkerPropertyChanged(abstractPin, nativePin, markerOptions, e.PropertyName);
        }

        /// <summary>
        /// Each change is written to both the live marker and the queued options, so it applies
        /// whether or not the map was ready. A Color change instead rebuilds the pin through
        /// AddPins so its icon is regenerated; for clustered pins only this case has an effect.
        /// Other property names are ignored.
        /// </summary>
        private async void OnMarkerPropertyChanged(CustomMapPin abstractPin, Marker marker, MarkerOptions markerOptions, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(CustomMapPin.Title):
                    if (marker != null) marker.Title = abstractPin.Title;
                    markerOptions?.SetTitle(abstractPin.Title);
                    break;
                case nameof(CustomMapPin.Subtitle):
                    if (marker != null) marker.Snippet = abstractPin.Subtitle;
                    markerOptions?.SetSnippet(abstractPin.Subtitle);
                    break;
                case nameof(CustomMapPin.Position):
                    if (marker != null) marker.Position = new LatLng(abstractPin.Position.Latitude, abstractPin.Position.Longitude);
                    markerOptions?.SetPosition(new LatLng(abstractPin.Position.Latitude, abstractPin.Position.Longitude));
                    break;
                case nameof(CustomMapPin.Draggable):
                    if (marker != null) marker.Draggable = abstractPin.Draggable;
                    markerOptions?.Draggable(abstractPin.Draggable);
                    break;
                case nameof(CustomMapPin.Color):
                    await AddPins(abstractPin);
                    break;
            }
        }

        /// <summary>
        /// Requires nativeMap. Registers the new marker's id with the pin through SkeletonMap and
        /// tracks the marker for later lookups by id.
        /// </summary>
        private void CreateMarker(MarkerOptions markerOptions, CustomMapPin customMapPin)
        {
            var newMarker = nativeMap.AddMarker(markerOptions);
            SkeletonMap.ConnectNativePinToAbstractPin(newMarker.Id, customMapPin);
            nativeMarkers.Add(newMarker);
        }

        /// <summary>
        /// With a map, a clustered pin is matched to its cluster item by reference and a plain pin
        /// to its marker by NativeId. If none matches, ArgumentException is thrown, which AddPins
        /// catches. Without a map only queued options are dropped, and unknown pins are skipped.
        /// </summary>
        private void RemovePins(params CustomMapPin[] deletedPins)
        {
            if (deletedPins != null)
            {
                foreach (var pin in deletedPins)
                {
                    if (nativeMap != null)
                    {
                        if (pin.IsClustered)
                        {
                            var nativeClusterPin = nativeClusterItems.SingleOrDefault(item => item.MapPin == pin);
                            if (nativeClusterPin != null)
                            {
                                pin.PropertyChanged -= Pin_PropertyChanged;
                                nativeClusterItems.Remove(nativeClusterPin);
                                clusterManager?.RemoveItem(nativeClusterPin);
                            }
                            else
                            {
                                throw new ArgumentException("Abstract pin - " + pin.NativeId + " was not found in nativeClusterItems collection");
                            }
                        }
                        else
                        {
                            var nativePin = nativeMarkers.SingleOrDefault(item => item.Id == pin.NativeId);
                            if (nativePin != null)
                            {
                                nativePin.Remove();
                                pin.PropertyChanged -= Pin_PropertyChanged;
                                nativeMarkers.Remove(nativePin);
                            }
                            else
                            {
                                throw new ArgumentException("Abstract pin - " + pin.NativeId + " was not found in nativeMarkers collection");
                            }
                        }
                    }
                    else if (mapMarkersCache.ContainsKey(pin))
                    {
                        mapMarkersCache.Remove(pin);
                        pin.PropertyChanged -= Pin_PropertyChanged;
                    }
                }
            }
        }
        #endregion
    }
}
