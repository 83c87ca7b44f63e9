/*
 * Thrown by Device.Instance when it is read before an instance is assigned; it always carries the
 * same fixed message.
 */
using System;

namespace Skeleton.Mobile.Framework.Device
{
    public class DeviceNotInitializeException : Exception
    {
        private const string MessageBase = "You have to initialize Device class before first use";

        public DeviceNotInitializeException()
            : base(MessageBase)
        {

        }
    }
}
