using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters.Abstract
{
    /// <summary>
    /// Shows a photo held as bytes; with no bytes the placeholder image file is shown instead.
    /// </summary>
    public abstract class PhotoToImageSourceConverter : IValueConverter
    {
        protected abstract string Placeholder { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is byte[] photo && photo.Length > 0)
            {
                return ImageSource.FromStream(() => new MemoryStream(photo));
            }

            return ImageSource.FromFile(Placeholder);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
