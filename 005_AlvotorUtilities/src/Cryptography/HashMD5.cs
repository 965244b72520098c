using System.Security.Cryptography;
using System.Text;

namespace Alvotor.Utilities.Cryptography
{
    public static class HashMD5
    {
        /// <summary>MD5 of the text's UTF-8 bytes, as lower-case hex.</summary>
        public static string Sum(string text)
        {
            using (var md5 = MD5.Create())
                return HashSHA1.ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
        }
    }

    public static class HashSHA1
    {
        /// <summary>SHA1 of the text's UTF-8 bytes, as lower-case hex.</summary>
        public static string Sum(string text)
        {
            using (var sha1 = SHA1.Create())
                return ToHex(sha1.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
        }

        internal static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
