/*
 * Base for repositories bound to one named database. Each read of Connection runs GetConnection
 * again, waiting synchronously on an async lookup. Repositories built with createDatabase take
 * their connection from DynamicConnectionStorage. Others use the ConnectionStorage cache, which
 * opens one connection per database name and reuses it. The static Dispose and CommitDatabaseCache
 * act on every connection that ConnectionStorage holds, not only this repository's.
 */
using Skeleton.Mobile.Framework.Data.SQLitePCL.Tools;
using Skeleton.Mobile.Framework.Error.Log;
using SQLite;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories
{
    public abstract class DatabaseRepository
    {
        public static void Dispose()
        {
            ConnectionStorage.DisposeConnection();
        }

        public static void CommitDatabaseCache()
        {
            ConnectionStorage.CommitConnectionsDatabaseCache();
        }

        private string databaseName;
        protected bool createDatabase;

        public DatabaseRepository(string databaseName, bool createDatabase = false)
        {
            this.databaseName = databaseName;
            this.createDatabase = createDatabase;
        }

        private SQLiteConnection GetConnection(bool isRepeated = false)
        {
            var task =  createDatabase ? DynamicConnectionStorage.Instance.GetDatabaseConnection(databaseName) : ConnectionStorage.GetConnection(databaseName);
            // Wait blocks the calling thread until the lookup ends. A fault, such as
            // DatabaseNotExistsException for a missing file, is rethrown wrapped in an
            // AggregateException.
            task.Wait();

            if (task.IsCompleted)
            {
                return task.Result;
            }
            else if (!isRepeated)
            {
                return GetConnection(true);
            }
            else
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.NULL_INSTANCE, "Database connection is null", true);
                return null;
            }
        }

        public SQLiteConnection Connection
        {
            get
            {
                return GetConnection();
            }
        }

        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
        }
    }
}
