using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;

namespace GalleVan.Common.Domain.Quantitation.Results
{
    /// <summary>
    /// A quantitation result; the tables it doesn't model are kept as they were read.
    /// </summary>
    [XmlRoot("QuantitationResult")]
    public class QuantitationResult : IQuantitationResult
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the project of the result.
        /// </summary>
        public string ProjectName { get; set; }

        /// <inheritdoc/>
        public string ResultIDString { get; set; }

        /// <summary>
        /// Gets or sets the quantitation method files.
        /// </summary>
        [XmlArrayItem("MethodFile")]
        public List<QuantitationFile> MethodFiles { get; set; } = new List<QuantitationFile>();

        IReadOnlyList<IQuantitationFile> IQuantitationResult.MethodFiles => MethodFiles;

        /// <summary>
        /// Gets or sets the sample data files.
        /// </summary>
        [XmlArrayItem("DataFile")]
        public List<QuantitationFile> DataFiles { get; set; } = new List<QuantitationFile>();

        IReadOnlyList<IQuantitationFile> IQuantitationResult.DataFiles => DataFiles;

        /// <summary>
        /// Gets or sets the per-sample results.
        /// </summary>
        [XmlArrayItem("SampleQuantitationResult")]
        public List<SampleQuantitationResult> SampleQuantitationResults { get; set; } = new List<SampleQuantitationResult>();

        IReadOnlyList<ISampleQuantitationResult> IQuantitationResult.SampleQuantitationResults => SampleQuantitationResults;

        /// <summary>
        /// Gets or sets the attributes that are not modelled.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] OtherAttributes { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }

        /// <inheritdoc/>
        public void UpdateQuantitationResultName(string name)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public void UpdateProjectName(string projectName)
        {
            ProjectName = projectName;
        }
    }

    /// <summary>
    /// A file that a quantitation result refers to.
    /// </summary>
    public class QuantitationFile : IQuantitationFile
    {
        /// <inheritdoc/>
        [XmlAttribute]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }

    /// <summary>
    /// The result of one sample in a quantitation result.
    /// </summary>
    public class SampleQuantitationResult : ISampleQuantitationResult
    {
        /// <inheritdoc/>
        [XmlAttribute]
        public string RefQuantMethodName { get; set; }

        /// <summary>
        /// Gets or sets the attributes that are not modelled.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] OtherAttributes { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }
}
