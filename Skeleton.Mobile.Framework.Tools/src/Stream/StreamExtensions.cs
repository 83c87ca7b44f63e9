using System.IO;

namespace Skeleton.Mobile.Framework.Tools.Stream
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the rest of the stream into a byte array.
        /// </summary>
        public static byte[] GetByteArray(this System.IO.Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
