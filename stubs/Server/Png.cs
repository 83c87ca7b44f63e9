// Stands in for the festival's pictures (film photos, people, news images): a plain PNG of the asked size in a colour
// taken from the picture's name, so each picture looks the same every time and differs from the others.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace Fenrilor.Server
{
    public static class Png
    {
        public static byte[] Create(string name, int width, int height)
        {
            byte[] colour = System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(name));
            int stride = 1 + width * 3;
            byte[] pixels = new byte[height * stride];
            for (int i = 0; i < pixels.Length; i++)
            {
                int x = i % stride;
                // Each row starts with filter type 0; the lower half of the picture is darker.
                pixels[i] = x == 0 ? (byte)0 : (byte)(colour[(x - 1) % 3] >> (i / stride < height / 2 ? 0 : 1));
            }

            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(pixels);
            }

            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
            stream.Write(chunk);
        }
    }
}
