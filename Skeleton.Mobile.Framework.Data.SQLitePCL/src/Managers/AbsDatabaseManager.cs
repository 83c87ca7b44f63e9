/*
 * Treats DatabaseException subtypes and SQLiteException as database errors;
 * DatabaseNotExistsException derives straight from Exception and is not matched.
 */
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories;
using SQLite;
using System;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.Managers
{
    public class AbsDatabaseManager : AbsManager
    {
        protected override bool CheckDatabaseException(Exception ex)
        {
            return ex is DatabaseException || ex is SQLiteException;
        }
    }
}
