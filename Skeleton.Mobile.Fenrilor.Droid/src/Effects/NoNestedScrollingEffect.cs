/*
 * Turns off nested scrolling on the native Android ListView behind a Xamarin.Forms element when
 * the effect is attached, and throws for any other native control.
 */
using System;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Fenrilor.Droid.Effects
{
    public class NoNestedScrollingEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control != null)
            {
                if (Control is ListView listView)
                {
                    // NestedScrollingEnabled exists only from API 21, so on older devices a
                    // ListView is accepted but left unchanged.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        listView.NestedScrollingEnabled = false;
                    }
                    return;
                }
            }
            // Reached both when Control is null and when it is not a ListView.
            throw new ArgumentException($"Effect {nameof(NoNestedScrollingEffect)} don't support \"{Control}\" type");
        }

        protected override void OnDetached()
        {
        }
    }
}
