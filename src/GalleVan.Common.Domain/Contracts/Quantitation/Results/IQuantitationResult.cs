using System.Collections.Generic;

namespace GalleVan.Common.Domain.Contracts.Quantitation.Results
{
    /// <summary>
    /// A quantitation result with the method files and data files it was computed from.
    /// </summary>
    public interface IQuantitationResult
    {
        /// <summary>
        /// Gets or sets the result name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the result's identifier string, which names the batches of its samples.
        /// </summary>
        string ResultIDString { get; set; }

        /// <summary>
        /// Gets the quantitation method files of the result.
        /// </summary>
        IReadOnlyList<IQuantitationFile> MethodFiles { get; }

        /// <summary>
        /// Gets the sample data files of the result.
        /// </summary>
        IReadOnlyList<IQuantitationFile> DataFiles { get; }

        /// <summary>
        /// Gets the per-sample results, each naming the quantitation method it used.
        /// </summary>
        IReadOnlyList<ISampleQuantitationResult> SampleQuantitationResults { get; }

        /// <summary>
        /// Renames the result.
        /// </summary>
        void UpdateQuantitationResultName(string name);

        /// <summary>
        /// Moves the result to another project.
        /// </summary>
        void UpdateProjectName(string projectName);
    }

    /// <summary>
    /// A file that a quantitation result refers to.
    /// </summary>
    public interface IQuantitationFile
    {
        /// <summary>
        /// Gets or sets the file name or path.
        /// </summary>
        string FileName { get; set; }
    }

    /// <summary>
    /// The result of one sample in a quantitation result.
    /// </summary>
    public interface ISampleQuantitationResult
    {
        /// <summary>
        /// Gets or sets the name of the quantitation method used.
        /// </summary>
        string RefQuantMethodName { get; set; }
    }
}
