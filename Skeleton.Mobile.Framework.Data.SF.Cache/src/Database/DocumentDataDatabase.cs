using Skeleton.Mobile.Framework.Data.SF.Cache.Database.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Skeleton.Mobile.Framework.Data.SF.Cache.Database
{
    internal class DocumentDataDatabase : CacheDatabase<DocumentData>
    {
        /// <summary>
        /// Updates Usage
        /// </summary>
        /// <param name="document"></param>
        public void UpdateUsage(DocumentData document)
        {
            document.LastUsed = DateTime.Now;
            UpdateItem(document);
        }

        /// <summary>
        /// Get Item
        /// </summary>
        /// <param name="documentID"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="effect"></param>
        /// <returns></returns>
        public DocumentData GetItem(int documentID, int? width, int? height, string effect)
        {
            // Loads all rows and filters in memory; null width, height and effect match only null,
            // so a plain document and a sized image of the same id are separate entries.
            return GetItems().Where(item => item.DocumentID == documentID && item.Width == width && item.Height == height && item.Effect == effect).FirstOrDefault();
        }

        /// <summary>
        /// Get Unused Items
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public List<DocumentData> GetUnusedItems(DateTime date)
        {
            // Uses the device's local time, as LastUsed is written with DateTime.Now.
            return GetItems().Where(item => item.LastUsed < date).ToList();
        }
    }
}
