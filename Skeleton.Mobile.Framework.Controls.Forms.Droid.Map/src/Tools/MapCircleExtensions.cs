/*
 * Converts a MapCircle into Google Maps circle options.
 */
using Android.Gms.Maps.Model;

using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;

using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools
{
	internal static class MapCircleExtensions
	{
		public static CircleOptions CreateCircle(this MapCircle circle)
		{
			var circleOptions = new CircleOptions();
			circleOptions.InvokeCenter(new LatLng(circle.Position.Latitude, circle.Position.Longitude));
			circleOptions.InvokeRadius(circle.Radius);
			// Center, radius and stroke width are always copied; the stroke and fill colors are
			// set only when present, otherwise the native defaults apply.
			circleOptions.InvokeStrokeWidth(circle.StrokeWidth);

			if (circle.StrokeColor.HasValue)
			{
				// ToAndroid yields an Android color, which is cast to the packed int that the
				// options call takes.
				circleOptions.InvokeStrokeColor((int)circle.StrokeColor.Value.ToAndroid());
			}
			if (circle.FillColor.HasValue)
			{
				circleOptions.InvokeFillColor((int)circle.FillColor.Value.ToAndroid());
			}

			return circleOptions;
		}
	}
}
