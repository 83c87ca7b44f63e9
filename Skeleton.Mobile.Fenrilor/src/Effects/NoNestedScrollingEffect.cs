/*
 * A platform effect resolved by the fixed, group-qualified ID passed to the base constructor.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Effects
{
    public class NoNestedScrollingEffect : RoutingEffect
    {
        public NoNestedScrollingEffect() : base("Skeleton.NoNestedScrollingEffect")
        {

        }
    }
}
