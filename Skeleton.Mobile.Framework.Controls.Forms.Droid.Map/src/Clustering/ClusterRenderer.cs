/*
 * Customises how the clustering library draws single items and clusters. Before an item's marker
 * is created, its CustomMapPin fills the marker options and the item's own Icon is applied over
 * them. After the marker exists, its native Id is linked back to the pin through SkeletonMap. An
 * optional fixed colour replaces the library's cluster colours, and an optional z-index is applied
 * to cluster markers only.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Com.Google.Maps.Android.Clustering;
using Com.Google.Maps.Android.Clustering.View;
using Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Android.Graphics;
namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Clustering
{
	internal class ClusterRenderer : DefaultClusterRenderer
	{
		private Context context;
		private Dictionary<string, BitmapDescriptor> colors;
		private Dictionary<string, Bitmap> bitmaps;
		private Android.Graphics.Color? clusterColor;
		private float? zIndex;

		public ClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager, Dictionary<string, BitmapDescriptor> colors, Dictionary<string, Bitmap> bitmaps, Android.Graphics.Color? clusterColor = null, float? zIndex = null) : base(context, map, clusterManager)
		{
			this.context = context;
			this.colors = colors;
			this.bitmaps = bitmaps;
			this.clusterColor = clusterColor;
			this.zIndex = zIndex;
		}

		protected ClusterRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// Items that are not ClusterItem keep the library's default options. SetMarkerData runs
		/// before SetIcon, so an item Icon, when set, is applied after whatever the pin writes.
		/// </summary>
		protected override void OnBeforeClusterItemRendered(Java.Lang.Object p0, MarkerOptions p1)
		{
			base.OnBeforeClusterItemRendered(p0, p1);

			if (!(p0 is ClusterItem))
			{
				return;
			}

			(p0 as ClusterItem).MapPin.SetMarkerData(p1);
			if ((p0 as ClusterItem).Icon != null)
			{
				p1.SetIcon((p0 as ClusterItem).Icon);
			}
		}

		protected override void OnClusterItemRendered(Java.Lang.Object p0, Marker p1)
		{
			base.OnClusterItemRendered(p0, p1);
			if (p0 is ClusterItem)
			{
				// The marker Id only exists once the marker is rendered, so the link between
				// native marker and pin is made here rather than before rendering.
				SkeletonMap.ConnectNativePinToAbstractPin(p1.Id, (p0 as ClusterItem).MapPin);
			}
		}

		protected override void OnBeforeClusterRendered(ICluster p0, MarkerOptions p1)
		{
			base.OnBeforeClusterRendered(p0, p1);

			if (this.zIndex.HasValue)
			{
				p1.InvokeZIndex(this.zIndex.Value);
			}
		}

		/// <summary>
		/// When a cluster colour is given, it is returned for every cluster size, so all clusters
		/// share one colour. Without it, the base class picks a colour from the size.
		/// </summary>
		protected override int GetColor(int p0)
		{
			if (this.clusterColor.HasValue)
			{
				return this.clusterColor.Value;
			}

			return base.GetColor(p0);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
