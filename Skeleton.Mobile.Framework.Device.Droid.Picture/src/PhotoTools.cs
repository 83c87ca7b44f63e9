/*
 * Helpers for orienting, decoding and scaling photos with Android graphics. RotateImageCorrectly
 * finds a rotation angle from the media provider or from EXIF, then rewrites the file upright as
 * JPEG. DecodeFile decodes a subsampled bitmap using CalculateSampleSize. CreateScaledBitmap
 * rotates and scales a bitmap to the size CalculateDstRect gives. CalculateSrcRect gives the
 * centred source region that the Crop logic keeps.
 */
using System.IO;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Provider;
using Java.IO;
using Skeleton.Mobile.Framework.Device.Picture;

namespace Skeleton.Mobile.Framework.Device.Droid.Picture
{
    internal class PhotoTools
    {
        /// <summary>
        /// The angle comes from the Orientation column when the query returns a cursor, and stays 0
        /// if that cursor has no row. Only when the query returns null is the EXIF tag read. That
        /// maps 90, 180 and 270, and leaves every other value, such as flips, at 0. The whole file
        /// is then decoded at full size, rotated, and written back as JPEG at quality 80, even when
        /// the angle is 0.
        /// </summary>
        public static void RotateImageCorrectly(Java.IO.File file, ContentResolver cr)
        {
            var path = Uri.FromFile(file);
            float rotate = 0;
            var mediaProjection = new[] { MediaStore.Images.ImageColumns.Orientation };

            ICursor cursor = cr.Query(path, mediaProjection, null, null, null);
            if (cursor != null)
            {
                if (cursor.MoveToFirst())
                    rotate = cursor.GetInt(0);

                cursor.Close();
            }
            else
            {
                int orientation = new ExifInterface(path.Path).GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);

                if (orientation == (int)Orientation.Rotate90)
                {
                    rotate = 90;
                }

                else if (orientation == (int)Orientation.Rotate180)
                {
                    rotate = 180;
                }

                else if (orientation == (int)Orientation.Rotate270)
                {
                    rotate = 270;
                }
            }

            var matrix = new Matrix();
            matrix.PostRotate(rotate);
            var bitmap = Bitmap.CreateBitmap(BitmapFactory.DecodeFile(file.AbsolutePath));

            var rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

