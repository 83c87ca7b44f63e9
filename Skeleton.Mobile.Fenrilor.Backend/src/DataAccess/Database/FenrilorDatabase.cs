/*
 * Base for this backend's repositories, binding every EditableDatabaseRepository to
 * DatabaseConfig.DatabaseName; T needs a parameterless constructor.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database
{
    internal class FenrilorDatabase<T> : EditableDatabaseRepository<T> where T : new()
    {
        public FenrilorDatabase() : base(DatabaseConfig.DatabaseName)
        {
        }
    }
}
