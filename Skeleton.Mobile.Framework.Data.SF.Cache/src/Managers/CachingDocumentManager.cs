/*
 * Keeps documents fetched by GetImageDocument on device storage, so repeat requests are served
 * from a local file instead of downloading again. Each cached variant, keyed by document ID,
 * width, height and lowercased effect, has one DocumentData row that stores the expected hash and
 * the last use time. The row's auto-increment Id names its file under DocumentFolder. A lookup
 * follows one of three paths: a matching hash serves the file and downloads it again if it is
 * missing, a different hash downloads and overwrites, and no row at all downloads, inserts a row
 * and writes a new file. PurgeCache removes rows and files unused for CacheTimeout days, and every
 * public method opens its own DocumentDataDatabase.
 */
using Skeleton.Mobile.Framework.Data.SF.Cache.Database;
using Skeleton.Mobile.Framework.Data.SF.Cache.Database.Model;
using Skeleton.Mobile.Framework.Data.SF.Contracts.Filters;
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using Skeleton.Mobile.Framework.Data.SF.Managers;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Cache.Managers
{
    public abstract class CachingDocumentManager : DocumentManager
    {
        /// <summary>
        /// Counted in days by PurgeCache. With 7, a purge run at noon on day 10 removes rows whose
        /// LastUsed is earlier than noon on day 3.
        /// </summary>
        public int CacheTimeout { get; set; } = 7;
        /// <summary>
        /// Used as a prefix for every cache file path and as the directory that DeleteCache
        /// removes. The trailing slash matters because GetFileName joins the folder and the id
        /// directly.
        /// </summary>
        private readonly string DocumentFolder = "DocumentCache/";
        public CachingDocumentManager() {

        }

        /// <summary>
        /// Get Document with Cache
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentHash"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<Document> GetDocumentWithCache(int documentId, string documentHash, Guid idLogin, CancellationToken token)
        {
            // Passing null width, height and effect makes the lookup match only the row stored for
            // the plain document, not for any sized or effect variant.
            return await GetImageDocumentWithCache(documentId, documentHash, null, null, null, idLogin, token);
        }

        /// <summary>
        /// Get Document with Cache
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentHash"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<Document> GetDocumentWithCache(int documentId, string documentHash, CancellationToken token)
        {
            // Same as the overload above, but goes through the lookup path that calls
            // GetImageDocument without a login id.
            return await GetImageDocumentWithCache(documentId, documentHash, null, null, null, token);
        }

        /// <summary>
        /// Get Image Document with Cache
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentHash"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="effect"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<Document> GetImageDocumentWithCache(int documentId, string documentHash, int? width, int? height, string effect, Guid idLogin, CancellationToken token)
        {
            DocumentDataDatabase database = new DocumentDataDatabase();
            Document output = null;
            try
            {
                // Effect is lowercased here and also when a new row is inserted, so a call with
                // "Blur" finds a row stored as "blur". The download calls still receive the effect
                // as the caller passed it.
                DocumentData document = database.GetItem(documentId, width, height, effect?.ToLower());
                if (document != null)
                {
                    // The path comes from the row Id, not from the document ID, so a row with Id
                    // 42 maps to "DocumentCache/42.dat" for every request that resolves to it.
                    AbsInternalFileManager filemanager = Device.Device.Instance.GetInternalFileManager(GetFileName(document.Id));
                    // An ordinal string comparison, so a stored null hash matches only a requested
                    // null hash.
                    if (document.DocumentHash == documentHash)
                    {
                        // process use
                        if (!filemanager.Exists())
                        {
                            // The row exists but its file is gone, for example after DeleteCache
                            // removed the folder and left the rows behind. The file is downloaded
                            // again and written under the same Id before it is read below.
                            await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0} dbId={1}", document.DocumentID, document.Id), string.Empty, "Document - File not in Storage");
                            // create the file
                            Document file = await GetImageDocument(documentId, width, height, effect, idLogin, token);
                            filemanager.CreateDirectory(false);
                            await filemanager.WriteBytes(file.Content);
                        }
                        // Refreshing LastUsed only on this hit path keeps the entry out of the
                        // next PurgeCache cutoff.
                        database.UpdateUsage(document);
                        // The result is built from the bytes on disk, so only Content is set on
                        // the returned Document.
                        byte[] bytes = await filemanager.GetBytes();
                        output = new Document() { Content = bytes };
                        return output;
                    }
                    else
                    {
                        // The server hash no longer matches the stored one, so the cached bytes
                        // are treated as stale.
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0}", documentId), string.Empty, "Document - hash is different, another download needed");
                        // If the download returns null, the row and the old file stay unchanged
                        // and null is returned.
                        output = await GetImageDocument(documentId, width, height, effect, idLogin, token);
                        if (output != null)
                        {
                            // The existing row is reused, so the new content overwrites the same
                            // Id-named file and no new row is created.
                            document.DocumentHash = documentHash;
                            document.LastUsed = DateTime.Now;
                            database.UpdateItem(document);
                            await filemanager.WriteBytes(output.Content);
                        }
                    }
                }
                else
                {
                    // process no hit
                    DocumentData newdocument = new DocumentData()
                    {
                        DocumentHash = documentHash,
                        DocumentID = documentId,
                        Height = height,
                        LastUsed = DateTime.Now,
                        Width = width,
                        Effect = effect?.ToLower()
                    };
                    // Downloading before inserting means a null result leaves no row behind for
                    // this key.
                    output = await GetImageDocument(documentId, width, height, effect, idLogin, token);
                    if (output != null)
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0}", documentId), string.Empty, "Document - downloaded");
                        // The row's Id is assigned by the database through AutoIncrement, so it is
                        // not known until the insert finishes.
                        database.InsertItem(newdocument, true);
                        // The file name uses the id of the row just inserted, which makes it match
                        // what GetFileName(document.Id) produces on later lookups.
                        AbsInternalFileManager savefilemanager = Device.Device.Instance.GetInternalFileManager(GetFileName(database.GetLastInsertRowId()));
                        savefilemanager.CreateDirectory(false);
                        await savefilemanager.WriteBytes(output.Content);
                    }
                    else
                    {
                        // A null download is only logged, and the caller receives null.
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0}", documentId), string.Empty, "ERROR: Document -  was NOT downloaded!!");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception goes to the base handler, and the method still returns whatever
                // output holds at that point. For example, if the write at the end of the
                // hash-mismatch branch throws, the downloaded document is still returned. On the
                // hit path the result is still null, because output is set only after the file has
                // been read.
                await HandleException(ex, true);
            }
            return output;
        }

        /// <summary>
        /// Get Image Document with Cache
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentHash"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="effect"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<Document> GetImageDocumentWithCache(int documentId, string documentHash, int? width, int? height, string effect, CancellationToken token)
        {
            // Follows the same three paths as the overload above, but downloads with
            // GetImageDocument without a login id.
            DocumentDataDatabase database = new DocumentDataDatabase();
            Document output = null;
            try
            {
                DocumentData document = database.GetItem(documentId, width, height, effect?.ToLower());
                if (document != null)
                {
                    AbsInternalFileManager filemanager = Device.Device.Instance.GetInternalFileManager(GetFileName(document.Id));
                    if (document.DocumentHash == documentHash)
                    {
                        // process use
                        if (!filemanager.Exists())
                        {
                            await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0} dbId={1}", document.DocumentID, document.Id), string.Empty, "Document - File not in Storage");
                            // create the file
                            Document file = await GetImageDocument(documentId, width, height, effect, token);
                            filemanager.CreateDirectory(false);
                            await filemanager.WriteBytes(file.Content);
                        }
                        database.UpdateUsage(document);
                        byte[] bytes = await filemanager.GetBytes();
                        output = new Document() { Content = bytes };
                        return output;
                    }
                    else
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0}", documentId), string.Empty, "Document - hash is different, another download needed");
                        output = await GetImageDocument(documentId, width, height, effect, token);
                        if (output != null)
                        {
                            document.DocumentHash = documentHash;
                            document.LastUsed = DateTime.Now;
                            database.UpdateItem(document);
                            await filemanager.WriteBytes(output.Content);
                        }
                    }
                }
                else
                {
                    // process no hit
                    DocumentData newdocument = new DocumentData()
                    {
                        DocumentHash = documentHash,
                        DocumentID = documentId,
                        Height = height,
                        LastUsed = DateTime.Now,
                        Width = width,
                        Effect = effect?.ToLower()
                    };
                    output = await GetImageDocument(documentId, width, height, effect, token);
                    if (output != null)
                    {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0}", documentId), string.Empty, "Document - downloaded");
                        database.InsertItem(newdocument, true);
                        AbsInternalFileManager savefilemanager = Device.Device.Instance.GetInternalFileManager(GetFileName(database.GetLastInsertRowId()));
                        savefilemanager.CreateDirectory(false);
                        await savefilemanager.WriteBytes(output.Content);
                    }
                    else {
                        await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0}", documentId), string.Empty, "ERROR: Document -  was NOT downloaded!!");
                    }
                }
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
            }
            return output;
        }

        /// <summary>
        /// Get Image Document with Cache
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentHash"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="effect"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task<Document> GetImageDocumentWithCache(int documentId, string documentHash, int? width, int? height, ImageDocumentEffects effect,Guid idLogin, CancellationToken token)
        {
            // The enum value's name becomes the effect string, and the called overload lowercases
            // it for the lookup.
            return await GetImageDocumentWithCache(documentId, documentHash, width, height, effect.ToString(),idLogin, token);
        }
        
        /// <summary>
        /// Delete Image Document with Cache
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="effect"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task DeleteImageDocumentWithCache(int documentId, int? width, int? height, string effect, CancellationToken token)
        {
            // Removes a single cached variant, both its file and its row, found through the same
            // lowercased key as the lookup.
            DocumentDataDatabase database = new DocumentDataDatabase();
            try
            {
                DocumentData document = database.GetItem(documentId, width, height, effect?.ToLower());
                if (document != null)
                {
                    AbsInternalFileManager filemanager = Device.Device.Instance.GetInternalFileManager(GetFileName(document.Id));
                    // The file is deleted only when it is present, while the row below is deleted
                    // either way.
                    if (filemanager.Exists())
                    {
                        await filemanager.Delete();
                    }
                    database.DeleteItem(document);
                }
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
            }
        }

        /// <summary>
        /// Purge Cache
        /// </summary>
        /// <returns></returns>
        public async Task PurgeCache()
        {
            DocumentDataDatabase database = new DocumentDataDatabase();
            // The cutoff is now minus CacheTimeout days, and rows with LastUsed strictly before it
            // are selected.
            List<DocumentData> items = database.GetUnusedItems(DateTime.Now.Subtract(TimeSpan.FromDays(CacheTimeout)));
            if (items != null)
            {
                foreach (DocumentData item in items)
                {
                    // Each file is deleted before the rows are removed. There is no try/catch
                    // here, so if a delete throws, the exception reaches the caller and none of
                    // the rows are removed.
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Unknown, string.Format("dID={0} dbId={1}", item.DocumentID, item.Id), string.Empty, "Cache Purge Deleting");
                    AbsInternalFileManager filemanager = Device.Device.Instance.GetInternalFileManager(GetFileName(item.Id));
                    await filemanager.Delete();
                }
                // All selected rows are removed in one call, after every file delete has finished.
                database.DeleteItems(items);
            }
        }

        /// <summary>
        /// Deletes Cache
        /// </summary>
        /// <returns></returns>
        public async Task DeleteCache()
        {
            // Removes the whole folder but leaves the database rows in place. A later
            // hash-matching lookup then takes the missing-file branch and downloads again.
            await Device.Device.Instance.GetInternalFileManager(DocumentFolder).DeleteDirectory(true);
        }

        /// <summary>
        /// Gets File Name
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetFileName(int id)
        {
            // For example, id 15 gives "DocumentCache/15.dat".
            return string.Format("{0}{1}.dat", DocumentFolder, id);
        }
    }
}
