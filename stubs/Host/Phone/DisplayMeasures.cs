// Stands in for the Android display measures: a 1080x1920 px screen at density 2 (540x960 dp).
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class DisplayMeasures : AbsDisplayMeasures
    {
        private const double Density = 2;

        public override int DisplayWidthPx => 1080;

        public override int DisplayHeightPx => 1920;

        public override int DisplayWidthDp => PxToDp(DisplayWidthPx);

        public override int DisplayHeightDp => PxToDp(DisplayHeightPx);

        public override int DpToPx(int dp) => (int)(dp * Density);

        public override int PxToDp(int px) => (int)(px / Density);

        /// <summary>
        /// Estimated: half the font size per character.
        /// </summary>
        public override double GetTextWidth(string text, int fontSize, string fontName = "") => (text?.Length ?? 0) * fontSize * 0.5;

        public override double GetTextLineHeight(string text, int fontSize, string fontName = "") => fontSize * 1.2;

        public override double GetEntryMargin() => 10;
    }
}
