// Stands in for the Android head's TextWidth: the entry margin Android gives from Lollipop (API 21) on.
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class TextWidth : ITextWidth
    {
        public double GetEntryMargin()
        {
            return Framework.Device.Device.Instance.CurrentDeviceManager.SdkInt >= 21 ? 10 : 0;
        }
    }
}
