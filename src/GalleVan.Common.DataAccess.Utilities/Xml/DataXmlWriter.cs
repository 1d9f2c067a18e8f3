using System.Text;
using GalleVan.Common.DataReaderWriter;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Writes XML files in the encrypted form.
    /// </summary>
    public static class DataXmlWriter
    {
        /// <summary>
        /// Writes the XML to a file in the encrypted form.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="path">The file path.</param>
        public static void SaveXmlToFile(string xml, string path)
        {
            using (var writer = new DataBinaryWriter())
            {
                writer.Open(path);
                writer.WriteContent(writer.ConvertContent(Encoding.UTF8.GetBytes(xml)));
            }
        }
    }
}
