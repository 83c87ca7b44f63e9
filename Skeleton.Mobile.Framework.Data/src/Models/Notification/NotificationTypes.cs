/*
 * Lists notification kinds; Unknown is 0, so it is the enum's default value.
 */
namespace Skeleton.Mobile.Framework.Data.Models.Notification
{
	public enum NotificationTypes
	{
		Unknown = 0,

		Standard = 1,

		Silent = 2
	}
}
