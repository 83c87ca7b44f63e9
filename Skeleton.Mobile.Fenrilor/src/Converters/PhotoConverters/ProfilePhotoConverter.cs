using Skeleton.Mobile.Fenrilor.Converters.Abstract;

namespace Skeleton.Mobile.Fenrilor.Converters.PhotoConverters
{
    /// <summary>
    /// Photo on the profile page.
    /// </summary>
    public class ProfilePhotoConverter : PhotoToImageSourceConverter
    {
        protected override string Placeholder => "userIcon_small.png";
    }
}
