using GalleVan.Common.Domain.Acquisition.Methods;
using GalleVan.Common.Domain.Contracts.Acquisition.MsMethod;

namespace GalleVan.Common.DataAccess.Utilities.Xml
{
    /// <summary>
    /// Reads and writes MS methods as XML.
    /// </summary>
    public class MsMethodXmlHelper : XmlHelperBase<IMsMethod, MsMethod>
    {
    }
}
