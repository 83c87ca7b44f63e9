/*
 * Defines a database error base type that carries a plain message, and two subtypes that build the
 * message from an entity name, e.g. "Order insert failed".
 */
using System;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories
{
    public class DatabaseException : Exception
    {
        public DatabaseException(string message)
            : base(message)
        { }
    }

    public class InsertFailedException : DatabaseException
    {
        public InsertFailedException(string entity)
            : base(string.Format("{0} insert failed", entity))
        { }
    }

    public class UpdateFailedException : DatabaseException
    {
        public UpdateFailedException(string entity)
            : base(string.Format("{0} update failed", entity))
        { }
    }
}
