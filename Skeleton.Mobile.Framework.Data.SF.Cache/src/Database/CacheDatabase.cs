/*
 * Passes the file name DocumentCacheDatabase.db3 to the editable repository base, so every
 * subclass shares one database.
 */
using Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories;

namespace Skeleton.Mobile.Framework.Data.SF.Cache.Database
{
    internal class CacheDatabase<T> : EditableDatabaseRepository<T> where T : new()
    {
        public CacheDatabase() : base("DocumentCacheDatabase.db3", true)
        {
            
        }
    }
}
