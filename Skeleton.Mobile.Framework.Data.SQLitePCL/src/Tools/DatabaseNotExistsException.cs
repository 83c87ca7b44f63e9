/*
 * Thrown by ConnectionStorage when the path lookup reports that the named database file does not
 * exist.
 */
using System;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.Tools
{
    public class DatabaseNotExistsException : Exception
    {
        public DatabaseNotExistsException()
            : base("Database doesn't exists. You have to call \"CreateDatabaseIfNotExist\" function")
        {

        }
    }
}
