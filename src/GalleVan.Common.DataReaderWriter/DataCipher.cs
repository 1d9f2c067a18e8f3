using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GalleVan.Common.DataReaderWriter
{
    /// <summary>
    /// The symmetric transform of the encrypted file forms: a marker, a random IV, then the AES-encrypted bytes.
    /// </summary>
    internal static class DataCipher
    {
        private static readonly byte[] Marker = Encoding.ASCII.GetBytes("GVENC1");

        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("GalleVan.Common.DataReaderWriter"));

        /// <summary>
        /// Tells if the bytes are in the encrypted form.
        /// </summary>
        internal static bool IsEncrypted(byte[] data)
        {
            return data.Length >= Marker.Length && data.Take(Marker.Length).SequenceEqual(Marker);
        }

        /// <summary>
        /// Encrypts the bytes.
        /// </summary>
        internal static byte[] Encrypt(byte[] plain)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(plain, aes.IV);
                return Marker.Concat(aes.IV).Concat(cipher).ToArray();
            }
        }

        /// <summary>
        /// Gives back the bytes that <see cref="Encrypt" /> was given.
        /// </summary>
        internal static byte[] Decrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var iv = data.Skip(Marker.Length).Take(16).ToArray();
                return aes.DecryptCbc(data.Skip(Marker.Length + 16).ToArray(), iv);
            }
        }
    }
}
