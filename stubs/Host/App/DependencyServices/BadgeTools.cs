// Stands in for the Android head's BadgeTools (ShortcutBadger on the launcher icon): the count is kept and
// printed.
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class BadgeTools : IBadgeTools
    {
        public static int Count { get; private set; }

        public void SetBadgeCount(int count)
        {
            Count = count;
            System.Console.WriteLine("App icon badge: " + count);
        }
    }
}
