using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads and writes a content class as XML.
    /// </summary>
    /// <typeparam name="TContent">The content interface.</typeparam>
    /// <typeparam name="TClass">The content class.</typeparam>
    public abstract class XmlHelperBase<TContent, TClass> where TClass : TContent
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(TClass));

        /// <summary>
        /// Gives the XML of the content.
        /// </summary>
        /// <param name="content">The content.</param>
        public string Serialize(TContent content)
        {
            return SerializeContent(content);
        }

        /// <summary>
        /// Gives the content of an XML string.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public TContent Deserialize(string xml)
        {
            return DeserializeContent(xml);
        }

        /// <summary>
        /// Writes the content to a file as plain XML.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="path">The file path.</param>
        public void SaveToFile(TContent content, string path)
        {
            File.WriteAllText(path, SerializeContent(content), Encoding.UTF8);
        }

        /// <summary>
        /// Reads the content of a file written as plain XML or in the encrypted form.
        /// </summary>
        /// <param name="path">The file path.</param>
        public TContent ReadFromFile(string path)
        {
            return DeserializeContent(DataXmlReader.LoadXmlFromFile(path));
        }

        internal static string SerializeContent(TContent content)
        {
            using (var writer = new Utf8StringWriter())
            {
                Serializer.Serialize(writer, content);
                return writer.ToString();
            }
        }

        internal static TContent DeserializeContent(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (TClass)Serializer.Deserialize(reader);
            }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
