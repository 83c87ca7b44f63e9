// Stands in for the Android debug log, which discards every message.
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class DebugLog : AbsDebugLog
    {
        public override void AddMessage(string text)
        {
        }
    }
}
