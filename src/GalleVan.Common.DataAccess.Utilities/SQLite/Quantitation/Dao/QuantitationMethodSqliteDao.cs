using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;
using GalleVan.Common.Domain.Quantitation.Methods;

namespace GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation.Dao
{
    /// <summary>
    /// Reads and writes quantitation method files.
    /// </summary>
    public class QuantitationMethodSqliteDao
    {
        private const string Table = "QuantitationMethod";

        private sealed class Helper : XmlHelperBase<IQuantitationMethod, QuantitationMethod>
        {
        }

        /// <summary>
        /// Reads a quantitation method file.
        /// </summary>
        /// <param name="path">The file path.</param>
        public IQuantitationMethod ReadFromFile(string path)
        {
            return Helper.DeserializeContent(QuantitationSqliteFile.Read(path, Table));
        }

        /// <summary>
        /// Writes a quantitation method file.
        /// </summary>
        /// <param name="quantitationMethod">The quantitation method.</param>
        /// <param name="path">The file path.</param>
        public void SaveToFile(IQuantitationMethod quantitationMethod, string path)
        {
            QuantitationSqliteFile.Save(path, Table, quantitationMethod.Name, Helper.SerializeContent(quantitationMethod));
        }
    }
}
