using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.PhotoConverters
{
    /// <summary>
    /// Small photo of a public event.
    /// </summary>
    public class EventSmallPhotoConverter : PhotoToImageSourceConverter
    {
        protected override string Placeholder => "logo.png";
    }
}
