using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Quantitation.Results;

namespace GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation.Dao
{
    /// <summary>
    /// Reads and writes quantitation result files.
    /// </summary>
    public class QuantitationResultSqliteDao
    {
        private const string Table = "QuantitationResult";

        private sealed class Helper : XmlHelperBase<IQuantitationResult, QuantitationResult>
        {
        }

        /// <summary>
        /// Reads a quantitation result file.
        /// </summary>
        /// <param name="path">The file path.</param>
        public IQuantitationResult ReadFromFile(string path)
        {
            return Helper.DeserializeContent(QuantitationSqliteFile.Read(path, Table));
        }

        /// <summary>
        /// Writes a quantitation result file.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="path">The file path.</param>
        public void SaveToFile(IQuantitationResult quantitationResult, string path)
        {
            QuantitationSqliteFile.Save(path, Table, quantitationResult.Name, Helper.SerializeContent(quantitationResult));
        }
    }
}
