using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.PhotoConverters
{
    /// <summary>
    /// Large photo on a detail page or in the gallery.
    /// </summary>
    public class EventNormalPhotoConverter : PhotoToImageSourceConverter
    {
        protected override string Placeholder => "banner.png";
    }
}
