// Stands in for the Android in-app files (the APK's assets): a folder beside the program.
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Files;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Answers every asset query with System.IO on the path Path.Combine makes from root and the
    /// given path.
    /// </summary>
    public class InAppFileManager : AbsInAppFileManager
    {
        private readonly string root;

        public InAppFileManager(string root)
        {
            this.root = root;
        }

        public override Task<string> ReadAllText(string filePath) => File.ReadAllTextAsync(Path.Combine(root, filePath));

        public override Task<string[]> ReadAllLines(string filePath) => File.ReadAllLinesAsync(Path.Combine(root, filePath));

        public override Task<string[]> ReadAllLines(string filePath, string encodingName) => File.ReadAllLinesAsync(Path.Combine(root, filePath), Encoding.GetEncoding(encodingName));

        public override bool ExistsDirectory(string path) => Directory.Exists(Path.Combine(root, path));

        public override bool Exists(string filePath) => File.Exists(Path.Combine(root, filePath));

        public override Task<byte[]> GetBytes(string filePath) => File.ReadAllBytesAsync(Path.Combine(root, filePath));

        public override long GetLength(string filePath) => new FileInfo(Path.Combine(root, filePath)).Length;
    }
}
