/*
 * Turns a polyline model into Google Maps PolylineOptions. The line is blue unless LineColor is
 * set, it is geodesic, and the model's points are converted to LatLng in their original order.
 */
namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools
{
    using Android.Gms.Maps.Model;
    using System.Collections.Generic;
    using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
    using Xamarin.Forms.Platform.Android;
    using Color = Xamarin.Forms.Color;

    static class PolylineExtensions
    {
        public static PolylineOptions CreatePolyline(this Skeleton.Mobile.Framework.Controls.Forms.Map.Models.Polyline polyline)
        {
            PolylineOptions polylineOptions = new PolylineOptions();
            Color color = Color.Blue;
            if (polyline.LineColor.HasValue)
                color = polyline.LineColor.Value;
            polylineOptions.InvokeColor(color.ToAndroid());
            // Geodesic segments follow the earth's great circles instead of straight lines on the
            // projected map.
            polylineOptions.Geodesic(true);
            List<LatLng> points = new List<LatLng>(polyline.Points.Length);
            foreach (var point in polyline.Points)
            {
                points.Add(new LatLng(point.Latitude, point.Longitude));
            }
            polylineOptions.Add(points.ToArray());
            return polylineOptions;
        }
    }
}
