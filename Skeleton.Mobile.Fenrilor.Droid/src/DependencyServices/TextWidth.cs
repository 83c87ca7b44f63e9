/*
 * Returns the extra entry margin for this platform: 10 on Lollipop (API 21) and later, 0 on older
 * Android versions.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Skeleton.Mobile.Fenrilor.Droid.DependencyServices
{
    public class TextWidth : ITextWidth
    {
        public double GetEntryMargin()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                return 10;
            return 0;
        }
    }
}
