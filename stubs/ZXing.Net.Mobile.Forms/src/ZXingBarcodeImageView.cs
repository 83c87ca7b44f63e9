// Stands in for ZXing.Net.Mobile.Forms.ZXingBarcodeImageView (package not served). Only the members the app
// uses. Where the phone's renderer draws the barcode into the image, this view encodes BarcodeValue with
// ZXing.Net into a 32-bit BMP and shows it as its Source.
using System;
using System.IO;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Changing the format, the value or the options re-encodes the barcode at once through
    /// Regenerate, and ToBmp wraps the writer's pixels behind a 54-byte header. A null or empty
    /// value clears Source rather than encoding anything.
    /// </summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE,
                propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).Regenerate());

        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).Regenerate());

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), new EncodingOptions(),
                propertyChanged: (bindable, oldValue, newValue) => ((ZXingBarcodeImageView)bindable).Regenerate());

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        private void Regenerate()
        {
            if (string.IsNullOrEmpty(BarcodeValue))
            {
                Source = null;
                return;
            }

            var writer = new BarcodeWriterPixelData { Format = BarcodeFormat, Options = BarcodeOptions ?? new EncodingOptions() };
            var bitmap = ToBmp(writer.Write(BarcodeValue));
            Source = ImageSource.FromStream(() => new MemoryStream(bitmap));
        }

        /// <summary>
        /// The writer's pixels are BGRA rows from the top, which a 32-bit BMP with a negative height holds as they are.
        /// </summary>
        private static byte[] ToBmp(ZXing.Rendering.PixelData pixelData)
        {
            const int headerSize = 54;
            var bmp = new byte[headerSize + pixelData.Pixels.Length];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(headerSize).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(pixelData.Width).CopyTo(bmp, 18);
            BitConverter.GetBytes(-pixelData.Height).CopyTo(bmp, 22);
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)32).CopyTo(bmp, 28);
            BitConverter.GetBytes(pixelData.Pixels.Length).CopyTo(bmp, 34);
            pixelData.Pixels.CopyTo(bmp, headerSize);
            return bmp;
        }
    }
}
