using System.IO;
using GalleVan.Common.Domain.Acquisition.Utilities;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;

namespace GalleVan.Common.Domain.Quantitation.Results
{
    /// <summary>
    /// Quantitation result helpers.
    /// </summary>
    public static class QuantitationResultUtil
    {
        /// <summary>
        /// Points the result's data files of a run batch, and its identifier string, at the batch's new name.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="runBatch">The run batch, still under its old name.</param>
        /// <param name="batchName">The new batch name.</param>
        public static void UpdateBatchName(IQuantitationResult quantitationResult, IRunBatch runBatch, string batchName)
        {
            if (quantitationResult == null || runBatch == null)
            {
                return;
            }

            var oldBatchName = runBatch.Name;
            foreach (var dataFile in quantitationResult.DataFiles)
            {
                if (FilePathUtility.GetBatchName(dataFile.FileName) == oldBatchName)
                {
                    dataFile.FileName = FilePathUtility.ChangeBatchName(dataFile.FileName, batchName);
                }
            }

            if (!string.IsNullOrEmpty(quantitationResult.ResultIDString) && !string.IsNullOrEmpty(oldBatchName))
            {
                quantitationResult.ResultIDString = quantitationResult.ResultIDString.Replace(oldBatchName, batchName);
            }
        }

        /// <summary>
        /// Points the result's method files and sample results at a quantitation method's new name.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="oldName">The method's old name.</param>
        /// <param name="newName">The method's new name.</param>
        public static void UpdateQuantitationMethodName(IQuantitationResult quantitationResult, string oldName, string newName)
        {
            if (quantitationResult == null)
            {
                return;
            }

            foreach (var methodFile in quantitationResult.MethodFiles)
            {
                if (FilePathUtility.GetSampleName(methodFile.FileName) == oldName)
                {
                    var fileName = methodFile.FileName;
                    var start = fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1;
                    methodFile.FileName = fileName.Substring(0, start) + newName + Path.GetExtension(fileName);
                }
            }

            foreach (var sampleResult in quantitationResult.SampleQuantitationResults)
            {
                if (sampleResult.RefQuantMethodName == oldName)
                {
                    sampleResult.RefQuantMethodName = newName;
                }
            }
        }
    }
}
