using System.Security.Cryptography;
using System.Text;

namespace Brisalin.IBOSS.PRD.Basics.Library
{
    /// <summary>
    /// Hashes for stored secrets.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// The MD5 of the text's UTF-8 bytes, as 32 upper-case hex digits.
        /// </summary>
        public static string GetMD5String(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
