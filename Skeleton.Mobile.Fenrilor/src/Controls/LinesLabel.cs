/*
 * Extends Label with three bindable values: a line cap (default 3), a line count (default 0) and a
 * truncation flag (default false). Nothing here measures text or applies the cap, so these values
 * only change when set from outside.
 */
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Controls
{
    public class LinesLabel : Label
    {
        #region ==================================== ATTRIBUTES ======================================

        /// <summary>
        /// OneWay means a bound source updates the label, but changes made on the label do not flow
        /// back to the source.
        /// </summary>
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create("MaxLines", typeof(int), typeof(LinesLabel), 3, BindingMode.OneWay);

        public static readonly BindableProperty LinesProperty = BindableProperty.Create("Lines", typeof(int), typeof(LinesLabel), 0, BindingMode.OneWay);

        public static readonly BindableProperty IsTruncatedProperty = BindableProperty.Create("IsTruncated", typeof(bool), typeof(LinesLabel), false, BindingMode.OneWay);

        #endregion ATTRIBUTES        

        #region ========================================== PROPERTIES ==========================================

        public int MaxLines
        {
            get { return (int)GetValue(MaxLinesProperty); }
            set { SetValue(MaxLinesProperty, value); }
        }

        public int Lines
        {
            get { return (int)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }

        public bool IsTruncated
        {
            get { return (bool)GetValue(IsTruncatedProperty); }
            // The private setter stops callers from assigning the flag directly, so SetIsTruncated
            // below is the public way to change it.
            private set { SetValue(IsTruncatedProperty, value); }
        }

        #endregion

        #region ============================================ METHODS ===========================================

        public void SetIsTruncated(bool isTruncated)
        {
            this.IsTruncated = isTruncated;
        }

        #endregion

    }
}
