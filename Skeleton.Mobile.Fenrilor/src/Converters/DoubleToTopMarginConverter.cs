using System;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Turns the vertical scroll offset into a top margin, so an overlay moves down with the
    /// scroll and stays at the top of the visible area.
    /// </summary>
    public class DoubleToTopMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness(0, value is double offset ? offset : 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
