/*
 * Declares platform reads of in-app files by path: text, lines, bytes, length and existence. The
 * only concrete member converts an Encoding to its WebName, for example utf-8 for UTF8, and
 * forwards to the overload that takes an encoding name.
 */
using System.Text;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Files
{
    public abstract class AbsInAppFileManager
    {
        public abstract Task<string> ReadAllText(string filePath);

        public abstract Task<string[]> ReadAllLines(string filePath);

        public abstract Task<string[]> ReadAllLines(string filePath, string encodingName);

        public Task<string[]> ReadAllLines(string filePath, Encoding encoding)
        {
            return ReadAllLines(filePath, encoding.WebName);
        }

        public abstract bool ExistsDirectory(string path);

        public abstract bool Exists(string filePath);

        public abstract Task<byte[]> GetBytes(string filePath);

        public abstract long GetLength(string filePath);
    }
}
