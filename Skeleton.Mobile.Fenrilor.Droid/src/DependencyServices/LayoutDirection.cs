/*
 * Switches the current Activity's theme between the left-to-right AppTheme style and the
 * right-to-left AppThemeRTL style, forcing the chosen style's attributes over those already
 * applied.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
    public class LayoutDirection : ILayoutDirection
    {
        public void SetLayoutDirection(bool leftToRight)
        {
            // If Forms.Context is not an Activity, activity is null and the ApplyStyle call below
            // throws.
            var activity = Forms.Context as Activity;
            if(leftToRight)
                activity.Theme.ApplyStyle(Resource.Style.AppTheme, true);
            else
                activity.Theme.ApplyStyle(Resource.Style.AppThemeRTL, true);
        }
    }
}
