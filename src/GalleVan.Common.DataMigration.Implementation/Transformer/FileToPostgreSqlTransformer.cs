/*
 * Reshapes migration records read from a file source into the form a PostgreSQL project
 * destination expects. Transform checks that the source and destination contexts match that pair,
 * then routes by MigrationType to one private method per kind. Each method checks the fields it
 * needs, returns null if any is missing or of the wrong type, stamps the destination project and
 * name onto the content objects, and builds a fresh MigrationDataDictionary. Quantitation results
 * and run batches recurse into the method and sample transforms for their dependents. Samples turn
 * raw byte arrays into ISampleData and ISampleDataHeader domain objects.
 */
using System.Collections.Generic;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Transformer;
using GalleVan.Common.DataMigration.Implementation.Common;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Acquisition.DeviceData;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;
using GalleVan.Common.Domain.Contracts.Acquisition.MsMethod;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Quantitation.Results;

namespace GalleVan.Common.DataMigration.Implementation.Transformer
{
    class FileToPostgreSqlTransformer : TransformerBase
    {
        public FileToPostgreSqlTransformer(SourceContext sourceContext, DestinationContext destinationContext) :
            base(sourceContext, destinationContext)
        {
        }

        /// <summary>
        /// Returns null when the contexts are not a FileProjectSourceContext paired with a
        /// PostgreSqlProjectDestinationContext, and also when the MigrationType has no case below.
        /// Callers cannot tell either case apart from a record whose required fields were missing.
        /// </summary>
        public override IMigrationData Transform(IMigrationData migrationData)
        {
            if (!(SourceContext is FileProjectSourceContext) ||
                !(DestinationContext is PostgreSqlProjectDestinationContext postgreSqlProjectDestinationContext))
                return null;
            // The destination project is read once and passed to every transform, so every output
            // record, including dependents, names the destination project rather than the origin
            // one.
            var destinationProject = postgreSqlProjectDestinationContext.ProjectName;
            switch (migrationData.MigrationType)
            {
                case MigrationType.MsMethod:
                    return TransformMsMethod(migrationData, destinationProject);
                case MigrationType.LcMethod:
                    return TransformLcMethod(migrationData, destinationProject);
                case MigrationType.BatchTemplate:
                    return TransformBatchTemplate(migrationData, destinationProject);
                case MigrationType.QuantitationMethod:
                    return TransformQuantitationMethod(migrationData, destinationProject);
                case MigrationType.QuantitationResult:
                    return TransformQuantitationResult(migrationData, destinationProject);
                case MigrationType.RunBatch:
                    return TransformRunBatch(migrationData, destinationProject);
                // SampleWithRunBatch and Sample take the same path. The output MigrationType is
                // decided inside TransformSampleData from the record's SampleDataType field, not
                // from the incoming type.
                case MigrationType.SampleWithRunBatch:
                    return TransformSampleData(migrationData, destinationProject);
                case MigrationType.Sample:
                    return TransformSampleData(migrationData, destinationProject);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Both the Name string and an IMsMethod content are required, and if either is missing or
        /// of another type the record is dropped as null.
        /// </summary>
        private IMigrationData TransformMsMethod(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.MsMethodContent] is IMsMethod msMethodContent)) return null;
            // Renames the content object itself, not a copy, so the origin record's content
            // carries the same name afterwards.
            msMethodContent.Name = name;
            return new MigrationDataDictionary(MigrationType.MsMethod)
            {
                [ParameterNames.Project] = destinationProject,
                [ParameterNames.Name]    = name,
                [ParameterNames.MsMethodContent] = msMethodContent
            };
        }

