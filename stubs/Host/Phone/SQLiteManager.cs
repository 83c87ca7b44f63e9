// Stands in for the Android SQLite manager: databases at <data>/Database/<name>.
using Skeleton.Mobile.Framework.Device.Data;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class SQLiteManager : AbsSQLiteManager
    {
        protected override string ResourceDatabaseFolder => "Database";
    }
}
