using System;
using System.IO;

namespace GalleVan.Common.DataReaderWriter
{
    /// <summary>
    /// Reads a binary data file (.ird).
    /// </summary>
    public class DataBinaryReader : IDisposable
    {
        /// <summary>
        /// Reads the content of a file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="decrypt">True to give back the original bytes of an encrypted file.</param>
        public byte[] GetContent(string path, bool decrypt)
        {
            var data = File.ReadAllBytes(path);
            return decrypt && DataCipher.IsEncrypted(data) ? DataCipher.Decrypt(data) : data;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
        }
    }
}
