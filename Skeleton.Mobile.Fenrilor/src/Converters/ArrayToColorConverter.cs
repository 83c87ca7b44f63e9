using System;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Picks the colour at the index given as the parameter (e.g. "0" to "4"); an index past the
    /// end of the colours gives Transparent.
    /// </summary>
    public class ArrayToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var index = System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            if (value is Color[] colors && index >= 0 && index < colors.Length)
            {
                return colors[index];
            }

            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
