using System;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Text of a trailer link: the provider's name for YouTube and Vimeo (shown beside their
    /// icon), the link itself otherwise.
    /// </summary>
    public class TrailerTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var link = value as string;
            if (link == null)
            {
                return null;
            }

            if (link.Contains("youtube"))
            {
                return "YouTube";
            }

            if (link.Contains("vimeo"))
            {
                return "Vimeo";
            }

            return link;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
