#pragma warning disable 1591

namespace Skeleton.Mobile.Framework.Device.Droid
{
	public partial class Resource
	{
		public partial class Styleable
		{
			private Styleable()
			{
			}
		}
	}
}
#pragma warning restore 1591
