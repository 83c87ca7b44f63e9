/*
 * Keeps one SQLiteConnection per database name in a process-wide cache and opens each one the
 * first time it is asked for. GetDatabaseConnection does its lookup under a one-slot semaphore.
 * When a name is missing, it builds the connection from the device's path lookup, hooks it to
 * TrackListener for table-change logging, and caches it. Dispose closes every cached connection
 * and empties the cache.
 */
using System;
using Skeleton.Mobile.Framework.Device;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.Tools
{
  internal class DynamicConnectionStorage : IDisposable
  {
    private static DynamicConnectionStorage instance;
    public static DynamicConnectionStorage Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new DynamicConnectionStorage();
        }
        return instance;
      }
    }

    private Dictionary<string, SQLiteConnection> connections;
    /// <summary>
    /// Capacity one lets only one caller at a time check and fill the cache, so two concurrent
    /// first requests cannot both create a connection and collide on the same dictionary key.
    /// </summary>
    private SemaphoreSlim semaphore = new SemaphoreSlim(1);

    private DynamicConnectionStorage()
    {
      connections = new Dictionary<string, SQLiteConnection>();
    }

    public void Dispose()
    {
      foreach (var item in this.connections)
      {
        item.Value.Dispose();
      }
      connections.Clear();
    }

    private SQLiteConnection CreateDatabaseConnection(string databaseName)
    {
      bool valid;
      string path = Device.Device.Instance.SQLiteManager.GetDatabaseAbsolutePath(databaseName, out valid);

      if (valid)
      {
        Device.Device.Instance.DebugLog.AddMessage(string.Format("Open database on path: {0}", path));
      }
      else
      {
        // When the path is not valid, the directory is created first, and SQLiteOpenFlags.Create
        // then makes the database file itself.
        Device.Device.Instance.SQLiteManager.CreateDatabaseDirectory(databaseName);
      }

      return new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.PrivateCache, storeDateTimeAsTicks: true);
    }

    public async Task<SQLiteConnection> GetDatabaseConnection(string databaseName)
    {
      await semaphore.WaitAsync();
      SQLiteConnection result = null;
      try
      {
        // A missing key yields a default pair whose Value is null, which sends control to the
        // creation branch.
        var connection = connections.FirstOrDefault(item => item.Key == databaseName);
        if (connection.Value == null)
        {
          result = CreateDatabaseConnection(databaseName);

          TrackListener.Instance.RegisterConnection(result);

          connections.Add(databaseName, result);
        }
        else
        {
          result = connection.Value;
        }
      }
      finally
      {
        // Releasing in finally keeps a failed connection open from leaving the semaphore held and
        // blocking every later caller.
        semaphore.Release();
      }
      return result;
    }
  }
}
