/*
 * Holds database file names: DatabaseName gives the current file, and OldDatabasesNames lists the
 * earlier ones.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Configuration
{
    public static class DatabaseConfig
    {
        public const string Database1Name = "fenrilordb.db3";
        public const string Database2Name = "fenrilordb-1.2.db3";
        public const string Database3Name = "fenrilordb-1.3.db3";
        public const string Database4Name = "fenrilordb-1.4.db3";
        public const string Database5Name = "fenrilordb-1.5.db3";
        public const string Database6Name = "fenrilordb-1.6.db3";
        public const string Database8Name = "fenrilordb-1.8.db3";
        public const string Database9Name = "fenrilordb-1.9.db3";

        /// <summary>
        /// Seven names, every constant except Database9Name; no 1.7 name exists.
        /// </summary>
        private static readonly string[] oldDatabases =
        {
            Database1Name,
            Database2Name,
            Database3Name,
            Database4Name,
            Database5Name,
            Database6Name,
            Database8Name
        };

        /// <summary>
        /// Returns the same array each time, so writing into it changes what later callers see.
        /// </summary>
        public static string[] OldDatabasesNames => oldDatabases;
        public static string DatabaseName => Database9Name;
    }
}
