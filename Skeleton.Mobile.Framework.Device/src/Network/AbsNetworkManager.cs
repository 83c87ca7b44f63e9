/*
 * Platform subclasses report the current connection type and call OnConnectionTypeChanged on a
 * change, which raises ConnectionTypeChanged only when there are subscribers.
 */
using System;
using Skeleton.Mobile.Framework.Tools;

namespace Skeleton.Mobile.Framework.Device.Network
{
    public abstract class AbsNetworkManager
    {
        public event EventHandler<ConnectionType> ConnectionTypeChanged;

        public abstract ConnectionType GetCurrentConnectionType();

        protected void OnConnectionTypeChanged(ConnectionType e)
        {
            ConnectionTypeChanged?.Invoke(this, e);
        }
    }
}
