using System.Text;
using GalleVan.Common.DataReaderWriter;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads XML files written plain or in the encrypted form.
    /// </summary>
    public static class DataXmlReader
    {
        /// <summary>
        /// Gives the XML of a file.
        /// </summary>
        /// <param name="path">The file path.</param>
        public static string LoadXmlFromFile(string path)
        {
            using (var reader = new DataBinaryReader())
            {
                var data = reader.GetContent(path, true);
                return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
            }
        }
    }
}
