using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Tools.Stream;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Reflection;
using System.Linq;

namespace Skeleton.Mobile.Framework.Device.Data
{
    /// <summary>
    /// Database files live under the Database folder of internal storage; subclasses supply the
    /// resource folder used by the older install path.
    /// </summary>
    public abstract class AbsSQLiteManager
    {
        private const string DatabaseFolder = "Database";
        protected abstract string ResourceDatabaseFolder { get; }

        /// <summary>
        /// Deletes the old database if exist.
        /// </summary>
        /// <returns>If old database was found and deleted returns true.</returns>
        public async Task<bool> DeleteOldDatabaseIfExist(params string[] oldDatabasesNames)
        {
            bool exists;
            bool returnValue = false;
            // Every listed old database is checked; the result is true if at least one was
            // deleted, and false for an empty list.
            foreach (string dbName in oldDatabasesNames)
            {
                string databasePath = GetDatabaseRelativePath(dbName, out exists);
                if (exists)
                {
					await Device.Instance.GetInternalFileManager(databasePath).Delete();
                    returnValue = true;
				}
            }
            return returnValue;
        }

        /// <summary>
        /// Creates the database if not exist.
        /// Metoda nahrazena verzí, která vyhledává Database Resource v přiložené assembly
        /// </summary>
        /// <returns><c>true</c>, if database was created, <c>false</c> otherwise.</returns>
        [Obsolete("Tato metoda načítá databázi z platformního projektu. Umístěte databázi do Assets ve společném projektu a použijte přetížení metody s parametrem Assembly")]
        public async Task<bool> CreateDatabaseIfNotExist(string databaseName)
        {
            bool exists;
            string databasePath = GetDatabaseRelativePath(databaseName, out exists);
            AbsInternalFileManager targetFile = Device.Instance.GetInternalFileManager(databasePath);
            if (!exists)
            {
                // Reads the bundled copy from the platform's in-app files, under
                // ResourceDatabaseFolder.
                byte[] databaseInBytes = await Device.Instance.InAppFileManager.GetBytes(Path.Combine(ResourceDatabaseFolder, databaseName));
                // The Database folder may not exist on first install, so it is created before the
                // write.
                targetFile.CreateDirectory();
                await targetFile.CreateAndWriteBytes(databaseInBytes);
                Device.Instance.DebugLog.AddMessage(string.Format("Database created on path: {0}", targetFile.AbsolutePath));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the database if not exist in targeted assembly
        /// </summary>
        /// <returns><c>true</c>, if database was created, <c>false</c> otherwise.</returns>
        public async Task<bool> CreateDatabaseIfNotExist(string databaseName, Assembly assembly)
        {
            bool exists;
            string databasePath = GetDatabaseRelativePath(databaseName, out exists);
            AbsInternalFileManager targetFile = Device.Instance.GetInternalFileManager(databasePath);
            if (!exists)
            {
                // Matches by suffix because manifest resource names carry a namespace prefix; the
                // first match wins when several names end the same way.
                string databaseResourceName = assembly.GetManifestResourceNames().Where(x => x.EndsWith(databaseName)).FirstOrDefault();
                // If no resource matched, the resource name is null here.
                byte[] databaseInBytes = assembly.GetManifestResourceStream(databaseResourceName).GetByteArray();
                // The directory must exist before CreateAndWriteBytes writes the file.
                targetFile.CreateDirectory();
                await targetFile.CreateAndWriteBytes(databaseInBytes);
                Device.Instance.DebugLog.AddMessage(string.Format("Database created on path: {0}", targetFile.AbsolutePath));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the database exists.
        /// </summary>
        /// <returns><c>true</c> if database exists; otherwise, <c>false</c>.</returns>
        public bool ExistsDatabase(string databaseName)
        {
            bool exists;
            // Only the existence flag is wanted; the path is discarded.
            GetDatabaseRelativePath(databaseName, out exists);
            return exists;
        }

        public async Task CopyToExternalStorage(string databaseName)
        {
            bool exists;
            string databasePath = GetDatabaseRelativePath(databaseName, out exists);
            // Nothing is copied when the database is not installed, and no error is raised.
            if (exists)
            {
                await Device.Instance.GetInternalFileManager(databasePath).CopyToExternalStorage();
            }
        }

        /// <summary>
        /// Loads the database file into byte array.
        /// </summary>
        /// <returns>The database file if exists, null otherwise.</returns>
        public async Task<byte[]> LoadDatabaseFile(string databaseName)
        {
            bool exists;
            string databasePath = GetDatabaseRelativePath(databaseName, out exists);
            if (exists)
            {
                AbsInternalFileManager targetFile = Device.Instance.GetInternalFileManager(databasePath);
                return await targetFile.GetBytes();
            }
            // Null, rather than an empty array, signals that no installed database was found.
            return null;
        }

        /// <summary>
        /// Gets the length of the database file if file exist otherwise return 0. 
        /// </summary>
        public long GetLength(string databaseName)
        {
            bool exists;
            string databasePath = GetDatabaseRelativePath(databaseName, out exists);
            if (exists)
            {
                AbsInternalFileManager databaseFile = Device.Instance.GetInternalFileManager(databasePath);
                return databaseFile.Length;
            }
            // A missing file reports zero, which cannot be told apart from an empty file.
            return 0;
        }

        /// <summary>
        /// Gets the database absolute path on device.
        /// Relative path is following:
        /// {internal_storage_root}/Database/{database_name}
        /// </summary>
        public string GetDatabaseAbsolutePath(string databaseName, out bool exists)
        {
            // Same lookup as the protected overload, but returns the absolute path for callers
            // that open the file directly.
            string databasePath = GetDatabaseRelativePath(databaseName);
            AbsInternalFileManager databaseFile = Device.Instance.GetInternalFileManager(databasePath);
            exists = databaseFile.Exists();
            return databaseFile.AbsolutePath;
        }

        /// <summary>
        /// Gets the relative database path on the platform ({Documents}/Database/{DBName}). 
        /// </summary>
        protected string GetDatabaseRelativePath(string databaseName, out bool exists)
        {
            string databasePath = GetDatabaseRelativePath(databaseName);
            AbsInternalFileManager databaseFile = Device.Instance.GetInternalFileManager(databasePath);
            exists = databaseFile.Exists();
            return databasePath;
        }

        /// <summary>
        /// Gets the installed database name.
        /// If current database name, or one of given old databases is found in app storage, the name will be returned.
        /// </summary>
		public string GetInstalledDatabaseName(string databaseName, string[] oldDatabases)
        {
            // The current name is checked first, so it wins over any old name when both are
            // installed.
            if (Device.Instance.GetInternalFileManager(GetDatabaseRelativePath(databaseName)).Exists())
            {
                return databaseName;
            }
            foreach(string dbName in oldDatabases)
            {
                if (Device.Instance.GetInternalFileManager(GetDatabaseRelativePath(dbName)).Exists())
                {
                    return dbName;
                }
            }
            // Null means neither the current nor any old database is installed.
            return null;
        }

        /// <summary>
        /// Creates internal storage directory for given databaseName
        /// {RootInternalPath}/Database/{DatabaseName}
        /// </summary>
        /// <param name="databaseName">Database name.</param>
        public void CreateDatabaseDirectory(string databaseName)
        {
            Device.Instance.GetInternalFileManager(GetDatabaseRelativePath(databaseName)).CreateDirectory();
        }

        /// <summary>
        /// Gets the relative database path on the platform ({Root}/Database/{DBName}). 
        /// </summary>
        private string GetDatabaseRelativePath(string databaseName)
        {
            // For example, "app.db" gives "Database/app.db", with the platform separator.
            return Path.Combine(DatabaseFolder, databaseName);
        }
    }
}
