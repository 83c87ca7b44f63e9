using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Picture
{
    /// <summary>
    /// Platform camera, gallery and image transforms. Resize defaults are Fit, JPEG and
    /// DefaultCompressionQuality.
    /// </summary>
    public abstract class AbsPictureManager 
    {
        /// <summary>
        /// Used as a default parameter value. Being const, 80 is compiled into callers, so changing
        /// it requires rebuilding them.
        /// </summary>
        protected const int DefaultCompressionQuality = 80;
        /// <summary>
        /// Nested type. Callers refer to it as AbsPictureManager.PictureFormat.
        /// </summary>
        public enum PictureFormat
        {
            Jpeg,
            Png
        };

        /// <summary>
        /// Fit is the default for both ResizePicture overloads.
        /// </summary>
        public enum ScalingLogic
        {
            Crop,
            Fit
        }

        /// <summary>
        /// Take a picture from camera
        /// </summary>
        /// <returns></returns>
        public abstract Task<PictureData> GetPictureFromCamera();

        /// <summary>
        /// Select picture from gallery
        /// </summary>
        /// <returns></returns>
        public abstract Task<PictureData> GetPictureFromGallery();

        /// <summary>
        /// Save Screenshot with parameters
        /// </summary>
        /// <param name="name"></param>
        /// <param name="folder"></param>
        /// <param name="data"></param>
        /// <param name="sendBroadcast"></param>
        /// <returns></returns>
        public abstract Task<bool> SavePictureToGallery(string name, string folder, byte[] data, bool sendBroadcast);

        /// <summary>
        /// Whether saving a picture to gallery needs storage permissions
        /// </summary>
        /// <returns></returns>
        public abstract bool SavePictureToGalleryNeedsStoragePermissions();

        /// <summary>
        /// Resize image
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="scalingLogic"></param>
        /// <param name="compressionQuality"></param>
        /// <param name="pictureFormat"></param>
        /// <returns></returns>
        public abstract byte[] ResizePicture(byte[] data, int width, int height, ScalingLogic scalingLogic = ScalingLogic.Fit, int compressionQuality = DefaultCompressionQuality, PictureFormat pictureFormat = PictureFormat.Jpeg);

        /// <summary>
        /// Resize image from path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="scalingLogic"></param>
        /// <param name="compressionQuality"></param>
        /// <param name="pictureFormat"></param>
        /// <returns></returns>
        public abstract byte[] ResizePicture(string path, int width, int height, ScalingLogic scalingLogic = ScalingLogic.Fit, int compressionQuality = DefaultCompressionQuality, PictureFormat pictureFormat = PictureFormat.Jpeg);

        /// <summary>
        /// Remove transparency from the picture
        /// </summary>
        /// <param name="data">Original picture data</param>
        /// <returns>New picture data if transformation succesfull, null otherwise</returns>
        public abstract byte[] RemoveTransparency(byte[] data);
    }

    /// <summary>
    /// Which fields are filled depends on the platform method that produced it.
    /// </summary>
    public class PictureData
    {
        public string FilePath { get; set; }

        public string Name { get; set; }

        public byte[] Content { get; set; }
    }
}
