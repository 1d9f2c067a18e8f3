using GalleVan.Common.Domain.Acquisition.Methods;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads and writes LC methods as XML.
    /// </summary>
    public class LcMethodXmlHelper : XmlHelperBase<ILcMethod, LcMethod>
    {
    }
}
