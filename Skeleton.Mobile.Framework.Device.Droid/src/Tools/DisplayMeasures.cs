/*
 * Converts between pixels and density-independent pixels and measures text on Android. Every value
 * comes from the stored Context's resources at the time of the call. The dp-sized display
 * properties go through PxToDp, and both conversions scale by ScreenDensity / 160. RefreshContext
 * replaces the Context that later calls use.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Device.Droid.Tools
{
    class DisplayMeasures : AbsDisplayMeasures, IContextTool
    {
        Context context;

        public DisplayMeasures(Context context)
        {
            this.context = context;
        }

        public override int DisplayWidthPx { get { return context.Resources.DisplayMetrics.WidthPixels; } }
        public override int DisplayHeightPx { get { return context.Resources.DisplayMetrics.HeightPixels; } }
        public override int DisplayWidthDp { get { return PxToDp(context.Resources.DisplayMetrics.WidthPixels); } }
        public override int DisplayHeightDp { get { return PxToDp(context.Resources.DisplayMetrics.HeightPixels); } }
        /// <summary>
        /// Density is a scale factor relative to 160 dpi, so multiplying by 160 gives dots per
        /// inch; a factor of 2.0 gives 320.
        /// </summary>
        public int ScreenDensity { get { return (int)(context.Resources.DisplayMetrics.Density * 160f); } }

        public override int DpToPx(int dp)
        {
            // The cast truncates toward zero; at 480 dpi, 10 dp becomes 10 * 3 = 30 px.
            return (int)(dp * (double)ScreenDensity / 160d);
        }

        public override int PxToDp(int px)
        {
            // The cast truncates, so at 420 dpi (factor 2.625) 1080 px becomes 411 dp rather than
            // 411.4.
            return (int)(px / (((double)ScreenDensity / 160d)));
        }

        public override double GetTextWidth(string text, int fontSize, string fontName = "")
        {
            Rect bounds = new Rect();
            TextView textView = new TextView(context);
            // TextView.TextSize is taken in scaled pixels, so the measured size follows the
            // display density.
            textView.TextSize = fontSize;
            Paint textPaint = textView.Paint;
            textPaint.GetTextBounds(text, 0, text.Length, bounds);
            return bounds.Width();
        }

        public override double GetTextLineHeight(string text, int fontSize, string fontName = "")
        {
            Rect bounds = new Rect();
            TextView textView = new TextView(context);
            textView.TextSize = fontSize;
            Paint textPaint = textView.Paint;
            textPaint.GetTextBounds(text, 0, text.Length, bounds);
            Paint.FontMetrics fontMetrics = textPaint.GetFontMetrics();
            // Line height is the font's full top-to-bottom extent plus its recommended leading.
            return fontMetrics.Bottom - fontMetrics.Top + fontMetrics.Leading;

        }

		public override double GetEntryMargin()
		{
			if(Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				return 10;
			}
			else
			{
				return 0;
			}
		}

		public void RefreshContext(Context context)
        {
            this.context = context;
        }
    }
}
