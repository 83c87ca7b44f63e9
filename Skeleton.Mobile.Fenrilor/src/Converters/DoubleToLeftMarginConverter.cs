using System;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Converters
{
    /// <summary>
    /// Turns the horizontal scroll offset into a start margin, so an overlay stays at the start
    /// edge of the visible area. Right to left the start edge is the right one, so the margin is
    /// the distance of the visible area from the content's right end.
    /// </summary>
    public class DoubleToLeftMarginConverter : IValueConverter
    {
        private readonly ScrollView scrollView;

        public DoubleToLeftMarginConverter(ScrollView scrollView)
        {
            this.scrollView = scrollView;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var offset = value is double scrollX ? scrollX : 0;
            if (scrollView.Content is VisualElement content && content.FlowDirection == FlowDirection.RightToLeft)
            {
                offset = Math.Max(0, scrollView.ContentSize.Width - scrollView.Width - offset);
            }

            return new Thickness(offset, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