        /// <summary>
        /// Same shape as TransformMsMethod, applied to LC methods with ILcMethod content.
        /// </summary>
        private IMigrationData TransformLcMethod(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.LcMethodContent] is ILcMethod lcMethodContent)) return null;
            lcMethodContent.Name = name;
            return new MigrationDataDictionary(MigrationType.LcMethod)
            {
                [ParameterNames.Project] = destinationProject,
                [ParameterNames.Name]    = name,
                [ParameterNames.LcMethodContent] = lcMethodContent
            };
        }

        /// <summary>
        /// Also called for each dependent method of a quantitation result, so any rule added here
        /// applies in both places.
        /// </summary>
        private IMigrationData TransformQuantitationMethod(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.QuantitationMethodContent] is IQuantitationMethod
                quantitationMethodContent)) return null;
            quantitationMethodContent.Name = name;
            return new MigrationDataDictionary(MigrationType.QuantitationMethod)
            {
                [ParameterNames.Project] = destinationProject,
                [ParameterNames.Name]    = name,
                [ParameterNames.QuantitationMethodContent] = quantitationMethodContent
            };
        }

        /// <summary>
        /// Moves a quantitation result to the destination project and renames it in place, then
        /// transforms each dependent method and sample record on its own. A dependent that fails
        /// its own checks is dropped without error: three dependent samples with one lacking a
        /// header give a list of two.
        /// </summary>
        private IMigrationData TransformQuantitationResult(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.QuantitationResultContent] is IQuantitationResult
                quantitationResultContent)) return null;

            quantitationResultContent.UpdateQuantitationResultName(name);
            quantitationResultContent.UpdateProjectName(destinationProject);

            var dependentQuantitationMethods = new List<IMigrationData>();
            // The dependent-methods key is a string literal rather than a ParameterNames member.
            // PostgreSqlToFileTransformer uses the same literal, so the two must change together.
            if (originMigrationData["DependentQuantitationMethodsContent"] is List<IMigrationData>
                dependentQuantitationMethodList)
                foreach (var dependentQuantitationMethod in dependentQuantitationMethodList)
                {
                    var quantitationMethod = TransformQuantitationMethod(dependentQuantitationMethod, destinationProject);
                    if (quantitationMethod != null)
                        dependentQuantitationMethods.Add(quantitationMethod);
                }

            var dependentSampleData = new List<IMigrationData>();
            if (originMigrationData[ParameterNames.DependentSampleDataContent] is List<IMigrationData> dependentSampleDataList)
                foreach (var dependentSample in dependentSampleDataList)
                {
                    var sampleData = TransformSampleData(dependentSample, destinationProject);
                    if (sampleData != null)
                        dependentSampleData.Add(sampleData);
                }

            // Both dependent lists are always written, and each is empty when the origin had none
            // or none survived its transform.
            return new MigrationDataDictionary(MigrationType.QuantitationResult)
            {
                [ParameterNames.Project] = destinationProject,
                [ParameterNames.Name]    = name,
                [ParameterNames.QuantitationResultContent] = quantitationResultContent,
                ["DependentQuantitationMethodsContent"] = dependentQuantitationMethods,
                [ParameterNames.DependentSampleDataContent] = dependentSampleData
            };
        }

        /// <summary>
        /// Template batches follow the same name-and-content check as methods, with ITemplateBatch
        /// content renamed in place.
        /// </summary>
        private IMigrationData TransformBatchTemplate(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.TemplateBatchContent] is ITemplateBatch templateBatchContent))
                return null;
            templateBatchContent.Name = name;
            return new MigrationDataDictionary(MigrationType.BatchTemplate)
            {
                [ParameterNames.Project] = destinationProject,
                [ParameterNames.Name]    = name,
                [ParameterNames.TemplateBatchContent] = templateBatchContent
            };
        }

        private IMigrationData TransformRunBatch(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.Name] is string name)) return null;
            if (!(originMigrationData[ParameterNames.RunBatchContent] is Domain.Contracts.Acquisition.Batch.IRunBatch
                runBatchContent)) return null;

            // The run batch content is moved to the destination project and renamed in place
            // before its dependent samples are transformed.
            runBatchContent.UpdateProjectName(destinationProject);
            runBatchContent.UpdateRunBatchName(name);

            var dependentSampleData = new List<IMigrationData>();
            if (originMigrationData[ParameterNames.DependentSampleDataContent] is List<IMigrationData> dependentSampleDataList)
            {
                foreach (var dependentSample in dependentSampleDataList)
                {
                    var sampleData = TransformSampleData(dependentSample, destinationProject);
                    if (sampleData != null)
                        dependentSampleData.Add(sampleData);
                }
            }

            return new MigrationDataDictionary(MigrationType.RunBatch)
            {
                [ParameterNames.Project] = destinationProject,
                [ParameterNames.Name]    = name,
                [ParameterNames.RunBatchContent] = runBatchContent,
                [ParameterNames.DependentSampleDataContent] = dependentSampleData
            };
        }

        /// <summary>
        /// Converts one sample record. The raw mass-spec bytes and the header content are required.
        /// The run batch and sample names are read with as, so they may be null, and they pass
        /// unchanged into the output and the header.
        /// </summary>
        private IMigrationData TransformSampleData(IMigrationData originMigrationData,
            string destinationProject)
        {
            if (!(originMigrationData[ParameterNames.SampleDataContent] is byte[] sampleDataContent)) return null;
            if (!(originMigrationData[ParameterNames.SampleHeaderContent] is ISampleDataHeaderContent
                sampleHeaderContent)) return null;
            var originRunBatchName = originMigrationData[ParameterNames.RunBatchName] as string;
            var originSampleName = originMigrationData[ParameterNames.SampleName] as string;
            // SampleDataType is optional, and when it is absent the sample is treated as not being
            // a run batch sample.
            var sampleDataType = originMigrationData.ContainsField(ParameterNames.SampleDataType)
                ? originMigrationData[ParameterNames.SampleDataType]
                : null;
            // Compares by text so the field works whether it holds the enum or its name.
            // SampleDataType.RunBatch or "RunBatch" give true, and any other value or null gives
            // false.
            var isRunBatchSample = sampleDataType != null && sampleDataType.ToString() == nameof(SampleDataType.RunBatch);

            // The header content is updated in place before the conversions below. As a result,
            // the header object they receive already carries the destination project and the
            // origin sample name.
            sampleHeaderContent.UpdateProjectName(destinationProject);
            sampleHeaderContent.UpdateSampleName(originSampleName);

            // Run batch samples become Sample records and all others become TuneBatchSample
            // records. The same flag sets AcquisitionType in the converted header.
            var result = new MigrationDataDictionary(isRunBatchSample ? MigrationType.Sample : MigrationType.TuneBatchSample)
            {
                [ParameterNames.Project]          = destinationProject,
                [ParameterNames.RunBatchName]     = originRunBatchName,
                [ParameterNames.SampleName]       = originSampleName,
                [ParameterNames.SampleDataType]   = originMigrationData[ParameterNames.SampleDataType],
                [ParameterNames.SampleDataContent] = ConvertMassSpecDataToSampleData(
                    sampleDataContent, originSampleName, originRunBatchName, destinationProject, sampleHeaderContent),
                [ParameterNames.SampleHeaderContent] = ConvertSampleDataHeaderContentToSampleDataHeader(
                    sampleHeaderContent, originSampleName, originRunBatchName, destinationProject, isRunBatchSample)
            };
            // Handles extra device streams. Each device listed in the header whose name is also a
            // field key in the origin record is converted and stored under that same key. Devices
            // with no such field are skipped, and a field that is not a byte array gives a null
            // entry.
            var deviceDataInformations = sampleHeaderContent.DeviceDataInformations;
            if (deviceDataInformations == null) return result;
            foreach (var deviceDataInformation in deviceDataInformations.DeviceDataInformation)
            {
                if (!originMigrationData.ContainsField(deviceDataInformation.DeviceName)) continue;
                var deviceData = originMigrationData[deviceDataInformation.DeviceName] as byte[];
                result[deviceDataInformation.DeviceName] = ConvertDeviceDataToSampleData(
                    deviceData, originSampleName, destinationProject, deviceDataInformation, sampleHeaderContent);
            }

            return result;
        }

        /// <summary>
        /// Builds the database header around the already updated header content. SampleGuid comes
        /// from the header's SampleItem, and AcquisitionType is RunBatch for run batch samples and
        /// Batch otherwise.
        /// </summary>
        private ISampleDataHeader ConvertSampleDataHeaderContentToSampleDataHeader(ISampleDataHeaderContent sampleDataHeaderContent,
            string originSampleName, string originBatchName, string destinationProjectName, bool isRunBatchSample)
        {
            if (sampleDataHeaderContent == null) return null;
            var uniqueName = UniqueSampleNameUtil.GenerateUniqueName(sampleDataHeaderContent);
            return new SampleDataHeader
            {
                SampleGuid = sampleDataHeaderContent.SampleItem.Guid,
                BatchName  = originBatchName,
                ProjectName = destinationProjectName,
                AcquisitionType = isRunBatchSample ? Domain.Contracts.Acquisition.Enums.AcquisitionType.RunBatch : Domain.Contracts.Acquisition.Enums.AcquisitionType.Batch,
                Name       = originSampleName,
                UniqueName = uniqueName,
                Content   = sampleDataHeaderContent
            };
        }

        /// <summary>
        /// Wraps the mass-spec bytes as the sample's main data, tagged with the MassSpec device
        /// name and the same SampleGuid as the header built from this content. Returns null when
        /// the bytes or the header are null.
        /// </summary>
        private ISampleData ConvertMassSpecDataToSampleData(byte[] massSpecData,
            string originSampleName,
            string originBatchName, string destinationProjectName,
            ISampleDataHeaderContent sampleDataHeaderContent)
        {
            if (massSpecData == null || sampleDataHeaderContent == null) return null;
            var uniqueName = UniqueSampleNameUtil.GenerateUniqueName(sampleDataHeaderContent);
            return new SampleData
            {
                SampleGuid = sampleDataHeaderContent.SampleItem.Guid,
                HeaderName = originSampleName,
                BatchName  = originBatchName,
                Name       = originSampleName,
                ProjectName = destinationProjectName,
                UniqueName = uniqueName,
                DeviceName = SampleDataType.MassSpec.ToString(),
                Content    = massSpecData
            };
        }

        /// <summary>
        /// Wraps one device's bytes. Its batch name comes from the header's BatchItem rather than
        /// the record's run batch name, its names come from UniqueSampleNameUtil with the device
        /// information, and no SampleGuid is set. Returns null when the bytes, the device
        /// information or the header is null.
        /// </summary>
        private ISampleData ConvertDeviceDataToSampleData(byte[] deviceData, string originSampleName,
            string destinationProjectName, IDeviceDataInformation deviceDataInfo,
            ISampleDataHeaderContent sampleDataHeaderContent)
        {
            if (deviceData == null || deviceDataInfo == null || sampleDataHeaderContent == null) return null;
            var sampleName = UniqueSampleNameUtil.GenerateSampleName(sampleDataHeaderContent, deviceDataInfo);
            return new SampleData
            {
                BatchName  = sampleDataHeaderContent.BatchItem.Name,
                Name       = sampleName,
                HeaderName = originSampleName,
                ProjectName = destinationProjectName,
                UniqueName = UniqueSampleNameUtil.GenerateUniqueName(sampleDataHeaderContent, deviceDataInfo),
                DeviceName = deviceDataInfo.DeviceName,
                Content   = deviceData
            };
        }
    }
}
