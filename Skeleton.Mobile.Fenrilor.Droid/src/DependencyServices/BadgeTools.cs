/*
 * Sets the number on the launcher icon badge by passing the count to ShortcutBadger with the
 * current Forms context.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using ME.Leolin.Shortcutbadger;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
	class BadgeTools : IBadgeTools
	{
		public void SetBadgeCount(int count)
		{
			ShortcutBadger.ApplyCount(Forms.Context, count);
		}
	}
}
