/*
 * Hashes text with SHA-256 over its UTF-8 bytes and returns the digest as a lowercase hexadecimal
 * string.
 */
using System.Security.Cryptography;
using System.Text;
using Skeleton.Mobile.Framework.Device.Security;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Device.Droid.Security
{
    public class Authentication : AbsAuthentication
    {
        public override string SHA256(string text)
        {
            SHA256 sha256 = new SHA256Managed();
            StringBuilder sb = new StringBuilder();
            byte[] data = sha256.ComputeHash(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));

            foreach (byte b in data)
            {
                // The x2 format pads each byte to two lowercase hex digits, so byte 0x0A becomes
                // 0a and the result is always 64 characters.
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
