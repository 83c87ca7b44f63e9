// Stands in for the Android authentication tool: the same lower-case hex SHA-256 of the UTF-8 text, which
// the server checks.
using System.Security.Cryptography;
using System.Text;
using Skeleton.Mobile.Framework.Device.Security;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class Authentication : AbsAuthentication
    {
        public override string SHA256(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(text)))
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
