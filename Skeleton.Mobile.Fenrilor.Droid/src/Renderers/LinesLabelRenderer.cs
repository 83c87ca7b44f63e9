/*
 * Applies LinesLabel's Lines and MaxLines to the native TextView and ellipsizes overflowing text
 * at the end. It reports back through SetIsTruncated whether the last shown line was cut off.
 */
using System.ComponentModel;
using Android.Content;
using Android.Text;
using Skeleton.Mobile.Fenrilor.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Fenrilor.Droid.Renderers
{
    internal class LinesLabelRenderer : LabelRenderer
    {
        public LinesLabelRenderer(Context context)
            : base(context)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                LinesLabel label = Element as LinesLabel;

                // On creation only positive values are applied, so 0 keeps the TextView's own
                // default; later property changes apply any value.
                if (label.Lines > 0)
                {
                    Control.SetLines((Element as LinesLabel).Lines);
                }

                if (label.MaxLines > 0)
                {
                    Control.SetMaxLines((Element as LinesLabel).MaxLines);
                }
                Control.Ellipsize = TextUtils.TruncateAt.End;
                // The layout may not exist yet at this point, in which case the label is reported
                // as not truncated.
                bool isTruncated = IsTextViewTruncated();
                label.SetIsTruncated(isTruncated);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(LinesLabel.MaxLines))
            {
                Control.SetMaxLines((Element as LinesLabel).MaxLines);
            }

            if (e.PropertyName == nameof(LinesLabel.Lines))
            {
                Control.SetLines((Element as LinesLabel).Lines);
            }

            // Truncation is recomputed after every property change, not only after Lines and
            // MaxLines change.
            bool isTruncated = IsTextViewTruncated();
            (Element as LinesLabel).SetIsTruncated(isTruncated);
        }

        bool IsTextViewTruncated()
        {
            var layout = Control.Layout;
            if (layout != null)
            {
                int lines = layout.LineCount;
                // With MaxLines 2 and text needing four lines, line index 1 has a non-zero
                // ellipsis count, so the label counts as truncated.
                if (lines > 0 && layout.GetEllipsisCount(lines - 1) > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
