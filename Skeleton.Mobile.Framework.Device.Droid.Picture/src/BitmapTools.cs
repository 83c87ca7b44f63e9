/*
 * Decodes bitmaps at reduced size from a file path, an app resource or a file descriptor. Each
 * decode runs in two passes. The first pass reads only the image bounds, CalculateInSampleSize
 * turns those bounds and the requested size into a subsample factor, and the second pass decodes
 * the pixels with that factor.
 */
using Android.Content.Res;
using Android.Graphics;
using Java.IO;
using static Skeleton.Mobile.Framework.Device.Picture.AbsPictureManager;

namespace Skeleton.Mobile.Framework.Device.Droid.Picture
{
    internal static class BitmapTools
    {
        /// <summary>
        /// The factor stays 1 unless both sides exceed the request. It then grows while half of
        /// each side, divided by the factor, is still larger than the requested side. It doubles up
        /// to 4, grows by 1.5 below 9, and by 1.25 after that. Example: 4000x3000 to 500x500 gives
        /// halves of 2000x1500, and the factor goes 1, 2, 4, stopping at 4 because 2000/4 = 500 is
        /// not greater than 500.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            if (height > reqHeight && width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
                {
                    if (inSampleSize < 4)
                        inSampleSize *= 2;

                    else if (inSampleSize < 9)
                        inSampleSize = (int)(inSampleSize * 1.5);

                    else
                        inSampleSize = (int)(inSampleSize * 1.25);
                }
            }

            return inSampleSize;
        }

        public static Bitmap DecodeSampledBitmapFromFile(string path, int reqWidth, int reqHeight)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            // With InJustDecodeBounds set, this call only fills OutWidth and OutHeight. The flag
            // must be cleared before the second decode, or that decode returns no bitmap.
            BitmapFactory.DecodeFile(path, options);

            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;

            return BitmapFactory.DecodeFile(path, options);
        }

        public static Bitmap DecodeSampledBitmapFromResources(Resources res, int resId, int reqWidth, int reqHeight)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            BitmapFactory.DecodeResource(res, resId, options);

            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;

            return BitmapFactory.DecodeResource(res, resId, options);
        }

        public static Bitmap DecodeSampledBitmapFromFile(FileDescriptor fileDescriptor,
            int reqWidth, int reqHeight)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            // The empty Rect fills the outPadding argument. Both calls read from the same
            // descriptor.
            BitmapFactory.DecodeFileDescriptor(fileDescriptor, new Rect(0, 0, 0, 0), options);

            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;

            return BitmapFactory.DecodeFileDescriptor(fileDescriptor, new Rect(0, 0, 0, 0), options);
        }
    }
}
