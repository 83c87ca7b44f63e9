/*
 * Keeps a lazily created singleton that caches one SQLite connection per database name. The
 * per-name lookup opens the file only when the device path lookup reports that it exists, then
 * enables foreign keys and registers the connection with TrackListener. A static semaphore lets
 * one caller at a time check and fill the cache. Dispose closes and unregisters the cached
 * connections and empties the cache, so the next request opens them again.
 */
using Skeleton.Mobile.Framework.Device;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Threading;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.Tools
{
    public class ConnectionStorage : IDisposable
    {
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1);

        private static ConnectionStorage instance = null;
        private Dictionary<string, SQLiteConnection> connections = null;

        public static void DisposeConnection()
        {
            if (instance != null)
                instance.Dispose();
        }

        public static void CommitConnectionsDatabaseCache()
        {
            if (instance != null)
                instance.CommitDatabaseCache();
        }

        internal static async Task<SQLiteConnection> GetConnection(string databaseName)
        {
            if (instance == null)
                instance = new ConnectionStorage();

            return await instance.GetDatabaseConnection(databaseName);
        }

        private ConnectionStorage()
        {
            connections = new Dictionary<string, SQLiteConnection>();
        }

        private SQLiteConnection CreateDatabaseConnection(string databaseName)
        {
            bool exists;
            string path = Device.Device.Instance.SQLiteManager.GetDatabaseAbsolutePath(databaseName, out exists);

            if (exists)
            {
                Device.Device.Instance.DebugLog.AddMessage(string.Format("Open database on path: {0}", path));
                // ReadWrite without Create means no file is created here. FullMutex serializes use
                // of the connection across threads, and PrivateCache keeps it off SQLite's shared
                // cache.
                var db = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.PrivateCache, true);
                // SQLite leaves foreign key enforcement off for each new connection, so it is
                // switched on right after opening.
                db.CreateCommand("PRAGMA foreign_keys = ON;").ExecuteNonQuery();

                return db;
            }

            throw new DatabaseNotExistsException();
        }
       
        private async Task<SQLiteConnection> GetDatabaseConnection(string databaseName)
        {
            await semaphore.WaitAsync();

            try
            {
                if (!connections.ContainsKey(databaseName))
                {
                    var conn = CreateDatabaseConnection(databaseName);

                    connections[databaseName] = conn;

                    TrackListener.Instance.RegisterConnection(conn);
                }
            }
            finally
            {
                semaphore.Release();
            }

            return connections[databaseName];
        }

        public void CommitDatabaseCache()
        {
            foreach (var connection in connections)
            {
                // A FULL checkpoint copies the write-ahead log content into the main database
                // file; ExecuteScalar reads the first result column, which is discarded.
                connection.Value.CreateCommand("PRAGMA main.wal_checkpoint(FULL);").ExecuteScalar<int>();
            }
        }

        public void Dispose()
        {
            foreach (var connection in connections)
            {
                connection.Value.Dispose();
                TrackListener.Instance.UnregisterConnection(connection.Value);
            }

            connections = new Dictionary<string, SQLiteConnection>();
        }
    }
}
