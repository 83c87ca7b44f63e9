/*
 * Repository for DocumentData rows; GetItem returns the first row whose DocumentUrl matches
 * exactly, or null.
 */
using System.Linq;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database
{
    internal class DocumentDataDatabase : FenrilorDatabase<DocumentData>
    {
        public DocumentData GetItem(string documentUrl)
        {
            return GetItems()
                .Where(item => item.DocumentUrl == documentUrl)
                .FirstOrDefault();
        }
    }
}
