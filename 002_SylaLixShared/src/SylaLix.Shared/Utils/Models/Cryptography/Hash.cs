/*
 * Hashes a stream with SHA-256 and returns the digest as hex text, upper or lower case.
 */
using System.IO;
using System.Security.Cryptography;

namespace SylaLix.Shared.Utils.Models.Cryptography
{
    public class Hash
    {
        /// <summary>
        /// Per-thread lazy instance, since SHA256 objects aren't thread-safe.
        /// </summary>
        [System.ThreadStatic]
        private static SHA256? _sha256;
        private static SHA256 HashSha256 => _sha256 ??= SHA256.Create();

        public static string Sha256(Stream stream, bool uppercase = true)
        {
            var hash = HashSha256.ComputeHash(stream);

            byte add = (byte)(uppercase ? 55 : 87);
            var chars = new char[hash.Length * 2];
            for (int i = 0; i < hash.Length; i++)
            {
                int num = hash[i] >> 4;
                // Branch-free nibble to char conversion. In upper case, nibble 11 gives 55+11 = 66
                // 'B'. Nibble 3 gives a mask of 48-55 = -7, so 55+3-7 = 51 '3'.
                chars[i * 2] = (char)(add + num + ((num - 10 >> 31) & (48 - add)));
                num = hash[i] & 0xF;
                chars[i * 2 + 1] = (char)(add + num + ((num - 10 >> 31) & (48 - add)));
            }

            return new string(chars);
        }
    }
}
