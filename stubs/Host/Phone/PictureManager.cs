// Stands in for the Android picture manager (022): pictures pass through unchanged; there is no camera,
// gallery or picture library on the host.
using System.IO;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Picture;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Camera and gallery calls give null or false at once; resizing ignores every size, scaling,
    /// quality and format argument.
    /// </summary>
    public class PictureManager : AbsPictureManager
    {
        public override Task<PictureData> GetPictureFromCamera() => Task.FromResult<PictureData>(null);

        public override Task<PictureData> GetPictureFromGallery() => Task.FromResult<PictureData>(null);

        public override Task<bool> SavePictureToGallery(string name, string folder, byte[] data, bool sendBroadcast) => Task.FromResult(false);

        public override bool SavePictureToGalleryNeedsStoragePermissions() => false;

        public override byte[] ResizePicture(byte[] data, int width, int height, ScalingLogic scalingLogic = ScalingLogic.Fit, int compressionQuality = DefaultCompressionQuality, PictureFormat pictureFormat = PictureFormat.Jpeg) => data;

        public override byte[] ResizePicture(string path, int width, int height, ScalingLogic scalingLogic = ScalingLogic.Fit, int compressionQuality = DefaultCompressionQuality, PictureFormat pictureFormat = PictureFormat.Jpeg) => File.ReadAllBytes(path);

        public override byte[] RemoveTransparency(byte[] data) => data;
    }
}
