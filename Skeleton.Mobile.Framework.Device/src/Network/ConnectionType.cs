/*
 * Kind of network connection; None is first, so the default.
 */
namespace Skeleton.Mobile.Framework.Device.Network
{
	public enum ConnectionType
	{
		None,
		Mobile,
		Wifi,
		Unknown
	}
}
