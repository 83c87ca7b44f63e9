// Stands in for the Android network manager: the host is always connected.
using Skeleton.Mobile.Framework.Device.Network;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class NetworkManager : AbsNetworkManager
    {
        public override ConnectionType GetCurrentConnectionType() => ConnectionType.Wifi;
    }
}
