/*
 * Reshapes records read from a PostgreSQL project into the form a file destination expects, mostly
 * by passing data through. Transform checks the context pair and routes by MigrationType. Methods
 * and batch templates are returned as the same object, while quantitation results and run batches
 * are rebuilt with their dependent samples sent through TransformSampleData. Sample records keep
 * their raw bytes and device data, but the database header is unwrapped back to its header
 * content. Project names are carried over from the origin record, not replaced.
 */
using System.Collections.Generic;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Transformer;
using GalleVan.Common.DataMigration.Implementation.Common;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;

namespace GalleVan.Common.DataMigration.Implementation.Transformer
{
    class PostgreSqlToFileTransformer : TransformerBase
    {
        public PostgreSqlToFileTransformer(SourceContext sourceContext, DestinationContext destinationContext)
            : base(sourceContext, destinationContext)
        {
        }

        /// <summary>
        /// Returns null when the contexts are not a PostgreSqlProjectSourceContext with a
        /// FileProjectDestinationContext, or when the MigrationType has no case below.
        /// </summary>
        public override IMigrationData Transform(IMigrationData migrationData)
        {
            if (!(SourceContext is PostgreSqlProjectSourceContext
                  && DestinationContext is FileProjectDestinationContext))
                return null;

            switch (migrationData.MigrationType)
            {
                // These four kinds need no reshaping, so the incoming record itself is returned
                // rather than a copy.
                case MigrationType.LcMethod:
                case MigrationType.MsMethod:
                case MigrationType.BatchTemplate:
                case MigrationType.QuantitationMethod:
                    return migrationData;
                case MigrationType.QuantitationResult:
                    return TransformQuantitationResult(migrationData);
                case MigrationType.RunBatch:
                    return TransformRunBatch(migrationData);
                case MigrationType.SampleWithRunBatch:
                    // Both sample kinds share one path, and the output type is chosen from the
                    // header's AcquisitionType rather than from the incoming type.
                    return TransformSampleData(migrationData);
                case MigrationType.Sample:
                    return TransformSampleData(migrationData);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Requires a Name string and IQuantitationResult content, and returns null otherwise.
        /// Unlike the file-to-database direction, dependent quantitation methods are passed on
        /// untouched under the same literal key. Only dependent samples are transformed, and
        /// samples that fail their checks are dropped.
        /// </summary>
        private IMigrationData TransformQuantitationResult(IMigrationData originMigrationData)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.QuantitationResultContent] is IQuantitationResult
                quantitationResultContent)) return null;

            var dependentSampleData = new List<IMigrationData>();
            if (originMigrationData[ParameterNames.DependentSampleDataContent] is List<IMigrationData> dependentSampleDataList)
            {
                foreach (var dependentSample in dependentSampleDataList)
                {
                    var sampleData = TransformSampleData(dependentSample);
                    if (sampleData != null)
                        dependentSampleData.Add(sampleData);
                }
            }

            return new MigrationDataDictionary(MigrationType.QuantitationResult)
            {
                [ParameterNames.Project] = originMigrationData[ParameterNames.Project],
                [ParameterNames.Name]    = name,
                [ParameterNames.QuantitationResultContent] = quantitationResultContent,
                ["DependentQuantitationMethodsContent"] =
                    originMigrationData["DependentQuantitationMethodsContent"],
                [ParameterNames.DependentSampleDataContent] = dependentSampleData
            };
        }

        /// <summary>
        /// Keeps the run batch content and the origin project as they are and rebuilds the
        /// dependent sample list. Samples that fail TransformSampleData are left out, so the list
        /// can be shorter than the origin's.
        /// </summary>
        private IMigrationData TransformRunBatch(IMigrationData originMigrationData)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.RunBatchContent] is Domain.Contracts.Acquisition.Batch.IRunBatch
                runBatchContent)) return null;

            var dependentSampleData = new List<IMigrationData>();
            if (originMigrationData[ParameterNames.DependentSampleDataContent] is List<IMigrationData> dependentSampleDataList)
            {
                foreach (var dependentSample in dependentSampleDataList)
                {
                    var sampleData = TransformSampleData(dependentSample);
                    if (sampleData != null)
                        dependentSampleData.Add(sampleData);
                }
            }

            return new MigrationDataDictionary(MigrationType.RunBatch)
            {
                [ParameterNames.Project] = originMigrationData[ParameterNames.Project],
                [ParameterNames.Name]    = name,
                [ParameterNames.RunBatchContent] = runBatchContent,
                [ParameterNames.DependentSampleDataContent] = dependentSampleData
            };
        }

        /// <summary>
        /// Checks only that the data and header fields exist, not their types. The header is read
        /// with as, so a value of another type becomes a null header here and a null
        /// SampleHeaderContent in the output.
        /// </summary>
        private IMigrationData TransformSampleData(IMigrationData originMigrationData)
        {
            if (!(originMigrationData.ContainsField(ParameterNames.SampleDataContent)
                  && originMigrationData.ContainsField(ParameterNames.SampleHeaderContent)))
                return null;

            var sampleHeader = originMigrationData[ParameterNames.SampleHeaderContent] as ISampleDataHeader;
            var originSampleName = originMigrationData[ParameterNames.SampleName] as string;

            // Batch headers yield Sample records, and any other acquisition type, or no header at
            // all, yields SampleWithRunBatch. For example, a header with AcquisitionType.RunBatch
            // gives SampleWithRunBatch.
            var result = new MigrationDataDictionary(sampleHeader?.AcquisitionType ==
                                                            Domain.Contracts.Acquisition.Enums.AcquisitionType.Batch ?
                                                            MigrationType.Sample : MigrationType.SampleWithRunBatch)
            {
                [ParameterNames.Project]          = originMigrationData[ParameterNames.Project],
                [ParameterNames.RunBatchName]     = originMigrationData[ParameterNames.RunBatchName],
                [ParameterNames.SampleName]       = originSampleName,
                [ParameterNames.SampleDataType]   = originMigrationData[ParameterNames.SampleDataType],
                [ParameterNames.SampleDataContent] = originMigrationData[ParameterNames.SampleDataContent],
                [ParameterNames.SampleHeaderContent] = ConvertSampleDataHeaderToSampleDataHeaderContent(sampleHeader)
            };

            // Device streams listed in the header content are copied unchanged under their device
            // name keys. Devices without a field in the origin record are skipped, and a missing
            // header or content skips the loop entirely.
            var deviceDataInformations = sampleHeader?.Content?.DeviceDataInformations;
            if (deviceDataInformations == null) return result;
            foreach (var deviceDataInformation in deviceDataInformations.DeviceDataInformation)
            {
                if (!originMigrationData.ContainsField(deviceDataInformation.DeviceName)) continue;
                result[deviceDataInformation.DeviceName] = originMigrationData[deviceDataInformation.DeviceName];
            }

            return result;
        }

        /// <summary>
        /// Returns the content object the header wraps, or null for a null header.
        /// </summary>
        private ISampleDataHeaderContent ConvertSampleDataHeaderToSampleDataHeaderContent(ISampleDataHeader sampleDataHeader)
        {
            if (sampleDataHeader == null) return null;
            return sampleDataHeader.Content;
        }
    }
}
