using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads and writes run batches as XML.
    /// </summary>
    public class RunBatchXmlHelper : XmlHelperBase<IRunBatch, RunBatch>
    {
    }
}
