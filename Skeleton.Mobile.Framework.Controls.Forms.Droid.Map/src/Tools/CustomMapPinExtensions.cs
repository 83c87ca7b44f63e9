/*
 * Turns a custom map pin into Google Maps marker options. Position, title, snippet, z-index and
 * draggability are copied first, and then an icon is chosen. The icon comes from in-memory image
 * bytes, or failing that an asset file path, or failing that a default marker tinted to the pin's
 * color. Decoded bitmaps and color descriptors are cached in dictionaries the caller passes in,
 * keyed by image name, asset path or color string, so reuse depends on passing the same
 * dictionaries on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;

using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Error.Log;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Xamarin.Forms.Color;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools
{
	internal static class CustomMapPinExtensions
	{
		/// <summary>
		/// If GetBitmap finds no icon source or decoding fails, no icon is set and the marker keeps
		/// the map's default icon.
		/// </summary>
		public static async Task<MarkerOptions> CreateMarker(this CustomMapPin customMapPin,
			Context context,
			Dictionary<string, BitmapDescriptor> colors,
			Dictionary<string, Bitmap> bitmaps)
		{
			var marker = new MarkerOptions();
			marker.SetPosition(new LatLng(customMapPin.Position.Latitude, customMapPin.Position.Longitude));
			marker.SetTitle(customMapPin.Title);
			marker.SetSnippet(customMapPin.Subtitle);

			SetMarkerData(customMapPin, marker);

			var bitmap = await GetBitmap(customMapPin,
				context, colors, bitmaps);
			if (bitmap != null)
			{
				marker.SetIcon(bitmap);
			}

			return marker;
		}

		public static void SetMarkerData(this CustomMapPin customMapPin,
			MarkerOptions marker)
		{
			marker.InvokeZIndex(customMapPin.ZIndex);
			marker.Draggable(customMapPin.Draggable);
		}

		/// <summary>
		/// ImageData counts only when ImageName is also non-empty, because the name is its cache
		/// key; ImagePath comes next and Color last, so a pin with both ImagePath and Color gets
		/// the asset image.
		/// </summary>
		public static async Task<BitmapDescriptor?> GetBitmap(this CustomMapPin customMapPin,
			Context context,
			Dictionary<string, BitmapDescriptor> colors,
			Dictionary<string, Bitmap> bitmaps)
		{
			BitmapDescriptor? bitmap = null;
			if (customMapPin.ImageData != null
				&& !string.IsNullOrEmpty(customMapPin.ImageName))
			{
				bitmap = await GetMarkerImage(customMapPin.ImageName, customMapPin.ImageData,
					bitmaps);
			}
			else if (!string.IsNullOrEmpty(customMapPin.ImagePath))
			{
				bitmap = await GetMarkerImage(customMapPin.ImagePath, context,
					bitmaps);
			}
			else if (customMapPin.Color.HasValue)
			{
				bitmap = GetMarkerColor(customMapPin.Color.Value, colors);
			}

			return bitmap;
		}

		/// <summary>
		/// If the dictionary is null, a local one is used, so the descriptor is built but not kept
		/// for later calls.
		/// </summary>
		private static BitmapDescriptor? GetMarkerColor(Color color,
			Dictionary<string, BitmapDescriptor>? colors)
		{
			if (colors == null)
			{
				colors = new Dictionary<string, BitmapDescriptor>();
			}

			if (!colors.ContainsKey(color.ToString()))
			{
				// A grey such as white (R=G=B) has no meaningful hue, so hue 0 is used, which
				// gives the red default marker.
				if ((color.R == color.G)
					&& (color.G == color.B))
				{
					colors.Add(color.ToString(), BitmapDescriptorFactory.DefaultMarker(0));
				}
				else
				{
					// ColorToHSV writes hue in degrees at index 0; saturation and brightness are
					// dropped because DefaultMarker only takes a hue.
					var hsv = new float[3];
					Android.Graphics.Color.ColorToHSV(color.ToAndroid(), hsv);
					var pinColor = BitmapDescriptorFactory.DefaultMarker(hsv[0]);
					colors.Add(color.ToString(), pinColor);
				}
			}

			return colors[color.ToString()];
		}

		private static async Task<BitmapDescriptor?> GetMarkerImage(string path,
			Context context,
			Dictionary<string,Bitmap> bitmaps)
		{
			// On a cache hit the asset is not reopened; the path itself is the key.
			if (!bitmaps.ContainsKey(path))
			{
				try
				{
					using Stream reader = context.Assets.Open(path);
					var bmp = await BitmapFactory.DecodeStreamAsync(reader);

					// The key is checked again because another call may have cached it while this
					// decode was awaited, and Dictionary.Add throws on a duplicate key.
					if (bmp != null && !bitmaps.ContainsKey(path))
					{
						bitmaps.Add(path, bmp);
					}

					return BitmapDescriptorFactory.FromBitmap(bmp);
				}
				catch (Exception ex)
				{
					// Any failure, such as a missing asset or an unreadable stream, is logged and
					// returns null, so the caller leaves the icon unset.
					await ErrorLog.Instance.AddExceptionRecord(true, ex);
					return null;
				}

			}

			return BitmapDescriptorFactory.FromBitmap(bitmaps[path]);
		}

		/// <summary>
		/// Once a name is cached, new bytes under that same name are ignored and the first decoded
		/// bitmap is reused.
		/// </summary>
		private static async Task<BitmapDescriptor?> GetMarkerImage(string key,
			byte[] imageData,
			Dictionary<string, Bitmap> bitmaps)
		{
			if (!bitmaps.ContainsKey(key))
			{
				try
				{
					var bmp = await BitmapFactory.DecodeByteArrayAsync(imageData, 0, imageData.Length);

					if (bmp != null && !bitmaps.ContainsKey(key))
					{
						bitmaps.Add(key, bmp);
					}

					return BitmapDescriptorFactory.FromBitmap(bmp);
				}
				catch (Exception ex)
				{
					await ErrorLog.Instance.AddExceptionRecord(true, ex);
					return null;
				}

			}

			return BitmapDescriptorFactory.FromBitmap(bitmaps[key]);
		}
	}
}
