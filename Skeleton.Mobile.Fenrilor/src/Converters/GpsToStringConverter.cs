/*
 * Formats a Gps position as invariant-culture text for display.
 */
using System;
using System.Globalization;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Writes a position as "latitude, longitude", e.g. "50.08804, 14.42076".
    /// </summary>
    public class GpsToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Gps gps)
            {
                // With up to five decimals and no trailing zeros, 50.1 stays "50.1". The invariant
                // culture keeps the dot separator whatever the device language is.
                return string.Format(CultureInfo.InvariantCulture, "{0:0.#####}, {1:0.#####}", gps.Latitude, gps.Longitude);
            }

            // Any value that is not a Gps, including null, gives null, so the bound text stays
            // empty.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
