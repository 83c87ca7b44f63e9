/*
 * Implements the Android picture manager: taking a camera photo, picking an image from the
 * gallery, saving bytes to the gallery, and resizing an image or stripping its alpha. The camera
 * and gallery flows require the context set by RefreshContext to be an Activity that also
 * implements IPictureResult. Each flow subscribes a one-shot handler to ActivityResult, starts an
 * activity for result, and awaits a TaskCompletionSource that the handler completes. Resizing
 * decodes the image, takes a rotation from EXIF when the output is JPEG, and then uses PhotoTools
 * to scale before re-encoding.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using Java.IO;
using Java.Nio;
using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Device.Picture;
using System;
using System.IO;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using Stream = System.IO.Stream;
using Uri = Android.Net.Uri;

namespace Skeleton.Mobile.Framework.Device.Droid.Picture
{
    public class PictureManager : AndroidPictureManager
    {
        /// <summary>
        /// The request codes let each result handler tell its own activity result apart from the
        /// others.
        /// </summary>
        private const int requestImageCapture = 1;
        private const int requestImageGallery = 2;
        /// <summary>
        /// One temporary internal file is shared by the EXIF read from bytes and by the copy of
        /// gallery content that has no local path.
        /// </summary>
        private const string exifTempName = "PictureManager_Exif_photo.jpg";
        /// <summary>
        /// The camera always writes this fixed file under FilesDir, so each capture overwrites the
        /// one before it.
        /// </summary>
        private const string cameraTempName = "PictureManager_Camera_photo.jpg";

        /// <summary>
        /// Must be set through RefreshContext before any camera or gallery call. Its type is
        /// checked only when such a call runs.
        /// </summary>
        private Context context;

        public override void RefreshContext(Context context)
        {
            this.context = context;
        }

        #region Camera

        // Camera
        private async Task<string> GetFilenameFromCamera()
        {
            Activity activity = null;
            IPictureResult pictureResult = null;

            if (context is Activity && context is IPictureResult)
            {
                activity = context as Activity;
                pictureResult = context as IPictureResult;
            }
            else
                throw new NotImplementedException("MainActivity musi implementovat rozhrani IPictureResult!");

            // The handler unsubscribes itself before doing anything else, so it runs once. It
            // completes with the path after rotation, or with the exception if rotation throws. A
            // non-OK result, or a result for another request code, ends the wait with null.
            var tcs = new TaskCompletionSource<string>();
            ActivityResultDelegate completeDelegate = null;
            string imagePath = context.FilesDir?.ToString() + "/" + cameraTempName;
            
            completeDelegate = delegate (int requestCode, Result resultCode, Intent data)
            {
                pictureResult.ActivityResult -= completeDelegate;

                if (requestCode == requestImageCapture && resultCode == Result.Ok)
                {
                    try
                    {
                        PhotoTools.RotateImageCorrectly(new Java.IO.File(imagePath), context.ContentResolver);
                        tcs.SetResult(imagePath);
                        return;
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                        return;
                    }
                }

                tcs.SetResult(null);
            };

            // The handler is subscribed before the camera activity starts, so the result cannot
            // arrive before anything is listening.
            pictureResult.ActivityResult += completeDelegate;

            Intent takePictureIntent = new Intent(MediaStore.ActionImageCapture);
            if (takePictureIntent.ResolveActivity(context.PackageManager) != null)
            {
                // The FileProvider authority is the package name. The camera app writes to this
                // URI through the ExtraOutput extra and the write-permission flag. Below Lollipop
                // the URI is also attached as ClipData.
                Uri photoUri = FileProvider.GetUriForFile(activity, activity.PackageName, new Java.IO.File(imagePath));
                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                {
                    var clip = ClipData.NewUri(context.ContentResolver, "", photoUri);
                    takePictureIntent.ClipData = clip;
                }

                takePictureIntent.SetFlags(ActivityFlags.GrantWriteUriPermission);
                takePictureIntent.PutExtra(MediaStore.ExtraOutput, photoUri);
                activity.StartActivityForResult(takePictureIntent, requestImageCapture);
            }

            else
                return null;

            return await tcs.Task;
        }

        public override async Task<PictureData> GetPictureFromCamera()
        {
            // A null file name means the capture was cancelled or not possible. Otherwise Name is
            // the text after the last slash, and the whole file is read into Content on a worker
            // thread.
            string filename = await GetFilenameFromCamera();
            if (filename == null)
                return null;

            var output = new PictureData()
            {
                FilePath = filename,
                Name = filename.Substring(filename.LastIndexOf("/") + 1)
            };

            using (Stream reader = System.IO.File.OpenRead(filename))
            {
                output.Content = new byte[reader.Length];
                await Task.Run(() => { return reader.Read(output.Content, 0, output.Content.Length); });
            }

            return output;
        }

        // Gallery
        public override async Task<PictureData> GetPictureFromGallery()
        {
            // The URI is resolved to a path only to fill FilePath and Name. The bytes are read
            // from the URI itself through the content resolver. An empty result raises
            // BadImageFormatException.
            var uri = await GetUriFromGallery();
            if (uri == null)
                return null;

            string filename = await GetRealPathFromURI(uri);
            if (filename == null)
                return null;
        
            var output = new PictureData()
            {
                FilePath = filename,
                Name = filename.Substring(filename.LastIndexOf("/") + 1)
            };

            Stream reader = context.ContentResolver.OpenInputStream(uri);
            MemoryStream memStream = new MemoryStream();
            await reader.CopyToAsync(memStream);
            output.Content = memStream.ToArray();

            if (output?.Content == null || output.Content.Length == 0)
                throw new BadImageFormatException("Image from MediaStore is null or empty.");

            return output;
        }

        public override async Task<bool> SavePictureToGallery(string name, string folder, byte[] data, bool sendBroadcast)
        {
            try
            {
                // Below Android 10 the file is written straight into the public Pictures/folder
                // directory and can be announced to the media scanner. On newer versions a
                // MediaStore row is inserted under DCIM/folder instead. Any exception on either
                // path makes the method return false.
                if (SavePictureToGalleryNeedsStoragePermissions())
                {
                    // Práce s MediaStore na starších androidech
                    var path = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures)?.ToString() +
                               Java.IO.File.Separator +
                               folder +
                               Java.IO.File.Separator;

                    Java.IO.File dir = new Java.IO.File(path);
                    if (!dir.Exists())
                        dir.Mkdirs();

                    // _pic name by be "name.jpg"
                    Java.IO.File file = new Java.IO.File(dir, name);
                    var outputFile = new FileOutputStream(file);
                    await outputFile.WriteAsync(data);
                    outputFile.Close();
                    if (sendBroadcast)
                    {
                        // bugfix for broadcast: "The broadcast intent, intent android.intent.action.MEDIA_SCANNER_SCAN_FILE .android.net.Uri build had a ClipData, or other scrambled extras"
                        Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                        mediaScanIntent.SetData(Android.Net.Uri.FromFile(file));
                        context.SendBroadcast(mediaScanIntent);
                    }
                }
                else
                {
                    // Práce s MediaStore na novějších androidech
                    ContentResolver resolver = context.ContentResolver;
                    ContentValues contentValues = new ContentValues();

                    contentValues.Put(MediaStore.IMediaColumns.DisplayName, name);
                    contentValues.Put(MediaStore.IMediaColumns.MimeType, "image/jpeg");
                    contentValues.Put(MediaStore.IMediaColumns.RelativePath, Android.OS.Environment.DirectoryDcim + Java.IO.File.Separator + folder);
                    // IsPending 1 hides the row from other apps while the bytes are written.
                    // Setting it back to 0 in the update publishes the row.
                    contentValues.Put(MediaStore.IMediaColumns.IsPending, 1);

                    Uri uri = resolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
                    using (Stream stream = resolver.OpenOutputStream(uri))
                    {
                        await stream.WriteAsync(data);
                    }

                    contentValues.Put(MediaStore.IMediaColumns.IsPending, 0);
                    context.ContentResolver.Update(uri, contentValues, null, null); 
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool SavePictureToGalleryNeedsStoragePermissions()
        {
            // True below Android 10 (Q), which is the same condition that selects the direct-file
            // branch of SavePictureToGallery.
            return Build.VERSION.SdkInt < BuildVersionCodes.Q;
        }

        public override byte[] ResizePicture(byte[] data, int width, int height,
            AbsPictureManager.ScalingLogic scalingLogic = AbsPictureManager.ScalingLogic.Fit,
            int compressionQuality = 80,
            AbsPictureManager.PictureFormat pictureFormat = AbsPictureManager.PictureFormat.Jpeg)
        {
            // The whole image is decoded at full size. With Fit, if it already fits within width
            // by height, the original bytes are returned unchanged, with no rotation and no
            // re-encode. Otherwise EXIF rotation is applied only when the output format is JPEG,
            // and PNG output gets 0.
            var decodedBitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);

            if (scalingLogic == AbsPictureManager.ScalingLogic.Fit && decodedBitmap.Width <= width && decodedBitmap.Height <= height)
                return data;

            var rotation = pictureFormat == AbsPictureManager.PictureFormat.Jpeg ? ConvertOrientation(GetExifOrientation(data)) : 0f;
            return PerformResize(decodedBitmap, rotation, width, height, scalingLogic, compressionQuality, pictureFormat);
        }

        public override byte[] ResizePicture(string path, int width, int height,
           AbsPictureManager.ScalingLogic scalingLogic = AbsPictureManager.ScalingLogic.Fit,
           int compressionQuality = 80,
           AbsPictureManager.PictureFormat pictureFormat = AbsPictureManager.PictureFormat.Jpeg)
        {
            // A subsampled decode runs first, so the fit check sees the subsampled size. Example:
            // 4000x3000 into 1000x1000 with Fit uses sample size 4 and decodes to 1000x750. That
            // fits, so it is re-encoded without scaling and without EXIF rotation.
            var decodedBitmap = PhotoTools.DecodeFile(path, width, height, scalingLogic);

            if (scalingLogic == AbsPictureManager.ScalingLogic.Fit && decodedBitmap.Width <= width && decodedBitmap.Height <= height)
            {
                // This path encodes the decoded bitmap without scaling, in the requested format.
                using (MemoryStream ms = new MemoryStream())
                {
                    decodedBitmap.Compress(pictureFormat == AbsPictureManager.PictureFormat.Png ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, compressionQuality, ms);
                    return ms.ToArray();
                }
            }

            var rotation = pictureFormat == AbsPictureManager.PictureFormat.Jpeg ? ConvertOrientation(GetExifOrientation(path)) : 0f;
            return PerformResize(decodedBitmap, rotation, width, height, scalingLogic, compressionQuality, pictureFormat);
        }

        public override byte[] RemoveTransparency(byte[] data)
        {
            // Returns raw pixel bytes in the bitmap's own configuration, not an encoded image.
            // Their length is ByteCount.
            var decodedBitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            decodedBitmap.HasAlpha = false;

            var b = ByteBuffer.Allocate(decodedBitmap.ByteCount);
            decodedBitmap.CopyPixelsToBuffer(b);
            return b.ToArray<byte>();
        }
        #endregion

        #region Utils
        /// <summary>
        /// Scales and rotates with PhotoTools, then encodes. Android ignores the quality value for
        /// PNG. A format other than the two listed leaves the stream empty, so an empty array is
        /// returned.
        /// </summary>
        private byte[] PerformResize(Bitmap unscaled, float rotation, int width, int height, AbsPictureManager.ScalingLogic scalingLogic, int compressionQuality, AbsPictureManager.PictureFormat pictureFormat)
        {
            Bitmap scaled = PhotoTools.CreateScaledBitmap(unscaled, width, height, scalingLogic, rotation);

            using (MemoryStream ms = new MemoryStream())
            {
                switch (pictureFormat)
                {
                    case AbsPictureManager.PictureFormat.Jpeg:
                        scaled.Compress(Bitmap.CompressFormat.Jpeg, compressionQuality, ms);
                        break;
                    case AbsPictureManager.PictureFormat.Png:
                        scaled.Compress(Bitmap.CompressFormat.Png, compressionQuality, ms);
                        break;
                }

                return ms.ToArray();
            }
        }

        private async Task<Uri> GetUriFromGallery()
        {
            Activity activity = null;
            IPictureResult pictureResult = null;

            if (context is Activity && context is IPictureResult)
            {
                activity = context as Activity;
                pictureResult = context as IPictureResult;
            }
            else
                throw new NotImplementedException("MainActivity musi implementovat rozhrani IPictureResult!");

            // Uses the same one-shot handler pattern as the camera flow. An OK pick yields the
            // chosen item's URI, and a cancel or any other request code yields null.
            var tcs = new TaskCompletionSource<Uri>();
            ActivityResultDelegate completeDelegate = null;
            completeDelegate = delegate (int requestCode, Result resultCode, Intent data)
            {
                pictureResult.ActivityResult -= completeDelegate;

                if (requestCode == requestImageGallery && resultCode == Result.Ok)
                {
                    var uri = data.Data;
                    tcs.SetResult(uri);
                    return;
                }

                tcs.SetResult(null);
            };

            pictureResult.ActivityResult += completeDelegate;

            Intent pickIntent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            pickIntent.SetType("image/*");

            activity.StartActivityForResult(pickIntent, requestImageGallery);

            return await tcs.Task;
        }

        private async Task<String> GetRealPathFromURI(Uri uri)
        {
            // The path comes from the Data column. A null cursor returns null, which makes the
            // gallery flow return null.
            string path = null;
            var projection = new[] { MediaStore.Images.ImageColumns.Data };
            using (var cursor = context.ContentResolver.Query(uri, projection, null, null, null))
            {
                if (cursor == null) return path;

                var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.ImageColumns.Data);

                cursor.MoveToFirst();

                path = cursor.GetString(columnIndex);
            }

            // When the column holds no path, the content is copied into the shared temporary file
            // and that file's path is returned. GetExifOrientation(byte[]) deletes the same file
            // after it reads from it.
            if (path == null)
            {
                // Not an image on the device -> meybe image from remote storage?
                Stream reader = context.ContentResolver.OpenInputStream(uri);
                var manager = Device.Instance.GetInternalFileManager(exifTempName);
                MemoryStream memStream = new MemoryStream();
                await reader.CopyToAsync(memStream);
                await manager.WriteBytes(memStream.ToArray());

                return manager.AbsolutePath;
            }

            return path;
        }

        #region Helpers
        /// <summary>
        /// Maps the three rotation values to degrees. Normal, missing, flipped and transposed
        /// orientations all return 0.
        /// </summary>
        private float ConvertOrientation(int exifOrientation)
        {
            if (exifOrientation == (int)Orientation.Rotate90)
                return 90f;

            if (exifOrientation == (int)Orientation.Rotate180)
                return 180f;

            if (exifOrientation == (int)Orientation.Rotate270)
                return 270f;

            return 0f;
        }

        private int GetExifOrientation(byte[] data)
        {
            // Obtaining Exif orientation with file input and only using it to get EXIF orientation seems unessesary
            var manager = Device.Instance.GetInternalFileManager(exifTempName);
            // ExifInterface here reads from a path, so the bytes are first written to a temporary
            // file. The WriteBytes task is completed before reading.
            Task.Run(() => manager.WriteBytes(data)).GetAwaiter().GetResult();
            var orientation = new ExifInterface(manager.AbsolutePath).GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
            // The temporary file is removed once the tag has been read. The returned value
            // defaults to Normal when the tag is missing.
            manager.Delete();

            return orientation;
        }

        private int GetExifOrientation(string fileName)
        {
            // Reads the tag directly from the file. When the tag is missing, the Normal default
            // converts to a rotation of 0.
            var orientation = new ExifInterface(fileName)
                        .GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
            return orientation;
        }
        #endregion
        #endregion
    }
}
