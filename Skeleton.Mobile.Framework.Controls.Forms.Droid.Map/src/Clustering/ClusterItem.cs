/*
 * Wraps one CustomMapPin as an item for the Android map clustering library. Position, title and
 * snippet are read from the pin on every access, and Icon, when set, replaces the marker icon that
 * ClusterRenderer applies.
 */
using Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Clustering
{
	internal class ClusterItem : Java.Lang.Object, IClusterItem
	{
		/// <summary>
		/// A new LatLng is built from the pin's current position on each read, so moving the pin is
		/// reflected the next time the cluster manager asks.
		/// </summary>
		public LatLng Position
		{
			get
			{
				return new LatLng(MapPin.Position.Latitude, MapPin.Position.Longitude);
			}
		}

		public string Snippet
		{
			get
			{
				return MapPin.Subtitle;
			}
		}

		public string Title
		{
			get
			{
				return MapPin.Title;
			}
		}

		public CustomMapPin MapPin
		{
			get;
			set;
		}

		public BitmapDescriptor Icon
		{
			get;
			set;
		}

		public ClusterItem(CustomMapPin mapPin)
		{
			this.MapPin = mapPin;
		}
	}
}
