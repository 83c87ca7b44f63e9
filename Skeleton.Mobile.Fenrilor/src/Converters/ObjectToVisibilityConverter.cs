using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Shows an element only when its value has something to show: no value, a blank text or an
    /// empty list hide it.
    /// </summary>
    public class ObjectToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return !string.IsNullOrWhiteSpace(text);
                case ICollection collection:
                    return collection.Count > 0;
                default:
                    return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
