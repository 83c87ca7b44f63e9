/*
 * Supplies the two icon file names that a boolean-to-icon base converter chooses between for the
 * filter control.
 */
using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.IconConverters
{
    class FilterIconConverter : BoolToIconConverter
    {
        protected override string NoActiveIcon => "filter_icon.png";
        protected override string ActiveIcon => "no_filter_icon.png";
    }
}
