/*
 * Mirrors a SkeletonMap's Polylines collection onto native Google Map polylines on Android.
 * Polylines added before OnMapReady are held as PolylineOptions in mapPolylineCache and drawn once
 * the map arrives. Collection changes are applied synchronously, removals before adds, and a Reset
 * redraws the whole collection. Property changes on individual polylines are not observed.
 */
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Tools.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools
{
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;
    using Android.Content;

    internal class PolylineCollection
    {
        #region Fields

        /// <summary>
        /// Polylines currently drawn; each is found again by comparing its Id with the model's
        /// NativeId.
        /// </summary>
        List<Polyline> nativePolylines;
        /// <summary>
        /// Options for polylines added while nativeMap is null, emptied by OnMapReady.
        /// </summary>
        Dictionary<Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline, PolylineOptions> mapPolylineCache;
        SkeletonMap element;
        GoogleMap nativeMap;
        Context context;

        #endregion

        #region Constructors

        public PolylineCollection(Context context)
        {
            this.context = context;
            nativePolylines = new List<Android.Gms.Maps.Model.Polyline>();
            mapPolylineCache = new Dictionary<Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline, PolylineOptions>();
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Unsubscribes from the element, disposes every native polyline and drops the references.
        /// </summary>
        public void Dispose()
        {
            if (element != null)
            {
                element.Polylines.CollectionChanged -= Polylines_CollectionChanged;
                element = null;
            }
            nativeMap = null;
            context = null;
            foreach (var polyline in nativePolylines)
                polyline.Dispose();
            nativePolylines = null;
        }


        #endregion

        #region Public methods

        /// <summary>
        /// The old element's polylines are removed before the new element's are added, and the
        /// subscription comes last.
        /// </summary>
        public void SetElement(SkeletonMap element)
        {
            if (this.element != null)
            {
                this.element.Polylines.CollectionChanged -= Polylines_CollectionChanged;
                RemovePolylines(this.element.Polylines.ToArray());
            }
            this.element = element;
            AddPolylines(this.element.Polylines.ToArray());
            this.element.Polylines.CollectionChanged += Polylines_CollectionChanged;
        }

        /// <summary>
        /// Draws every queued polyline now that nativeMap is set, then clears the queue.
        /// </summary>
        public void OnMapReady(GoogleMap nativeMap)
        {
            this.nativeMap = nativeMap;
            foreach (var polyline in mapPolylineCache)
                CreatePolyline(polyline.Value, polyline.Key);
            mapPolylineCache.Clear();
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// A Reset carries no item lists, so it redraws from the element's full collection. For
        /// other actions, a null item list means nothing to remove or add.
        /// </summary>
        private void Polylines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ResetPolylines();
                return;
            }

            var addedPolylines = e.NewItems?.ConvertToList<Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline>()?.ToArray();
            // Removals are applied before adds.
            var deletedPolylines = e.OldItems?.ConvertToList<Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline>()?.ToArray();
            RemovePolylines(deletedPolylines);
            AddPolylines(addedPolylines);
        }

        /// <summary>
        /// Removes every drawn polyline from the map and discards queued options before re-adding
        /// the element's current polylines. A null Polylines collection leaves the map empty.
        /// </summary>
        private void ResetPolylines()
        {
            foreach (var polyline in nativePolylines)
            {
                polyline.Remove();
            }
            nativePolylines = new List<Polyline>();
            mapPolylineCache.Clear();
            AddPolylines(element.Polylines?.ToArray());
        }

        /// <summary>
        /// A polyline that already has a NativeId is removed first, so it is redrawn rather than
        /// duplicated; when no native polyline matches, the ArgumentException is swallowed. Queuing
        /// the same polyline twice before the map is ready makes Dictionary.Add throw.
        /// </summary>
        private void AddPolylines(params Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline[] addedPolylines)
        {
            if (addedPolylines != null)
            {
                foreach (var polyline in addedPolylines)
                {
                    if (!string.IsNullOrEmpty(polyline.NativeId))
                    {
                        try
                        {
                            RemovePolylines(new Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline[] { polyline });
                        }
                        catch (ArgumentException) { }
                    }
                    var polylineOptions = polyline.CreatePolyline();
                    if (nativeMap != null)
                        CreatePolyline(polylineOptions, polyline);
                    else
                        mapPolylineCache.Add(polyline, polylineOptions);
                }
            }
        }

        /// <summary>
        /// With a map, each polyline is matched by NativeId, and ArgumentException is thrown if
        /// nothing matches. Without a map, only queued options are dropped and unknown polylines
        /// are skipped.
        /// </summary>
        private void RemovePolylines(params Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline[] deletedPolylines)
        {
            if (deletedPolylines != null)
            {
                foreach (var polyline in deletedPolylines)
                {
                    if (nativeMap != null)
                    {
                        var nativePolyline = nativePolylines.SingleOrDefault(item => item.Id == polyline.NativeId);
                        if (nativePolyline != null)
                        {
                            nativePolyline.Remove();
                            nativePolylines.Remove(nativePolyline);
                        }
                        else
                        {
                            throw new ArgumentException("Abstract polyline - " + polyline.NativeId + " was not found in native collection");
                        }
                    }
                    else if (mapPolylineCache.ContainsKey(polyline))
                    {
                        mapPolylineCache.Remove(polyline);
                    }
                }
            }
        }

        /// <summary>
        /// Requires nativeMap. Links the native id to the model through SkeletonMap and tracks the
        /// polyline.
        /// </summary>
        private void CreatePolyline(PolylineOptions polylineOptions, Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline polyline)
        {
            var createdPolyline = nativeMap.AddPolyline(polylineOptions);
            SkeletonMap.ConnectNativePolylineToAbstractPolyline(createdPolyline.Id, polyline);
            nativePolylines.Add(createdPolyline);
        }
        #endregion
    }
}
