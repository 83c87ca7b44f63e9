using Android.Content;

namespace Skeleton.Mobile.Framework.Device.Droid.ContextTools
{
    /// <summary>
    /// This interface creates a uniform interface for refreshing the context for a the tool.
    /// Let the tool implement this to refresh context when new context becomes available (i.e. when a new Activity is started). 
    /// </summary>
    interface IContextTool
    {
        /// <summary>
        /// Implementers must drop the old context and use this one for everything they do
        /// afterwards.
        /// </summary>
        void RefreshContext(Context context);
    }
}
