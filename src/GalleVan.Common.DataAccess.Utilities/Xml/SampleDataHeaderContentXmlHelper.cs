using GalleVan.Common.Domain.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads and writes sample data header contents (.idh) as XML.
    /// </summary>
    public static class SampleDataHeaderContentXmlHelper
    {
        private sealed class Helper : XmlHelperBase<ISampleDataHeaderContent, SampleDataHeaderContent>
        {
        }

        private static readonly Helper Instance = new Helper();

        /// <summary>
        /// Gives the XML of the header content.
        /// </summary>
        /// <param name="content">The header content.</param>
        public static string Serialize(ISampleDataHeaderContent content)
        {
            return Instance.Serialize(content);
        }

        /// <summary>
        /// Gives the header content of an XML string.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public static ISampleDataHeaderContent Deserialize(string xml)
        {
            return Instance.Deserialize(xml);
        }

        /// <summary>
        /// Writes the header content to a file as plain XML.
        /// </summary>
        /// <param name="content">The header content.</param>
        /// <param name="path">The file path.</param>
        public static void SaveToFile(ISampleDataHeaderContent content, string path)
        {
            Instance.SaveToFile(content, path);
        }
    }
}
