/*
 * Downloads document images, resizes them to a size class and keeps them in a local file cache
 * indexed by a database table. GetDocument picks a URL through GetSizedUrl, derives a cache key
 * and looks up a DocumentData row by it. The row's Guid names the cached file through GetFileName.
 * A missing row, a missing file or a changed hash triggers DownloadPhoto, which fetches the bytes
 * and passes them through CheckAndResizePhoto before they are written. Errors in GetDocument and
 * DownloadPhoto go to HandleException and come back as a null result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Framework.Data.Http.Files;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Device.Picture;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{   
    public class DocumentManager : AbsManager
    {
        public const string DocumentFolder = "DocumentCache/";
        public const int CacheTimeout = 7;

        /// <summary>
        /// These markers are what GetSizedUrl looks for in a document URL and swaps to select
        /// another variant of the same document.
        /// </summary>
        public const string TinySize = "_tiny";
        public const string NormalSize = "_normal";
        public const string SmallSize = "_small";

        //download photo
        public async Task<byte[]> GetDocument(Document requiredDocument, DocumentSize size, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                DocumentDataDatabase documentDatabase = new DocumentDataDatabase();

                //size selecion - if not available provide a big size
                string sizedUrl = GetSizedUrl(requiredDocument.Url, size);
                string requestedDocumentUrl;
                // A URL with no size marker has no variants to choose from. The original URL is
                // used, and size is forced to Big, which gives the 2000 box in CheckAndResizePhoto
                // and leaves the cache key without a suffix.
                if (sizedUrl == null)
                {
                    size = DocumentSize.Big;
                    requestedDocumentUrl = requiredDocument.Url;
                }
                else
                {
                    requestedDocumentUrl = sizedUrl;
                }

                // The cache key is the final URL, plus the size when that size has no marker of its
                // own, so each size of one document gets its own row and file.
                string cacheKey = requestedDocumentUrl;
                // For example, Big on "p_normal.jpg": GetSizedUrl maps Big to the normal marker,
                // so the URL stays "p_normal.jpg" and the key becomes "p_normal.jpg#Big". This
                // keeps it apart from a Normal request, which shares the same URL.
                if (sizedUrl != null && size != DocumentSize.Tiny && size != DocumentSize.Small && size != DocumentSize.Normal)
                {
                    cacheKey += "#" + size;
                }
                DocumentData databaseDocument = documentDatabase.GetItem(cacheKey);
                byte[] result;
                if (databaseDocument != null)
                {
                    AbsInternalFileManager filemanager = Device.Instance.GetInternalFileManager(GetFileName(databaseDocument.Guid));
                    // The row exists but its file is gone, so the file is fetched again while the
                    // row and its stored hash are left unchanged.
                    if (!filemanager.Exists())
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "dGUID=" + databaseDocument.Guid + " dURL=" + databaseDocument.DocumentUrl + " dHASH=" + databaseDocument.Hash + " dbID=" + databaseDocument.DocumentDataId, String.Empty, "Document - File not in Storage, downloading now");
                        result = await DownloadPhoto(requestedDocumentUrl, size, cancellationToken);

                        filemanager.CreateDirectory(false);
                        await filemanager.WriteBytes(result);
                    }
                    else if (databaseDocument.Hash != requiredDocument.Hash)
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "dGUID=" + databaseDocument.Guid + " dURL=" + databaseDocument.DocumentUrl + " dHASH=" + databaseDocument.Hash + " dbID=" + databaseDocument.DocumentDataId, String.Empty, "Document - HASH changed, downloading new");
                        byte[] newBytes = await DownloadPhoto(requestedDocumentUrl, size, cancellationToken);
                        // If the new download fails, the old file and the stored hash are kept, so
                        // the next call sees the mismatch again and retries.
                        if (newBytes != null)
                        {
                            await filemanager.Delete();
                            await filemanager.WriteBytes(newBytes);
                            databaseDocument.Hash = requiredDocument.Hash;
                            documentDatabase.UpdateItem(databaseDocument);
                        }
                    }

                    // Every path through an existing row returns what is now on disk rather than
                    // the downloaded array.
                    result = await filemanager.GetBytes();


                    await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "dGUID=" + databaseDocument.Guid + " dURL=" + databaseDocument.DocumentUrl + " dHASH=" + databaseDocument.Hash + " dbID=" + databaseDocument.DocumentDataId, String.Empty, "Document - File loaded from Storage");
                }
                else
                {
                    // DocumentUrl holds the cache key, not the plain URL, so the stored value
                    // matches the key that later calls pass to GetItem.
                    DocumentData newdocument = new DocumentData
                    {
                        DocumentUrl = cacheKey,
                        Hash = requiredDocument.Hash,
                        Guid = Guid.NewGuid().ToString()
                    };
                    result = await DownloadPhoto(requestedDocumentUrl, size, cancellationToken);
                    // A failed download stores neither a row nor a file, so a later call starts
                    // again from this branch.
                    if (result != null)
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "dURL=" + requestedDocumentUrl + " dHASH=" + requiredDocument.Hash, String.Empty, "Document - downloaded");

                        // The row is inserted before the file is written. If the write throws, the
                        // row is left without a file, and the next call takes the missing-file
                        // branch.
                        documentDatabase.InsertItem(newdocument, true);
                        AbsInternalFileManager filemanager = Device.Instance.GetInternalFileManager(GetFileName(newdocument.Guid));

                        filemanager.CreateDirectory(false);
                        await filemanager.WriteBytes(result);
                    }
                }

                return result;

            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        async Task<byte[]> DownloadPhoto(string documentUrl, DocumentSize size, CancellationToken cancellationToken)
        {
            FileWebRepository fileWebRepository = new FileWebRepository(DocumentFolder);
            try
            {

                // The cancellation token and a timeout argument of 60000 are passed on. Only the
                // resized output, never the raw download, reaches the cache.
                byte[] result = await fileWebRepository.GetFileFromUrl(documentUrl, cancellationToken, 60000);

                result = CheckAndResizePhoto(result, size);

                return result;
            }
            catch (Exception ex)
            {
                await HandleException(ex, false);
                return null;
            }
        }

        byte[] CheckAndResizePhoto(byte[] result, DocumentSize size)
        {
            int maxPhotoSize;
            // Each size maps to the side of a square bounding box. Sizes without a case use the
            // longer display side in pixels, so a 1080 by 1920 display gives 1920.
            switch (size)
            {
                case DocumentSize.Tiny:
                    maxPhotoSize = 125;
                    break;
                case DocumentSize.Small:
                    maxPhotoSize = 250;
                    break;
                case DocumentSize.Normal:
                    maxPhotoSize = 500;
                    break;
                case DocumentSize.Big:
                    maxPhotoSize = 2000;
                    break;
                default:
                    {
                        int heightDp = Device.Instance.DisplayMeasures.DisplayHeightPx;
                        int widthDp = Device.Instance.DisplayMeasures.DisplayWidthPx;
                        maxPhotoSize = widthDp > heightDp ? widthDp : heightDp;
                    }
                    break;
            }

            // Fit scaling keeps the picture inside the square box, and the output is always
            // encoded as PNG, with 85 passed as the quality argument, whatever the source format.
            return Device.Instance.PictureManager.ResizePicture(result, maxPhotoSize, maxPhotoSize, AbsPictureManager.ScalingLogic.Fit, 85, AbsPictureManager.PictureFormat.Png);
        }

        string GetFileName(string guid)
        {
            // For example, guid "abc" gives "DocumentCache/abc.dat".
            return DocumentFolder + guid + ".dat";
        }



        #region size selection
        public static string GetSizedUrl(string url, DocumentSize size)
        {
            string actualSize = null;
            // Markers are tested in the order normal, tiny, small, and the first one found wins.
            if (url.Contains(NormalSize))
            {
                actualSize = NormalSize;
            }
            else if (url.Contains(TinySize))
            {
                actualSize = TinySize;
            }
            else if (url.Contains(SmallSize))
            {
                actualSize = SmallSize;
            }

            if (actualSize == null)
                return null;

            // Big, and any size without its own case, map to the normal marker.
            string requestedSize = NormalSize;
            switch (size)
            {
                case DocumentSize.Tiny:
                    requestedSize = TinySize;
                    break;
                case DocumentSize.Normal:
                    requestedSize = NormalSize;
                    break;
                case DocumentSize.Small:
                    requestedSize = SmallSize;
                    break;
                default:
                    break;
            }

            // Replace swaps every occurrence, so "img_small.png" with Tiny gives "img_tiny.png".
            return url.Replace(actualSize, requestedSize);
        }
        #endregion
    }
}
