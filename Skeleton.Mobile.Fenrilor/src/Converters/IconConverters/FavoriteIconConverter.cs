/*
 * Turns a flag into a toolbar star icon from ToolbarFontImageSourceFactory.
 */
using System;
using System.Globalization;
using Skeleton.Mobile.Fenrilor.Tools;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters.IconConverters
{
    /// <summary>
    /// Toolbar star: solid when the favourites are on, regular when off.
    /// </summary>
    public class FavoriteIconConverter : IValueConverter
    {
        /// <summary>
        /// Both states use this one glyph; only the font style differs.
        /// </summary>
        private const string StarGlyph = "\uF005";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives the solid icon. False, null or any other value gives the
            // regular one.
            return value is bool favorite && favorite
                ? ToolbarFontImageSourceFactory.GetAwesomeSolidIcon(StarGlyph)
                : ToolbarFontImageSourceFactory.GetAwesomeRegularIcon(StarGlyph);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
