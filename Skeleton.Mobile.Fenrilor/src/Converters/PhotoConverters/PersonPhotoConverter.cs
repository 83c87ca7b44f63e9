using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.PhotoConverters
{
    /// <summary>
    /// Photo of the signed-in person or of a person here.
    /// </summary>
    public class PersonPhotoConverter : PhotoToImageSourceConverter
    {
        protected override string Placeholder => "userIcon_small.png";
    }
}
