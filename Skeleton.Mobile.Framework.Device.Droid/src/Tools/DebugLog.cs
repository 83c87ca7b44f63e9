/*
 * Android debug log whose AddMessage discards each message.
 */
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Device.Droid.Tools
{
    public class DebugLog : AbsDebugLog
    {
        public override void AddMessage(string message)
        {
        }
    }
}