            // FileMode.Create truncates the source file, so the rotated JPEG replaces the original
            // in place.
            var outputStream = new FileStream(file.AbsolutePath, FileMode.Create);
            rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, outputStream);
            outputStream.Close();
        }

        /// <summary>
        /// Bounds are read first and the flag is cleared before the pixel decode. Example:
        /// 4000x3000 to 800x800 with Fit has a source aspect of 1.33 against 1, so the sample size
        /// is 4000/800 = 5. A result below 1, from a source smaller than the target, is treated by
        /// BitmapFactory as 1.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, int dstWidth, int dstHeight, AbsPictureManager.ScalingLogic scalingLogic)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(pathName, options);
            options.InJustDecodeBounds = false;
            options.InSampleSize = CalculateSampleSize(options.OutWidth, options.OutHeight, dstWidth, dstHeight, scalingLogic);
            
            return BitmapFactory.DecodeFile(pathName, options);
        }

        public static Bitmap CreateScaledBitmap(Bitmap unscaledBitmap, int dstWidth, int dstHeight, AbsPictureManager.ScalingLogic scalingLogic, float rotation = 0f)
        {
            // For 90 or 270 degrees the width and height are swapped, so the target size is
            // computed for the rotated shape. PreRotate followed by PostScale rotates first and
            // then scales. Example: a 3000x4000 bitmap at 90 degrees into 1000x1000 with Fit is
            // treated as 4000x3000 and gets a 1000x750 target. Both scale factors are then 0.25,
            // so the output is 1000x750.
            var unscaledWidth = rotation == 90 || rotation == 270 ? unscaledBitmap.Height : unscaledBitmap.Width;
            var unscaledHeight = rotation == 90 || rotation == 270 ? unscaledBitmap.Width : unscaledBitmap.Height;

            var dstRect = CalculateDstRect(unscaledWidth, unscaledHeight, dstWidth, dstHeight, scalingLogic);
            var matrix = new Matrix();
            matrix.PreRotate(rotation);
            matrix.PostScale((float)dstRect.Width() / unscaledWidth, (float)dstRect.Height() / unscaledHeight);

            return Bitmap.CreateBitmap(unscaledBitmap, 0, 0, unscaledBitmap.Width, unscaledBitmap.Height, matrix, true);
        }

        /// <summary>
        /// With Fit, the division uses the side that limits the fit: width for a source wider than
        /// the target, height otherwise. Any other logic divides by the opposite side, so the side
        /// that must cover the target still reaches it. Integer division rounds down. Example:
        /// 4000x3000 to 1000x1000 gives 4 with Fit and 3 otherwise.
        /// </summary>
        public static int CalculateSampleSize(int srcWidth, int srcHeight, int dstWidth, int dstHeight, AbsPictureManager.ScalingLogic scalingLogic)
        {
            if (scalingLogic == AbsPictureManager.ScalingLogic.Fit)
            {
                float srcAspect = (float)srcWidth / (float)srcHeight;
                float dstAspect = (float)dstWidth / (float)dstHeight;

                if (srcAspect > dstAspect)
                {
                    return srcWidth / dstWidth;
                }
                else
                {
                    return srcHeight / dstHeight;
                }
            }
            else
            {
                float srcAspect = (float)srcWidth / (float)srcHeight;
                float dstAspect = (float)dstWidth / (float)dstHeight;

                if (srcAspect > dstAspect)
                {
                    return srcHeight / dstHeight;
                }
                else
                {
                    return srcWidth / dstWidth;
                }
            }
        }

        /// <summary>
        /// With Crop, this returns a centred window of the target aspect ratio. Example: 4000x3000
        /// to 1000x1000 gives a window 3000 wide starting at left 500, which is Rect(500, 0, 3500,
        /// 3000). Any other logic returns the whole source.
        /// </summary>
        public static Rect CalculateSrcRect(int srcWidth, int srcHeight, int dstWidth, int dstHeight, AbsPictureManager.ScalingLogic scalingLogic)
        {
            if (scalingLogic == AbsPictureManager.ScalingLogic.Crop)
            {
                float srcAspect = (float)srcWidth / (float)srcHeight;
                float dstAspect = (float)dstWidth / (float)dstHeight;

                if (srcAspect > dstAspect)
                {
                    int srcRectWidth = (int)(srcHeight * dstAspect);
                    int srcRectLeft = (srcWidth - srcRectWidth) / 2;
                    return new Rect(srcRectLeft, 0, srcRectLeft + srcRectWidth, srcHeight);
                }
                else
                {
                    int srcRectHeight = (int)(srcWidth / dstAspect);
                    int srcRectTop = (int)(srcHeight - srcRectHeight) / 2;
                    return new Rect(0, srcRectTop, srcWidth, srcRectTop + srcRectHeight);
                }
            }
            else
            {
                return new Rect(0, 0, srcWidth, srcHeight);
            }
        }

        /// <summary>
        /// With Fit, this returns the largest rectangle of the source aspect ratio inside the
        /// target. Example: 4000x3000 into 1000x1000 gives Rect(0, 0, 1000, 750). Any other logic
        /// returns the full target size, which stretches the image unless it was cropped first.
        /// </summary>
        public static Rect CalculateDstRect(int srcWidth, int srcHeight, int dstWidth, int dstHeight, AbsPictureManager.ScalingLogic scalingLogic)
        {
            if (scalingLogic == AbsPictureManager.ScalingLogic.Fit)
            {
                float srcAspect = (float)srcWidth / (float)srcHeight;
                float dstAspect = (float)dstWidth / (float)dstHeight;

                if (srcAspect > dstAspect)
                {
                    return new Rect(0, 0, dstWidth, (int)(dstWidth / srcAspect));
                }
                else
                {
                    return new Rect(0, 0, (int)(dstHeight * srcAspect), dstHeight);
                }
            }
            else
            {
                return new Rect(0, 0, dstWidth, dstHeight);
            }
        }
    }
}
