/*
 * Android renderer that draws a Forms map's custom pins and circles as native markers and circles.
 * OnMapReady subscribes to info-window clicks and does the first rebuild, and the element's
 * CustomItemsUpdated event triggers later rebuilds. Each rebuild clears the native map and
 * recreates every item in list order. It writes each native Id back onto its pin or circle, and
 * clicks are matched to pins through that Id. Marker bitmaps and colour descriptors are cached
 * across rebuilds and released on Dispose. ZoomOnAllPins moves the camera so that every custom pin
 * is in view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Map;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using FormsMap = Skeleton.Mobile.Framework.Controls.Forms.Map.Map.Map;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Renderers
{
    public class MapRenderer : Xamarin.Forms.Maps.Android.MapRenderer
    {
        /// <summary>
        /// Decoded marker images, keyed by asset path or by ImageName. Both AddMarkerImage
        /// overloads share this cache, so a name equal to a path reuses the same bitmap.
        /// </summary>
        private Dictionary<string, Bitmap> bitmaps;
        /// <summary>
        /// Marker descriptors keyed by Xamarin.Forms Color.ToString(), so equal colours share one
        /// descriptor.
        /// </summary>
        private Dictionary<string, BitmapDescriptor> colors;
        private bool isDrawn;
		/// <summary>
		/// Set during a rebuild. AddCustomItems awaits between items, so another update can arrive
		/// mid-rebuild. While either flag is set, that request is dropped, not queued.
		/// </summary>
		private bool pinsUpdating;
		private bool circlesUpdating;

		public MapRenderer(Context context) : base(context)
        {
	        this.pinsUpdating = false;
	        this.circlesUpdating = false;
	        this.bitmaps = new Dictionary<string, Bitmap>();
            this.colors = new Dictionary<string, BitmapDescriptor>();
		}

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            // Event handlers are moved from the old element to the new one. InfoWindowClick is
            // attached only in OnMapReady, not here.
            if (e.OldElement != null)
            {
                (e.OldElement as FormsMap).CustomItemsUpdated -= this.FormsMap_CustomItemsUpdated;
                (e.OldElement as FormsMap).ZoomOnAllRequest -= this.FormsMap_ZoomOnAllRequest;
                this.NativeMap.InfoWindowClick -= this.OnMapMarkerClick;
            }

            if (e.NewElement != null)
            {
                FormsMap formsMap = (FormsMap)e.NewElement;
                formsMap.CustomItemsUpdated += this.FormsMap_CustomItemsUpdated;
                formsMap.ZoomOnAllRequest += this.FormsMap_ZoomOnAllRequest;
            }
        }

        private void FormsMap_ZoomOnAllRequest(object sender, EventArgs e)
        {
            this.ZoomOnAllPins();
        }

        /// <summary>
        /// Task.Yield returns control to the caller before any measuring happens. With no pins, the
        /// camera is left where it is.
        /// </summary>
        public async void ZoomOnAllPins()
        {
            await Task.Yield();
            if (this.Element != null)
            {
                if ((this.Element as FormsMap).CustomPins.Count == 0)
                {
                    return;
                }

                LatLngBounds.Builder builder = new LatLngBounds.Builder();
                foreach (MapPin pin in (this.Element as FormsMap).CustomPins)
                {
                    builder.Include(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
                }

                LatLngBounds bounds = builder.Build();

	            float[] distanceSW = new float[1];
	            // The larger distance from a bounds corner to the centre, times 1.2, becomes the
	            // radius. Example: corners 800 m and 1000 m away give a radius of 1200 m. A single
	            // pin gives zero-size bounds and a radius of 0.
	            Location.DistanceBetween(bounds.Southwest.Latitude, bounds.Southwest.Longitude, bounds.Center.Latitude, bounds.Center.Longitude, distanceSW);
				float[] distanceNE = new float[1];
				Location.DistanceBetween(bounds.Northeast.Latitude, bounds.Northeast.Longitude, bounds.Center.Latitude, bounds.Center.Longitude, distanceNE);

				double radius = Math.Max(distanceNE[0], distanceSW[0]) * 1.2;

                this.Element.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(bounds.Center.Latitude, bounds.Center.Longitude), Distance.FromMeters(radius)));
            }
        }

        private void FormsMap_CustomItemsUpdated(object sender, EventArgs e)
        {
            this.AddCustomItems();
        }

        /// <summary>
        /// The only property kept in sync here is the Android map toolbar, which follows
        /// ShowAndroidMapToolbar on every property change.
        /// </summary>
        protected override async void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (this.NativeMap != null)
            {
                this.NativeMap.UiSettings.MapToolbarEnabled = (this.Element as FormsMap).ShowAndroidMapToolbar;
            }
		}
        /// <summary>
        /// Does nothing until OnMapReady has provided NativeMap, or while another rebuild is
        /// running. Clear removes every marker and circle on the map, including any not created
        /// here.
        /// </summary>
        private async void AddCustomItems()
        {
            if (this.NativeMap != null && !this.pinsUpdating && !this.circlesUpdating)
            {
				this.pinsUpdating = true;
				this.circlesUpdating = true;

                // HACK: remove all markers and circles on each reload
                this.NativeMap.Clear();

                if (this.Element != null)
                {
                    if (this.Element is FormsMap)
                    {
                        if ((this.Element as FormsMap).CustomPins != null)
						{
							for (int i = 0; i < (this.Element as FormsMap).CustomPins.Count; i++)
							{
								// Pins
								MapPin pin = (this.Element as FormsMap).CustomPins[i];
								// Markers are created one at a time with an await each, so they
								// are added in list order. Image loading can make a rebuild take
								// noticeable time.
								var marker = await this.CreateMarker(pin);
								var nativePin = this.NativeMap.AddMarker(marker);

								// This is necessary to create MarkerId thanks to which there is a posibility to match by ID
								pin.Id = nativePin.Id;
							}
						}
                        else
                        {
	                        ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, "Droid - MapRenderer - AddCustomItems: CustomPins jsou null!!!");
                        }

                        if ((this.Element as FormsMap).CustomCircles != null)
						{
							for (int i = 0; i < (this.Element as FormsMap).CustomCircles.Count; i++)
							{
								MapCircle circle = (this.Element as FormsMap).CustomCircles[i];
								var circleOptions = await this.CreateCircle(circle);
								var nativeCircle = this.NativeMap.AddCircle(circleOptions);

								// This is necessary to create CircleId thanks to which there is a posibility to match by ID
								circle.Id = nativeCircle.Id;
							}
						}
						else
						{
							ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, "Droid - MapRenderer - AddCustomItems: CustomCircles jsou null!!!");
                        }
                    }
					else
					{
						ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, "Droid - MapRenderer - AddCustomItems: Element není Controls.Forms.Map.Map.Map!!!");
                    }
                }
				else
				{
					ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, "Droid - MapRenderer - AddCustomItems: Element je null!!!");
                }

                this.pinsUpdating = false;
				this.circlesUpdating = false;

				// OnMapCustomItemsLoaded is raised even when the pin or circle list was null and
				// was only logged.
				if (this.Element != null && this.Element is FormsMap)
				{
					(this.Element as FormsMap).OnMapCustomItemsLoaded();
				}
                else
                {
					ErrorLog.Instance.StartAddRecord(ErrorTypes.Information, "Droid - MapRenderer - AddCustomItems: Element je null nebo není Control.Forms.Map.Map!!!");
                }
			}
        }

        /// <summary>
        /// Icon precedence is an asset at ImagePath first, then a tinted default marker for Color,
        /// then ImageData cached under ImageName. With none of these, the default marker stays. A
        /// failed image load leaves the default icon, because the returned bool is ignored.
        /// </summary>
        protected virtual async Task<MarkerOptions> CreateMarker(MapPin pin)
        {
            MarkerOptions marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Title);
            marker.SetSnippet(pin.Subtitle);
            marker.InvokeZIndex(pin.ZIndex);

            if (!string.IsNullOrEmpty(pin.ImagePath))
            {
                await this.AddMarkerImage(marker, pin.ImagePath);
            }
            else if (pin.Color.HasValue)
            {
                this.SetMarkerColor(marker, pin.Color.Value);
            }
            else if (pin.ImageData != null && !string.IsNullOrEmpty(pin.ImageName))
            {
                await this.AddMarkerImage(marker, pin.ImageName, pin.ImageData);
            }

            return marker;
        }

        /// <summary>
        /// A stroke or fill colour that is not set is left out, so CircleOptions keeps its own
        /// default for it.
        /// </summary>
        protected virtual async Task<CircleOptions> CreateCircle(MapCircle circle)
        {
            CircleOptions circleOptions = new CircleOptions();
            circleOptions.InvokeCenter(new LatLng(circle.Position.Latitude, circle.Position.Longitude));
            circleOptions.InvokeRadius(circle.Radius);
            circleOptions.InvokeStrokeWidth(circle.StrokeWidth);

            if (circle.StrokeColor.HasValue)
            {
                circleOptions.InvokeStrokeColor(circle.StrokeColor.Value.ToAndroid().ToArgb());
            }

            if (circle.FillColor.HasValue)
            {
                circleOptions.InvokeFillColor(circle.FillColor.Value.ToAndroid().ToArgb());
            }

            return circleOptions;
        }

        /// <summary>
        /// The default marker can only be tinted by hue. Greys, black and white have no hue, so
        /// they get hue 0, which is red on the default marker. Other colours use their HSV hue in
        /// degrees. Example: pure blue gives 240.
        /// </summary>
        private void SetMarkerColor(MarkerOptions marker, Xamarin.Forms.Color color)
        {
            if (!this.colors.ContainsKey(color.ToString()))
            {
                if (color.R == color.G && color.G == color.B)
                {
                    // black and white
                    this.colors.Add(color.ToString(), BitmapDescriptorFactory.DefaultMarker(default(float)));
                }
                else
                {
                    // for coloured colors
                    float[] hsvComponents = new float[3];
                    Android.Graphics.Color.ColorToHSV(color.ToAndroid(), hsvComponents);
                    var markerColor = BitmapDescriptorFactory.DefaultMarker(hsvComponents[0]);

                    this.colors.Add(color.ToString(), markerColor);
                }
            }

            marker.SetIcon(this.colors[color.ToString()]);
        }

        /// <summary>
        /// Loads the image from the app's Android assets. After the await, another call may already
        /// have cached the same path, so the second ContainsKey check stops Add from throwing on a
        /// duplicate key. On any exception, the error is logged, false is returned and the marker
        /// icon is left unchanged.
        /// </summary>
        protected async Task<bool> AddMarkerImage(MarkerOptions marker, string path)
        {
            if (!this.bitmaps.ContainsKey(path))
            {
                try
                {
                    using (Stream reader = this.Context.Assets.Open(path))
                    {
                        var bitmap = await BitmapFactory.DecodeStreamAsync(reader);
                        marker.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));
                        if (!this.bitmaps.ContainsKey(path))
                        {
                            this.bitmaps.Add(path, bitmap);
						}
					}

                    return true;
                }
                catch (Exception e)
                {
                    await ErrorLog.Instance.AddExceptionRecord(true, e);
                    return false;
                }
            }
            else
            {
                // A cache hit still wraps the cached bitmap in a new descriptor for each marker.
                marker.SetIcon(BitmapDescriptorFactory.FromBitmap(this.bitmaps[path]));
            }

            return true;
        }

        /// <summary>
        /// Same flow as the asset overload, but decodes from the supplied bytes, with key as the
        /// cache name.
        /// </summary>
        protected async Task<bool> AddMarkerImage(MarkerOptions marker, string key, byte[] imageData)
        {
            if (!this.bitmaps.ContainsKey(key))
            {
                try
                {
                    var bitmap = await BitmapFactory.DecodeByteArrayAsync(imageData, 0, imageData.Length);
                    marker.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));
                    if (!this.bitmaps.ContainsKey(key))
                    {
                        this.bitmaps.Add(key, bitmap);
                    }

                    return true;
                }
                catch (Exception e)
                {
                    await ErrorLog.Instance.AddExceptionRecord(true, e);
                    return false;
                }
            }
            else
            {
                marker.SetIcon(BitmapDescriptorFactory.FromBitmap(this.bitmaps[key]));
            }

            return true;
        }

        /// <summary>
        /// NativeMap is available only from here, so calls to AddCustomItems before this point do
        /// nothing, and the first real rebuild happens here.
        /// </summary>
        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            // for event with pin id
            this.NativeMap.InfoWindowClick += this.OnMapMarkerClick;

            this.AddCustomItems();
        }

        /// <summary>
        /// A linear search matches the clicked marker to a pin through the Id that AddCustomItems
        /// stored. A pin whose Id was never set cannot match, and when nothing matches, no tap is
        /// raised.
        /// </summary>
        private void OnMapMarkerClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var marker = e.Marker;

            MapPin pin = null;
            for (int index = 0; index < (this.Element as FormsMap).CustomPins.Count; index++)
            {
                MapPin customPin = (this.Element as FormsMap).CustomPins[index];
                if (string.Equals(customPin.Id, marker.Id))
                {
                    pin = customPin;
                    break;
                }
            }

            pin?.OnTap();
        }

		/// <summary>
		/// Recycle frees each bitmap's native pixel memory. Keys are copied with ToList because
		/// writing to the dictionary while enumerating its live key collection would invalidate the
		/// enumerator.
		/// </summary>
		private void ClearBitmaps()
        {
            if (this.bitmaps != null)
            {
                foreach(var key in this.bitmaps.Keys.ToList())
                {
                    this.bitmaps[key].Recycle();
                    this.bitmaps[key] = null;
                }

                this.bitmaps.Clear();
            }
        }

        private void ClearColors()
        {
            if (this.colors != null)
            {
                foreach (KeyValuePair<string, BitmapDescriptor> bitmapDescriptor in this.colors)
                {
                    bitmapDescriptor.Value.Dispose();
                }

                this.colors.Clear();
            }
        }

		/// <summary>
		/// Caches are released before the native map is cleared and disposed. Location display is
		/// switched off and the click handler removed first.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                this.ClearBitmaps();
                this.ClearColors();

                if (this.NativeMap != null)
                {
                    this.NativeMap.MyLocationEnabled = false;
                    this.NativeMap.InfoWindowClick -= this.OnMapMarkerClick;
                    this.NativeMap.Clear();
                    this.NativeMap.Dispose();
                }
            }
        }
    }
}
