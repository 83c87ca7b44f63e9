using System;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Brand glyph of a trailer link: YouTube or Vimeo (matched as the film detail matches them);
    /// any other link has none.
    /// </summary>
    public class LinkToIconConverter : IValueConverter
    {
        private const string YouTubeGlyph = "\uF167";
        private const string VimeoGlyph = "\uF27D";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var link = value as string ?? string.Empty;
            if (link.Contains("youtube"))
            {
                return YouTubeGlyph;
            }

            if (link.Contains("vimeo"))
            {
                return VimeoGlyph;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
