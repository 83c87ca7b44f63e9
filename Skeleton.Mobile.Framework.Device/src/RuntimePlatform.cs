/*
 * Names the runtime platform; iOS, the first member, is default.
 */
namespace Skeleton.Mobile.Framework.Device
{
	public enum RuntimePlatform
	{
		iOS,
		Android
	}
}
