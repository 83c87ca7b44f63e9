/*
 * Abstract Android picture manager that also requires subclasses to implement RefreshContext for
 * swapping their Context.
 */
using Android.Content;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using Skeleton.Mobile.Framework.Device.Picture;

namespace Skeleton.Mobile.Framework.Device.Droid.Picture
{
    public abstract class AndroidPictureManager : AbsPictureManager, IContextTool
    {
        public abstract void RefreshContext(Context context);
    }
}
