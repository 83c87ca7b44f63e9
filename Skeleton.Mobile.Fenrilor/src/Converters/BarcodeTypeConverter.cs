using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using ZXing;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Turns the festival's accreditation code type into the ZXing format of the same name,
    /// ignoring case and underscores (QRCode gives QR_CODE, Code128 gives CODE_128). A type with
    /// no such format (None) gives QR_CODE, the barcode view's own default.
    /// </summary>
    public class BarcodeTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = Normalize(value?.ToString());
            return Enum.GetValues(typeof(BarcodeFormat))
                .Cast<BarcodeFormat>()
                .Where(format => Normalize(format.ToString()) == name)
                .DefaultIfEmpty(BarcodeFormat.QR_CODE)
                .First();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static string Normalize(string name) => name?.Replace("_", string.Empty).ToUpperInvariant();
    }
}
