using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.PhotoConverters
{
    /// <summary>
    /// Small photo of a film, screening or news item.
    /// </summary>
    public class SmallPhotoConverter : PhotoToImageSourceConverter
    {
        protected override string Placeholder => "logo.png";
    }
}
