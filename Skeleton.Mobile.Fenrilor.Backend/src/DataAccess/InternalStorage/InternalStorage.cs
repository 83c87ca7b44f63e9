/*
 * Copies festival data bundled as embedded resources into internal storage, and lets callers
 * overwrite single files. CopyFilesToInternalStorage turns each resource name into a relative path
 * and writes a file only where none exists, so files later written by CopyTo are not replaced by
 * the bundled copies.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Tools.Stream;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.InternalStorage
{
    internal static class InternalStorage
    {
        private const string FestivalDataAssetsFolder = "Skeleton.Mobile.Fenrilor.Backend.Assets.FestivalData.";

        public static async Task CopyFilesToInternalStorage()
        {
            var files = typeof(InternalStorage).GetTypeInfo().Assembly.GetManifestResourceNames().Where(x => x.StartsWith(FestivalDataAssetsFolder)).ToArray();

            foreach (var file in files)
            {
                // Dots in resource names separate folders, so every dot becomes a slash and the
                // last slash turns back into the extension dot. Example:
                // "pages.ab_cd.info.index.html" becomes "pages/ab_cd/info/index.html", which
                // CheckCustomPagePath then turns into "pages/ab-cd/info/index.html".
                var newFileName = file.Replace(FestivalDataAssetsFolder, "").Replace(".", "/");
                var lastSlash = newFileName.LastIndexOf('/');

                await CopyFileIfNotExist(CheckCustomPagePath(newFileName.Remove(lastSlash, 1).Insert(lastSlash, ".")), file);
            }
        }

        private static string CheckCustomPagePath(string newFileName)
        {
            var filenamearray = newFileName.Split('/');
            // Only four-segment paths whose second segment has five characters and an underscore
            // change; all other paths pass through.
            if (filenamearray.Length == 4)
            {
                if (filenamearray[1].Contains("_") && filenamearray[1].Length == 5)
                {
                    filenamearray[1] = filenamearray[1].Replace("_", "-");
                    newFileName = string.Join("/", filenamearray);
                }
            }

            return newFileName;
        }

        /// <summary>
        /// Unlike the bundled copy, this always replaces an existing file, deleting it first.
        /// </summary>
        public static async Task CopyTo(byte[] data, string fileName)
        {
            var dataManager = Device.Instance.GetInternalFileManager(fileName);
            if (dataManager.Exists())
            {
                await dataManager.Delete();
            }

            await dataManager.CreateAndWriteBytes(data);
        }

        private static async Task CopyFileIfNotExist(string newFile, string assetsFile)
        {
            var dataManager = Device.Instance.GetInternalFileManager(newFile);
            if (!dataManager.Exists())
            {
                var stream = typeof(InternalStorage).GetTypeInfo().Assembly.GetManifestResourceStream(assetsFile);
                await dataManager.CreateAndWriteBytes(stream.GetByteArray());
            }
        }
    }
}
