/*
 * Sends database activity messages to the device debug log and to the error log under the DATABASE
 * type. Connections registered here report each table change through Receive as "action - table
 * name".
 */
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using SQLite;

namespace Skeleton.Mobile.Framework.Data.SQLitePCL.Tools
{
  public class TrackListener
  {
    private static TrackListener instance;

    public static TrackListener Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new TrackListener();
        }
        return instance;
      }
    }

    private TrackListener()
    {
    }

    /// <summary>
    /// Returning void means callers cannot await the error-log write.
    /// </summary>
    public async void Receive(string message)
    {
      Device.Device.Instance.DebugLog.AddMessage("DATABASE: " + message);
      await ErrorLog.Instance.AddRecord(ErrorTypes.DATABASE, string.Empty, string.Empty, message);
    }

    public void RegisterConnection(SQLiteConnection connection)
    {
      connection.TableChanged += Connection_TableChanged;
    }

    public void UnregisterConnection(SQLiteConnection connection)
    {
      connection.TableChanged -= Connection_TableChanged;
    }

    private void Connection_TableChanged(object sender, NotifyTableChangedEventArgs e)
    {
      Receive($"{e.Action} - {e.Table.TableName}");
    }
  }
}
