/*
 * Exercises EditableDatabaseRepository, giving each test its own newly named SQLite file. One test
 * takes a row through insert, update and delete, reading it back after each step. The other
 * inserts a batch inside an open transaction and reverts it, expecting the table to stay empty.
 */
using System;
using Skeleton.Mobile.Framework.Data.SQLitePCL.DatabaseRepositories;
using SQLite;
using Xunit;

namespace Fenrilor.Tests.Framework
{
    public class SQLiteRepositoryTests
    {
        public class Row
        {
            /// <summary>
            /// SQLite assigns the Id on insert, and the test reads row.Id after InsertItem to fetch
            /// the row back.
            /// </summary>
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public string Name { get; set; }
        }

        private static EditableDatabaseRepository<Row> CreateRepository()
        {
            // Touches TestHost.Device before any repository is made.
            Assert.NotNull(TestHost.Device);
            // A GUID in "N" format, 32 hex digits without hyphens, gives each test a fresh
            // database file, so rows from one test never reach another.
            return new EditableDatabaseRepository<Row>("framework-" + Guid.NewGuid().ToString("N") + ".db3", true);
        }

        [Fact]
        public void InsertUpdateAndDeleteReachTheDatabase()
        {
            EditableDatabaseRepository<Row> repository = CreateRepository();
            Row row = new Row { Name = "Kino Lucerna" };

            repository.InsertItem(row);
            Assert.Equal("Kino Lucerna", repository.GetItem(row.Id).Name);

            row.Name = "Kino Světozor";
            repository.UpdateItem(row);
            Assert.Equal("Kino Světozor", repository.GetItem(row.Id).Name);

            repository.DeleteItem(row);
            Assert.Null(repository.GetItem(row.Id));
            Assert.True(repository.IsTableEmpty());
        }

        [Fact]
        public void InsertItemsJoinTheCallersTransaction()
        {
            EditableDatabaseRepository<Row> repository = CreateRepository();

            repository.BeginTransaction();
            repository.InsertItems(new[] { new Row { Name = "a" }, new Row { Name = "b" } });
            // The table is empty only if the reverted transaction held the inserts, which is what
            // shows InsertItems used the caller's open transaction.
            repository.RevertTransactionIfExist();

            Assert.True(repository.IsTableEmpty());
        }
    }
}
