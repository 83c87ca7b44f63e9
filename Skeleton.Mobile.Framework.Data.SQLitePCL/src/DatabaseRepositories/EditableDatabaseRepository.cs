/*
 * Generic data access for the SQLite table mapped from T, run on the base class Connection.
 * Single-row writes log the operation through ErrorLog first, and InsertItem does so only when log
 * is true. Batch methods begin a transaction only when none is open and commit only the one they
 * began, so they join a caller's BeginTransaction/CommitTransaction pair.
 */
using Skeleton.Mobile.Framework.Error.Log;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories
{
    public class EditableDatabaseRepository<T> : DatabaseRepository where T : new()
    {
        public Stopwatch WorkStopwatch { get; private set; }

        /// <summary>
        /// Only createDatabase repositories read Connection here; others resolve it on first use.
        /// </summary>
        public EditableDatabaseRepository(string databaseName, bool createDatabase = false) : base(databaseName, createDatabase)
        {           
            WorkStopwatch = new Stopwatch();

            if (createDatabase)
            {
                //vytvori tabulku, pokud neexistuje
                Connection.CreateTable<T>(); 
            }
        }

        /// <summary>
        /// On the ConnectionStorage path the connection is shared per database name, so this
        /// transaction also covers writes made through other repositories of that database.
        /// </summary>
        public void BeginTransaction()
        {            
            Connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            Connection.Commit();
        }

        public void RevertTransactionIfExist()
        {
            if (Connection.IsInTransaction)
                Connection.Rollback();
        }

        /// <summary>
        /// A zero count from Insert is logged as DATABASE_INSERT and the method returns normally.
        /// SQLiteException and NotNullConstraintViolationException are logged and rethrown; any
        /// other exception propagates without a log record.
        /// </summary>
        public virtual void InsertItem(T item, bool log = true)
        {
            try
            {
                if (log)
                    ErrorLog.Instance.StartAddRecord(ErrorTypes.INFO_MESAGE, "Insert " + item.ToString(), false);

                if (Connection.Insert(item) == 0)
                    //pokud se polozka nepokoila ulozit do db, tak je ulozena pouze do chybove DB
                    ErrorLog.Instance.StartAddRecord(ErrorTypes.DATABASE_INSERT, item.ToString(), "Insert return 0", false);
            }
            //pokud je hozena vyjimka SQLite exception, nebo NotNull exception, tak je ulozena pouze do chybove DB
            catch (Exception e) when (e is SQLiteException || e is NotNullConstraintViolationException)
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.DATABASE_INSERT, item.ToString(), "Insert exception", false);
                throw e;
            }
        }

        /// <summary>
        /// A zero count, e.g. no row with the item's primary key, is logged under DATABASE_INSERT
        /// and the method returns normally, as in InsertItem.
        /// </summary>
        public virtual void UpdateItem(T item)
        {
            try
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.INFO_MESAGE, "Update " + item.ToString(), false);

                if (Connection.Update(item) == 0)
                    //pokud se polozka nepokoila ulozit do db, tak je ulozena pouze do chybove DB
                    ErrorLog.Instance.StartAddRecord(ErrorTypes.DATABASE_INSERT, item.ToString(), "Update return 0", false);
            }
            //pokud je hozena vyjimka SQLite exception, nebo NotNull exception, tak je ulozena pouze do chybove DB
            catch (Exception e) when (e is SQLiteException || e is NotNullConstraintViolationException)
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.DATABASE_INSERT, item.ToString(), "Update exception", false);
                throw e;
            }
        }

        public virtual void InsertItems(IEnumerable<T> items, bool log = true)
        {
            // Example: inside an open transaction ownsTransaction is false, so three inserted
            // items stay uncommitted until the caller commits. Called alone, the three share one
            // transaction that is committed below.
            var ownsTransaction = !Connection.IsInTransaction;

            if (ownsTransaction)
                Connection.BeginTransaction();

            for (int i = 0; i < items.Count(); i++)
            {
                InsertItem(items.ElementAt(i), log);
            }

            // If an insert throws, this Commit is skipped and the transaction begun above stays
            // open; RevertTransactionIfExist rolls it back.
            if (ownsTransaction)
                Connection.Commit();
        }

        public virtual void InsertOrUpdateItems(IEnumerable<T> items)
        {
            var ownsTransaction = !Connection.IsInTransaction;

            if (ownsTransaction)
                Connection.BeginTransaction();

            foreach (var item in items)
            {
                InsertOrUpdate(item);
            }

            if (ownsTransaction)
                Connection.Commit();
        }

        /// <summary>
        /// InsertOrReplace replaces a row that conflicts on a unique key and otherwise inserts. A
        /// zero count throws, e.g. "MyApp.Item update failed", where InsertItem only logs.
        /// </summary>
        public virtual void InsertOrUpdate(T item)
        {
            var ownsTransaction = !Connection.IsInTransaction;

            if (ownsTransaction)
                Connection.BeginTransaction();

            ErrorLog.Instance.StartAddRecord(ErrorTypes.INFO_MESAGE, "InsertOrReplace " + item.ToString(), false);

            if (Connection.InsertOrReplace(item) == 0)
                throw new UpdateFailedException(typeof(T).FullName);

            if (ownsTransaction)
                Connection.Commit();
        }

        public virtual void UpdateItems(IEnumerable<T> items)
        {
            var ownsTransaction = !Connection.IsInTransaction;

            if (ownsTransaction)
                Connection.BeginTransaction();

            foreach (var item in items)
            {
                UpdateItem(item);
            }

            if (ownsTransaction)
                Connection.Commit();
        }

        public virtual void DeleteItems(IEnumerable<T> items)
        {
            var ownsTransaction = !Connection.IsInTransaction;

            if (ownsTransaction)
                Connection.BeginTransaction();

            foreach (var item in items)
            {
                DeleteItem(item);
            }

            if (ownsTransaction)
                Connection.Commit();
        }

        /// <summary>
        /// The count from Delete is not checked, so an item with no matching row is logged and the
        /// call returns normally.
        /// </summary>
        public virtual void DeleteItem(T item)
        {
            ErrorLog.Instance.StartAddRecord(ErrorTypes.INFO_MESAGE, "Delete " + item.ToString(), false);

            Connection.Delete(item);
        }

        /// <summary>
        /// TItem is a method type parameter that names the table, unrelated to T.
        /// </summary>
        public virtual void DeleteItems<TItem>(int[] itemIDs)
        {
            // Unlike DeleteItem(int), these deletes are not logged, and IDs that match no row are
            // passed over without error.
            var ownsTransaction = !Connection.IsInTransaction;

            if (ownsTransaction)
                Connection.BeginTransaction();

            foreach (var itemId in itemIDs)
            {
                Connection.Delete<TItem>(itemId);
            }

            if (ownsTransaction)
                Connection.Commit();
        }

        public virtual void DeleteItem(int itemId)
        {
            ErrorLog.Instance.StartAddRecord(ErrorTypes.INFO_MESAGE, string.Format("Delete item ID={0}", itemId), false);

            Connection.Delete<T>(itemId);
        }

        /// <summary>
        /// Removes all rows in one statement, with no logging or transaction handling; the table
        /// itself stays.
        /// </summary>
        public virtual void ClearTable()
        {
            Connection.DeleteAll<T>();
        }

        /// <summary>
        /// last_insert_rowid is kept per connection. On a shared connection it reports the latest
        /// insert made through any repository of that database, or 0 if there was none.
        /// </summary>
        public virtual int GetLastInsertRowId()
        {
            return Connection.CreateCommand("SELECT last_insert_rowid()").ExecuteScalar<int>();
        }

        /// <summary>
        /// default(T) is null for class types, so GetItem(42) with no row 42 returns null instead
        /// of throwing.
        /// </summary>
        public virtual T GetItem(int ID)
        {
            //Get vyhodi InvalidOperationException, pokud polozku nenajde
            try
            {
                return Connection.Get<T>(ID);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }

        public virtual T GetItem(string ID)
        {
            //Get vyhodi InvalidOperationException, pokud polozku nenajde
            try
            {
                return Connection.Get<T>(ID);
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }

        public virtual TableQuery<T> GetItems()
        {
            return Connection.Table<T>();
        }

        /// <summary>
        /// TableQuery.Count runs a count query in SQLite instead of loading rows.
        /// </summary>
        public virtual int RowCount()
        {
            return GetItems().Count();
        }

        public virtual bool IsTableEmpty()
        {
            return RowCount() == 0;
        }
    }
}
