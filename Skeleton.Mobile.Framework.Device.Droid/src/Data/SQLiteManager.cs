/*
 * Android side of the SQLite manager, which keeps the current Context and names the folder holding
 * the database resource. RefreshContext swaps in a newer Context, such as one from a new Activity.
 */
using Android.Content;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using Skeleton.Mobile.Framework.Device.Data;

namespace Skeleton.Mobile.Framework.Device.Droid.Data
{
    public class SQLiteManager : AbsSQLiteManager, IContextTool
    {
        private Context context;

        public SQLiteManager(Context context)
        {
            this.context = context;
        }

        public void RefreshContext(Context context)
        {
            this.context = context;
        }

        #region abstract and overrides

        /// <summary>
        /// ResourceDatabaseFolder: The Name of the folder that the database goes in
        /// </summary>
        protected override string ResourceDatabaseFolder
        {
            // The base class looks for the database inside this folder.
            get { return "Database"; }
        }

        #endregion
    }
}
