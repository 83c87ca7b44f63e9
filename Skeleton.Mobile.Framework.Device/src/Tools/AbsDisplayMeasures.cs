using System;

namespace Skeleton.Mobile.Framework.Device.Tools
{
    /// <summary>
    /// DisplayMeasures class, which is using instead of DeviceInformationManager class
    /// </summary>
    public abstract class AbsDisplayMeasures
    {
        /// <summary>
        /// Get display width in px
        /// </summary>
        public abstract int DisplayWidthPx { get; }

        /// <summary>
        /// Get display height in px
        /// </summary>
        public abstract int DisplayHeightPx { get; }

        /// <summary>
        /// Get display width in dp
        /// </summary>
        public abstract int DisplayWidthDp { get; }

        /// <summary>
        /// Get display height in dp
        /// </summary>
        public abstract int DisplayHeightDp { get; }

        /// <summary>
        /// Convert dp to px
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public abstract int DpToPx(int dp);

        /// <summary>
        /// Convert px to dp
        /// </summary>
        /// <param name="px"></param>
        /// <returns></returns>
        public abstract int PxToDp(int px);

        /// <summary>
        /// Return width of text in dp based on setting
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontName"></param>
        /// <returns></returns>
        public abstract double GetTextWidth(string text, int fontSize, string fontName = "");

        /// <summary>
        /// Return height of text in one line element
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontName"></param>
        /// <returns></returns>
        public abstract double GetTextLineHeight(string text, int fontSize, string fontName = "");

        /// <summary>
        /// Return margin inside Entry view without text
        /// </summary>
        /// <returns></returns>
        public abstract double GetEntryMargin();
    }
}
