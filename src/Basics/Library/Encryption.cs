using System;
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
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }
    }
}
