/*
 * Prepares local SQLite storage by deleting the databases listed in
 * DatabaseConfig.OldDatabasesNames first, then creating the current one from this assembly only
 * when it does not already exist.
 */
using System.Reflection;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database
{
    public static class Database
    {
        public static async Task InitializeDatabase()
        {
            await Device.Instance.SQLiteManager.DeleteOldDatabaseIfExist(DatabaseConfig.OldDatabasesNames);

            var assembly = typeof(Database).GetTypeInfo().Assembly;
            await Device.Instance.SQLiteManager.CreateDatabaseIfNotExist(DatabaseConfig.DatabaseName, assembly);
        }
    }
}
