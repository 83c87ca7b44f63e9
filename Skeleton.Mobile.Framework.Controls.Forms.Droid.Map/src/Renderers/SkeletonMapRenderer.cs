/*
 * Renderer for SkeletonMap that hands pins, circles and polylines to three collection objects.
 * Each collection is given the element when it arrives and the GoogleMap once it is ready. The
 * renderer registers itself with the element as its IMapControl, so shared code can call ZoomOn.
 * Zoom requests that arrive before the map is ready are stored and replayed in OnMapReady. Taps on
 * the map are passed to the element's OnTap with the tapped position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using XamarinMap = Xamarin.Forms.Maps.Map;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Renderers
{
	internal class SkeletonMapRenderer : Xamarin.Forms.Maps.Android.MapRenderer, IMapControl
	{
		private CustomMapPinCollection pinManager;
		private MapCircleCollection circleManager;
		private PolylineCollection polylineManager;
		/// <summary>
		/// Holds only the most recent pending zoom, so a later request replaces an earlier one.
		/// ZoomOnInternal resets it to null.
		/// </summary>
		private IList<Gps> zoomRequested;
		private GoogleMap nativeMap;

		public SkeletonMapRenderer(Context context) : base(context)
		{
			this.pinManager = new CustomMapPinCollection(this.Context);
			this.circleManager = new MapCircleCollection(this.Context);
			this.polylineManager = new PolylineCollection(this.Context);
			this.zoomRequested = null;
		}

		/// <summary>
		/// Zooms now when both the native map and the element exist; otherwise the points are kept
		/// for OnMapReady.
		/// </summary>
		public async Task ZoomOn(IList<Gps> points)
		{
			if (this.NativeMap != null && this.Element != null)
			{
				await this.ZoomOnInternal(points);
			}
			else
			{
				this.zoomRequested = points;
			}
		}

		/// <summary>
		/// The collections are disposed and the element's control reference is cleared before
		/// base.Dispose tears down the view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.pinManager.Dispose();
			this.circleManager.Dispose();
			this.polylineManager.Dispose();

			(this.Element as SkeletonMap)?.SetControl(null);

			if (this.nativeMap != null)
			{
				this.nativeMap.MapClick -= this.OnNativeMapMapClick;
			}

			base.Dispose(disposing);
		}

		protected override async void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.Maps.Map> e)
		{
			base.OnElementChanged(e);

			var formMap = e.NewElement as SkeletonMap;
			// NewElement is null when the renderer is detached; the collections keep the old
			// element until Dispose.
			if (formMap != null)
			{
				// Pins are set and awaited first; circles, polylines and the control registration
				// follow only after that completes.
				await pinManager.SetElement(formMap);
				circleManager.SetElement(formMap);
				polylineManager.SetElement(formMap);
				formMap.SetControl(this);
				this.UpdateShowToolbar(formMap);
			}

			// Removes the tap handler from the map seen in the last OnMapReady; only OnMapReady
			// attaches it again.
			if (nativeMap != null)
			{
				this.nativeMap.MapClick -= this.OnNativeMapMapClick;
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			var formsMap = this.Element as SkeletonMap;

			// The property name is compared as a literal string, so it must match the element's
			// property name exactly.
			if (e.PropertyName == "ShowMapToolbar")
			{
				this.UpdateShowToolbar(formsMap);
			}
		}

		/// <summary>
		/// The collections receive the map before a pending zoom is replayed. ZoomOn is not awaited
		/// here. Because NativeMap is now set, the replay goes straight to ZoomOnInternal.
		/// </summary>
		protected override void OnMapReady(GoogleMap map)
		{
			base.OnMapReady(map);

			nativeMap = map;
			pinManager.OnMapReady(map);
			circleManager.OnMapReady(map);
			polylineManager.OnMapReady(map);

			var formsMap = this.Element as SkeletonMap;
			UpdateShowToolbar(formsMap);

			if (zoomRequested != null)
			{
				ZoomOn(zoomRequested);
			}

			if (map != null)
			{
				map.MapClick += this.OnNativeMapMapClick;
			}
		}

		/// <summary>
		/// Converts the Android tap point to a Xamarin.Forms Position before passing it to the
		/// element.
		/// </summary>
		private void OnNativeMapMapClick(object sender, GoogleMap.MapClickEventArgs e)
		{
			SkeletonMap currentMap = this.Element as SkeletonMap;
			currentMap.OnTap(new Xamarin.Forms.Maps.Position(e.Point.Latitude, e.Point.Longitude));
		}

		private void UpdateShowToolbar(SkeletonMap element)
		{
			if (this.NativeMap != null)
			{
				NativeMap.UiSettings.MapToolbarEnabled = element.ShowMapToolbar;
			}
		}

		/// <summary>
		/// Uses the same bounds and 1.2 margin calculation as MapRenderer.ZoomOnAllPins. A null or
		/// empty list moves nothing but still clears the pending request.
		/// </summary>
		private async Task ZoomOnInternal(IList<Gps> points)
		{
			await Task.Yield();

			if (points != null && points.Count > 0)
			{
				var builder = new LatLngBounds.Builder();

				foreach (Gps g in points)
				{
					builder.Include(new LatLng(g.Latitude, g.Longitude));
				}

				var bounds = builder.Build();

				float[] distanceSW = new float[1];
				Location.DistanceBetween(bounds.Southwest.Latitude, bounds.Southwest.Longitude, bounds.Center.Latitude, bounds.Center.Longitude, distanceSW);
				float[] distanceNE = new float[1];
				Location.DistanceBetween(bounds.Northeast.Latitude, bounds.Northeast.Longitude, bounds.Center.Latitude, bounds.Center.Longitude, distanceNE);

				double radius = Math.Max(distanceNE[0], distanceSW[0]) * 1.2;

				this.Element.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(bounds.Center.Latitude, bounds.Center.Longitude), Distance.FromMeters(radius)));
			}

			this.zoomRequested = null;
		}
	}
}
