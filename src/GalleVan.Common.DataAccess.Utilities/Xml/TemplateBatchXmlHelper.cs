using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads and writes batch templates as XML.
    /// </summary>
    public class TemplateBatchXmlHelper : XmlHelperBase<ITemplateBatch, TemplateBatch>
    {
    }
}
