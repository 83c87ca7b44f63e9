/*
 * Lets an activity pass its results (request code, result code, returned intent) to subscribers
 * through an event.
 */
using Android.App;
using Android.Content;

namespace Skeleton.Mobile.Framework.Device.Droid.Picture
{
    public delegate void ActivityResultDelegate(int requestCode, Result resultCode, Intent data);

    public interface IPictureResult
    {
        event ActivityResultDelegate ActivityResult;
    }
}
