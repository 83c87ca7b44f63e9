using System;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters.Abstract
{
    /// <summary>
    /// Turns a flag into an image file: ActiveIcon for true, NoActiveIcon for false or no value.
    /// </summary>
    public abstract class BoolToIconConverter : IValueConverter
    {
        protected abstract string NoActiveIcon { get; }

        protected abstract string ActiveIcon { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new FileImageSource { File = value is bool active && active ? ActiveIcon : NoActiveIcon };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
