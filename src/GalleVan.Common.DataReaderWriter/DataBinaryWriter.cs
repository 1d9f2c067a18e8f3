using System;
using System.IO;

namespace GalleVan.Common.DataReaderWriter
{
    /// <summary>
    /// Writes a binary data file (.ird) in the encrypted form.
    /// </summary>
    public class DataBinaryWriter : IDisposable
    {
        private FileStream _stream;

        /// <summary>
        /// Opens the file for writing, replacing its content.
        /// </summary>
        /// <param name="path">The file path.</param>
        public void Open(string path)
        {
            _stream?.Dispose();
            _stream = new FileStream(path, FileMode.Create, FileAccess.Write);
        }

        /// <summary>
        /// Converts content to the encrypted form.
        /// </summary>
        /// <param name="content">The content.</param>
        public byte[] ConvertContent(byte[] content)
        {
            return DataCipher.Encrypt(content ?? Array.Empty<byte>());
        }

        /// <summary>
        /// Writes bytes to the open file.
        /// </summary>
        /// <param name="content">The bytes.</param>
        public void WriteContent(byte[] content)
        {
            _stream.Write(content, 0, content.Length);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            _stream?.Dispose();
            _stream = null;
        }
    }
}
