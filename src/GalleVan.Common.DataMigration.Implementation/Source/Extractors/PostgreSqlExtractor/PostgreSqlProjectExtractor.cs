using log4net;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Source;
using GalleVan.Common.DataMigration.Contracts.Source.Extractors;
using GalleVan.Common.DataMigration.Implementation.Common;
using GalleVan.Common.DataMigration.Implementation.Properties;
using GalleVan.Common.Domain.Acquisition.Utilities;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;
using GalleVan.Common.Domain.Contracts.Acquisition.MsMethod;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Contracts.SmartQueue;
using GalleVan.Common.DataAccess.Utilities.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GalleVan.Common.DataMigration.Implementation.Source.Extractors.PostgreSqlExtractor
{
    /// <summary>
    /// Pulls project items (methods, batches, quantitation results, samples) out of the PostgreSQL
    /// store through the DAO classes and packs each one into a MigrationDataDictionary. Each
    /// instance remembers which names it has already extracted, so it is meant to serve one
    /// migration run.
    /// </summary>
    public class PostgreSqlProjectExtractor : ExtractorBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _disposed;

        /// <summary>
        /// Names already extracted by this instance. A name is added only after its content was
        /// read, so a failed item can be requested again later. A repeat request for a recorded
        /// name returns null and adds no error.
        /// </summary>
        private readonly List<string> _migratedLcMethodItems = new List<string>();
        private readonly List<string> _migratedMsMethodItems = new List<string>();
        private readonly List<string> _migratedQuantitationMethodItems = new List<string>();
        private readonly List<string> _migratedQuantitationResultItems = new List<string>();
        private readonly List<string> _migratedTemplateBatchItems = new List<string>();
        private readonly List<string> _migratedRunBatchItems = new List<string>();
        /// <summary>
        /// Holds two kinds of key: "project&amp;batch&amp;sample" from the three-part lookup and
        /// the plain unique name from the standalone sample path. The two forms never match each
        /// other, so a sample pulled in through a batch or result can still be extracted again on
        /// its own.
        /// </summary>
        private readonly List<string> _migratedSampleItems = new List<string>();

        public PostgreSqlProjectExtractor(IProjectMigrationSource migrationSource) : base(migrationSource)
        {
            // The extractor creates and owns this context, and Dispose releases it. Every DAO call
            // in this class goes through its Connection.
            DbContext = new DbContext();
            RunBatchXmlHelper = new RunBatchXmlHelper();
        }

        protected IDbContext DbContext { get; }

        /// <summary>
        /// Every extract path dereferences this without a null check. MigrationSource must
        /// therefore be an IProjectMigrationSource, or extraction throws a NullReferenceException.
        /// </summary>
        protected IProjectMigrationSource ProjectMigrationSource => MigrationSource as IProjectMigrationSource;

        /// <summary>
        /// Returns null for unknown types, for items already extracted and for failures. Callers
        /// must read migrationResult.Errors to tell these cases apart. Sample and SignalData share
        /// one path and are looked up by the locator as a unique sample name.
        /// </summary>
        public override IMigrationData Extract(MigrationInputItem input, IMigrationResult migrationResult)
        {
            var itemLocator = input.ItemLocator;

            switch (input.MigrationType)
            {
                case MigrationType.MsMethod:
                    return ExtractMsMethod(itemLocator, migrationResult);
                case MigrationType.LcMethod:
                    return ExtractLcMethod(itemLocator, migrationResult);
                case MigrationType.BatchTemplate:
                    return ExtractTemplateBatch(itemLocator, migrationResult);
                case MigrationType.QuantitationMethod:
                    return ExtractQuantitationMethod(itemLocator, migrationResult);
                case MigrationType.QuantitationResult:
                    return ExtractQuantitationResult(itemLocator, migrationResult);
                case MigrationType.RunBatch:
                    return ExtractRunBatch(itemLocator, migrationResult);
                case MigrationType.Sample:
                case MigrationType.SignalData:
                    return ExtractSampleData(itemLocator, migrationResult);
                default:
                    return null;
            }
        }

        #region Lc Method

        private IMigrationData ExtractLcMethod(string lcMethodName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateLcMethodExtractParameter(projectName, lcMethodName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractLcMethodFromName(projectName, lcMethodName, migrationResult);
        }

        private IMigrationResult ValidateLcMethodExtractParameter(string projectName, string lcMethodName)
        {
            var validateResult = new MigrationResult(lcMethodName);

            // None of these checks return early. All three always run, so one result can carry
            // several errors, and the DAO existence check still runs when a name is empty.
            if (string.IsNullOrEmpty(projectName))
                validateResult.Errors.Add(Tuple.Create("LcMethod", "ExtractFailed",
                    Resources.PostgresqlLcMethodProjectShouldNotBeNull));

            if (string.IsNullOrEmpty(lcMethodName))
                validateResult.Errors.Add(Tuple.Create("LcMethod", "ExtractFailed",
                    Resources.PostgresqlLcMethodNameShouldNotBeNull));

            if (!LcMethodDao.Exist(DbContext.Connection, projectName, lcMethodName))
                validateResult.Errors.Add(Tuple.Create("LcMethod", "ExtractFailed",
                                                       string.Format(Resources.PostgresqlLcMethodNotExist, lcMethodName,
                                                                     projectName)));

            return validateResult;
        }

        private IMigrationData ExtractLcMethodFromName(string projectName, string lcMethodName,
            IMigrationResult migrationResult)
        {
            // A duplicate request is skipped quietly, with no entry in migrationResult.
            if (_migratedLcMethodItems.Contains(lcMethodName))
                return null;

            try
            {
                var lcMethodContent = LcMethodDao.Get(DbContext.Connection, projectName, lcMethodName);
                // Recorded only after Get returned. If Get throws, the name stays unrecorded and
                // the item can be retried.
                _migratedLcMethodItems.Add(lcMethodName);
                return new MigrationDataDictionary(MigrationType.LcMethod)
                {
                    ["Project"] = projectName,
                    ["Name"] = lcMethodName,
                    ["LcMethodContent"] = lcMethodContent
                };
            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("LcMethod", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlLcMethodExtractError,
                                                                      lcMethodName, projectName)));
                // The exception itself goes only to the Info log. The error tuple carries just the
                // resource text with the method and project names.
                Log.Info("Extract Failed : Lc Method Name " + lcMethodName);
                Log.Info(exception.Message);
            }

            return null;
        }

        #endregion Lc Method

        #region Ms Method

        private IMigrationData ExtractMsMethod(string msMethodName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateMsMethodExtractParameter(projectName, msMethodName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractMsMethodFromName(projectName, msMethodName, migrationResult);
        }

        private IMigrationResult ValidateMsMethodExtractParameter(string projectName, string msMethodName)
        {
            var validateResult = new MigrationResult(msMethodName);

            if (string.IsNullOrEmpty(projectName))
                validateResult.Errors.Add(Tuple.Create("MsMethod", "ExtractFailed",
                    Resources.PostgresqlMsMethodProjectShouldNotBeNull));

            if (string.IsNullOrEmpty(msMethodName))
                validateResult.Errors.Add(Tuple.Create("MsMethod", "ExtractFailed",
                    Resources.PostgresqlMsMethodNameShouldNotBeNull));

            if (!MsMethodDao.Exist(DbContext.Connection, projectName, msMethodName))
                validateResult.Errors.Add(Tuple.Create("MsMethod", "ExtractFailed",
                                                       string.Format(Resources.PostgresqlMsMethodNotExist, msMethodName,
                                                                     projectName)));

            return validateResult;
        }

        private IMigrationData ExtractMsMethodFromName(string projectName, string msMethodName,
            IMigrationResult migrationResult)
        {
            if (_migratedMsMethodItems.Contains(msMethodName))
                return null;

            try
            {
                var msMethodContent = MsMethodDao.Get(DbContext.Connection, projectName, msMethodName);
                _migratedMsMethodItems.Add(msMethodName);
                return new MigrationDataDictionary(MigrationType.MsMethod)
                {
                    ["Project"] = projectName,
                    ["Name"] = msMethodName,
                    ["MsMethodContent"] = msMethodContent
                };

            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("MsMethod", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlMsMethodExtractError,
                                                                      msMethodName,
                                                                      projectName)));
                Log.Info("Extract Failed : Ms Method Name " + msMethodName);
                Log.Info(exception.Message);
            }

            return null;
        }

        #endregion Ms Method

        #region Quantitation Method

        private IMigrationData ExtractQuantitationMethod(string quantitationMethodName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateQuantitationMethodExtractParameter(projectName, quantitationMethodName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractQuantitationMethodFromName(projectName, quantitationMethodName, migrationResult);
        }

        private IMigrationResult ValidateQuantitationMethodExtractParameter(string projectName, string quantitationMethodName)
        {
            var validateResult = new MigrationResult(quantitationMethodName);

            if (string.IsNullOrEmpty(projectName))
                validateResult.Errors.Add(Tuple.Create("QuantitationMethod", "ExtractFailed",
                    Resources.PostgresqlQuantitationMethodProjectShouldNotBeNull));

            if (string.IsNullOrEmpty(quantitationMethodName))
                validateResult.Errors.Add(Tuple.Create("QuantitationMethod", "ExtractFailed",
                    Resources.PostgresqlQuantitationMethodNameShouldNotBeNull));

            if (!QuantitationMethodDao.Exist(DbContext.Connection, projectName, quantitationMethodName))
                validateResult.Errors.Add(Tuple.Create("QuantitationMethod", "ExtractFailed",
                                                       string.Format(Resources.PostgresqlQuantitationMethodNotExist, quantitationMethodName,
                                                                     projectName)));

            return validateResult;
        }

        private IMigrationData ExtractQuantitationMethodFromName(string projectName, string quantitationMethodName,
            IMigrationResult migrationResult, bool forceExtract = false)
        {
            // forceExtract skips the duplicate check so that a quantitation result always carries
            // its dependent methods, even when those methods were already extracted on their own.
            // The name is still added again below, so the list can hold duplicates. Contains is
            // unaffected by that.
            if (!forceExtract && _migratedQuantitationMethodItems.Contains(quantitationMethodName))
                return null;

            try
            {
                var quantitationMethodContent = QuantitationMethodDao.Get(DbContext.Connection, projectName, quantitationMethodName);
                _migratedQuantitationMethodItems.Add(quantitationMethodName);
                return new MigrationDataDictionary(MigrationType.QuantitationMethod)
                {
                    ["Project"] = projectName,
                    ["Name"] = quantitationMethodName,
                    ["QuantitationMethodContent"] = quantitationMethodContent
                };
            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("QuantitationMethod", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlQuantitationMethodExtractError,
                                                                      quantitationMethodName,
                                                                      projectName)));
                Log.Info("Extract Failed : Quantitation Method Name " + quantitationMethodName);
                Log.Info(exception.Message);
            }

            return null;
        }
        #endregion Quantitation Method

        #region Quantitation Result

        private IMigrationData ExtractQuantitationResult(string quantitationResultName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateQuantitationResultExtractParameter(projectName, quantitationResultName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractQuantitationResultFromName(projectName, quantitationResultName, migrationResult);
        }

        private IMigrationResult ValidateQuantitationResultExtractParameter(string projectName, string quantitationResultName)
        {
            var validateResult = new MigrationResult(quantitationResultName);

            if (string.IsNullOrEmpty(projectName))
                validateResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                    Resources.PostgresqlQuantitationResultProjectShouldNotBeNull));

            if (string.IsNullOrEmpty(quantitationResultName))
                validateResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                    Resources.PostgresqlQuantitationResultNameShouldNotBeNull));

            if (!QuantitationResultDao.Exist(DbContext.Connection, projectName, quantitationResultName))
                validateResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                                                       string.Format(Resources.PostgresqlQuantitationResultNotExist, quantitationResultName,
                                                                     projectName)));

            return validateResult;
        }

        private IMigrationData ExtractQuantitationResultFromName(string projectName, string quantitationResultName,
            IMigrationResult migrationResult)
        {
            if (_migratedQuantitationResultItems.Contains(quantitationResultName))
                return null;

            try
            {
                var quantitationResultContent = QuantitationResultDao.Get(DbContext.Connection, projectName, quantitationResultName);

                // Dependencies are gathered before the result is marked as extracted. They record
                // their own failures in migrationResult and are left out of the lists. The result
                // itself is still returned even if some of its dependencies are missing.
                var quantitationMethodDependentMigrationData = ExtractQuantitationMethodFromQuantitationResult(projectName, quantitationResultName, quantitationResultContent, migrationResult);
                var sampleDataDependentMigrationData = ExtractSampleDataFromQuantitationResult(projectName, quantitationResultName, quantitationResultContent, migrationResult);

                // Reached only when Get and both dependency passes finished without an exception.
                _migratedQuantitationResultItems.Add(quantitationResultName);
                return new MigrationDataDictionary(MigrationType.QuantitationResult)
                {
                    ["Project"] = projectName,
                    ["Name"] = quantitationResultName,
                    ["QuantitationResultContent"] = quantitationResultContent,
                    ["DependentQuantitationMethodsContent"] = quantitationMethodDependentMigrationData,
                    ["DependentSampleDataContent"] = sampleDataDependentMigrationData
                };
            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlQuantitationResultExtractError,
                                                                      quantitationResultName,
                                                                      projectName)));
                Log.Info("Extract Failed : Quantitation Result Name " + quantitationResultName);
                Log.Info(exception.Message);
            }

            return null;
        }

        private List<IMigrationData> ExtractQuantitationMethodFromQuantitationResult(
            string projectName, string quantitationResultName, IQuantitationResult quantitationResult,
            IMigrationResult migrationResult)
        {
            var result = new List<IMigrationData>();
            
            // Each method is identified by its file name with the extension stripped. For example,
            // "Methods\Assay1.xml" gives "Assay1".
            foreach (var quantitationMethodFile in quantitationResult.MethodFiles)
            {
                var quantitationMethodName = Path.GetFileNameWithoutExtension(quantitationMethodFile.FileName);
                // The detailed validation errors are discarded here. One dependent-method error
                // that names the result is reported in their place.
                if (ValidateQuantitationMethodExtractParameter(projectName, quantitationMethodName).HasErrors)
                {
                    migrationResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                                                            string.Format(Resources.PostgresqlQuantitationResultDependentQuantitationMethodExtractError,
                                                                        quantitationMethodName,
                                                                        projectName,
                                                                        quantitationResultName)));
                    continue;
                }

                var quantitationMethodMigrationData = ExtractQuantitationMethodFromName(projectName, quantitationMethodName, migrationResult, forceExtract: true);

                // With forceExtract set, null here means only that Get failed, and that error was
                // already recorded.
                if (quantitationMethodMigrationData != null)
                    result.Add(quantitationMethodMigrationData);
            }

            return result;
        }

        private List<IMigrationData> ExtractSampleDataFromQuantitationResult(string projectName, string quantitationResultName, IQuantitationResult quantitationResult,
            IMigrationResult migrationResult)
        {
            var result = new List<IMigrationData>();

            foreach (var quantitationResultDataFile in quantitationResult.DataFiles)
            {
                var dependentSampleUniqueName = quantitationResultDataFile.FileName;
                // An entry with no file name cannot be resolved to a sample. It is reported
                // against the result and skipped.
                if (string.IsNullOrEmpty(dependentSampleUniqueName))
                {
                    migrationResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                                                            string.Format(Resources.PostgresqlQuantitationResultDependentSampleIsEmpty,
                                                                        quantitationResultName)));
                    continue;
                }

                // Both the sample name and its run batch name come from the same data file name.
                // The three-part lookup below needs both.
                var dependentSampleName = FilePathUtility.GetSampleName(dependentSampleUniqueName);
                var dependentSampleRunBatchName = FilePathUtility.GetBatchName(dependentSampleUniqueName);
                if (ValidateSampleExtractParameter(projectName, dependentSampleRunBatchName, dependentSampleName).HasErrors)
                {
                    migrationResult.Errors.Add(Tuple.Create("QuantitationResult", "ExtractFailed",
                                                            string.Format(Resources.PostgresqlQuantitationResultDependentSampleExtractError,
                                                                        dependentSampleName,
                                                                        projectName,
                                                                        quantitationResultName)));
                    continue;
                }

                // Forced so the result always carries its samples, even those extracted earlier
                // through a run batch.
                var sampleDataMigrationData = ExtractSampleDataFromName(projectName, dependentSampleRunBatchName, dependentSampleName, migrationResult, forceExtract: true);

                // ExtractSampleDataFromName returns a non-null dictionary even when its main read
                // failed. Such a partly filled dictionary is still added here.
                if (sampleDataMigrationData != null)
                    result.Add(sampleDataMigrationData);
            }

            return result;
        }

        #endregion Quantitation Result

        #region Template Batch

        private IMigrationData ExtractTemplateBatch(string templateBatchName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateTemplateBatchExtractParameter(projectName, templateBatchName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractTemplateBatchFromName(projectName, templateBatchName, migrationResult);
        }

        private IMigrationResult ValidateTemplateBatchExtractParameter(string projectName, string templateBatchName)
        {
            var validateResult = new MigrationResult(templateBatchName);

            if (string.IsNullOrEmpty(projectName))
                validateResult.Errors.Add(Tuple.Create("BatchTemplate", "ExtractFailed",
                    Resources.PostgresqlBatchTemplateProjectShouldNotBeNull));

            if (string.IsNullOrEmpty(templateBatchName))
                validateResult.Errors.Add(Tuple.Create("BatchTemplate", "ExtractFailed",
                    Resources.PostgresqlBatchTemplateNameShouldNotBeNull));

            if (!TemplateBatchDao.Exist(DbContext.Connection, projectName, templateBatchName))
                validateResult.Errors.Add(Tuple.Create("BatchTemplate", "ExtractFailed",
                                                       string.Format(Resources.PostgresqlBatchTemplateNotExist, templateBatchName,
                                                                     projectName)));

            return validateResult;
        }

        private IMigrationData ExtractTemplateBatchFromName(string projectName, string templateBatchName,
            IMigrationResult migrationResult)
        {
            if (_migratedTemplateBatchItems.Contains(templateBatchName))
                return null;

            try
            {
                var templateBatchContent = TemplateBatchDao.Get(DbContext.Connection, projectName, templateBatchName);
                _migratedTemplateBatchItems.Add(templateBatchName);
                return new MigrationDataDictionary(MigrationType.BatchTemplate)
                {
                    ["Project"] = projectName,
                    ["Name"] = templateBatchName,
                    ["TemplateBatchContent"] = templateBatchContent
                };

            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("BatchTemplate", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlBatchTemplateExtractError,
                                                                      templateBatchName,
                                                                      projectName)));
                Log.Info("Extract Failed : Template Batch Name " + templateBatchName);
                Log.Info(exception.Message);
            }

            return null;
        }

        #endregion Template Batch

        #region Run Batch

        private RunBatchXmlHelper RunBatchXmlHelper { get; }

        private IMigrationData ExtractRunBatch(string runBatchName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateRunBatchExtractParameter(projectName, runBatchName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractRunBatchFromName(projectName, runBatchName, migrationResult);
        }

        private IMigrationResult ValidateRunBatchExtractParameter(string projectName, string runBatchName)
        {
            var validateResult = new MigrationResult(runBatchName);

            if (string.IsNullOrEmpty(projectName))
                validateResult.Errors.Add(Tuple.Create("RunBatch", "ExtractFailed",
                    Resources.PostgresqlRunBatchProjectShouldNotBeNull));

            if (string.IsNullOrEmpty(runBatchName))
                validateResult.Errors.Add(Tuple.Create("RunBatch", "ExtractFailed",
                    Resources.PostgresqlRunBatchNameShouldNotBeNull));

            if (!RunBatchDao.Exist(DbContext.Connection, projectName, runBatchName))
                validateResult.Errors.Add(Tuple.Create("RunBatch", "ExtractFailed",
                                                       string.Format(Resources.PostgresqlRunBatchNotExist, runBatchName,
                                                                     projectName)));

            return validateResult;
        }

        private IMigrationData ExtractRunBatchFromName(string projectName, string runBatchName,
            IMigrationResult migrationResult)
        {
            if (_migratedRunBatchItems.Contains(runBatchName))
                return null;

            try
            {
                // Deserialize runs inside the try, so malformed batch XML is reported as a run
                // batch extraction error like any DAO failure.
                var runBatchXml = RunBatchDao.GetRunBatchContent(DbContext.Connection, projectName, runBatchName);
                var runBatchContent = RunBatchXmlHelper.Deserialize(runBatchXml);

                // Samples are read before the batch is recorded. A batch is marked extracted even
                // when some of its samples failed.
                var dependentMigrationData = ExtractSampleDataFromRunBatch(projectName, runBatchName, runBatchContent, migrationResult);

                _migratedRunBatchItems.Add(runBatchName);
                return new MigrationDataDictionary(MigrationType.RunBatch)
                {
                    ["Project"] = projectName,
                    ["Name"] = runBatchName,
                    ["RunBatchContent"] = runBatchContent,
                    ["DependentSampleDataContent"] = dependentMigrationData
                };
            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("RunBatch", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlRunBatchExtractError,
                                                                      runBatchName,
                                                                      projectName)));
                Log.Info("Extract Failed : Run Batch Name " + runBatchName);
                Log.Info(exception.Message);
            }

            return null;
        }

        private List<IMigrationData> ExtractSampleDataFromRunBatch(string projectName, string runBatchName, IRunBatch runBatch,
            IMigrationResult migrationResult)
        {
            var result = new List<IMigrationData>();

            foreach (var queueSampleItem in runBatch.QueueSampleItems)
            {
                // Only the sample name is taken from the data file path. The batch name used for
                // the lookup is always this run batch, unlike the quantitation result path, which
                // also takes the batch from the file name.
                var dependentSampleUniqueName = queueSampleItem.WritableQueueSampleItem.SampleItem.DataFilePath;
                var dependentSampleName = FilePathUtility.GetSampleName(dependentSampleUniqueName);
                if (ValidateSampleExtractParameter(projectName, runBatchName, dependentSampleName).HasErrors)
                {
                    migrationResult.Errors.Add(Tuple.Create("RunBatch", "ExtractFailed",
                                                            string.Format(Resources.PostgresqlRunBatchDependentSampleExtractError,
                                                                        dependentSampleName,
                                                                        projectName,
                                                                        runBatchName)));
                    continue;
                }

                var sampleDataMigrationData = ExtractSampleDataFromName(projectName, runBatchName, dependentSampleName, migrationResult, forceExtract: true);

                if (sampleDataMigrationData != null)
                    result.Add(sampleDataMigrationData);
            }

            return result;
        }

        #endregion Run Batch

        #region Sample

        /// <summary>
        /// The locator is treated as a unique sample name, which selects the two-argument validate
        /// and extract overloads.
        /// </summary>
        private IMigrationData ExtractSampleData(string sampleName, IMigrationResult migrationResult)
        {
            var projectName = ProjectMigrationSource.ProjectSourceContext.ProjectName;

            var validateResult = ValidateSampleExtractParameter(projectName, sampleName);
            if (validateResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validateResult.Errors);
                return null;
            }

            return ExtractSampleDataFromName(projectName, sampleName, migrationResult);
        }

        /// <summary>
        /// Unlike the other validators, this one stops at the first failure, so at most one error
        /// is returned. The header must exist before the data is checked.
        /// </summary>
        private IMigrationResult ValidateSampleExtractParameter(string projectName, string batchName, string sampleName)
        {
            var validateResult = new MigrationResult(sampleName);

            if (string.IsNullOrEmpty(projectName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", Resources.PostgresqlSampleProjectShouldNotBeNull));
                return validateResult;
            }

            if (string.IsNullOrEmpty(sampleName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", Resources.PostgresqlSampleNameShouldNotBeNull));
                return validateResult;
            }

            // Both the header and the data row must exist. The extract below reads both and would
            // otherwise fail partway.
            if (!SampleDataHeaderDao.Exist(DbContext.Connection, projectName, batchName, sampleName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", string.Format(Resources.PostgresqlSampleDataHeaderNotExist, sampleName, projectName)));
                return validateResult;
            }

            if (!SampleDataDao.Exist(DbContext.Connection, projectName, batchName, sampleName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", string.Format(Resources.PostgresqlSampleDataNotExist, sampleName, projectName)));
                return validateResult;
            }

            return validateResult;
        }

        /// <summary>
        /// The lookups below use only the unique name. projectName is checked for emptiness and
        /// appears only in messages.
        /// </summary>
        private IMigrationResult ValidateSampleExtractParameter(string projectName, string uniqueSampleName)
        {
            var validateResult = new MigrationResult(uniqueSampleName);

            if (string.IsNullOrEmpty(projectName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", Resources.PostgresqlSampleProjectShouldNotBeNull));
                return validateResult;
            }

            if (string.IsNullOrEmpty(uniqueSampleName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", Resources.PostgresqlSampleNameShouldNotBeNull));
                return validateResult;
            }

            if (!SampleDataHeaderDao.Exist(DbContext.Connection, uniqueSampleName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", string.Format(Resources.PostgresqlSampleDataHeaderNotExist, uniqueSampleName, projectName)));
                return validateResult;
            }

            if (!SampleDataDao.Exist(DbContext.Connection, uniqueSampleName))
            {
                validateResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed", string.Format(Resources.PostgresqlSampleDataNotExist, uniqueSampleName, projectName)));
                return validateResult;
            }

            return validateResult;
        }

        private IMigrationData ExtractSampleDataFromName(string projectName, string batchName, string sampleName, IMigrationResult migrationResult, bool forceExtract = false)
        {
            // Dedup key for the three-part lookup. For example, project "P1", batch "B1" and
            // sample "S1" give "P1&B1&S1".
            var migratedSampleUniqueName = projectName + "&" + batchName + "&" + sampleName;
            
            if (!forceExtract && _migratedSampleItems.Contains(migratedSampleUniqueName))
                return null;

            // Created before the try because the catch returns it. On failure the caller gets a
            // non-null dictionary holding whatever keys were set before the exception, rather than
            // null. The sample is not recorded as extracted in that case.
            var migrationData = new MigrationDataDictionary(MigrationType.Sample);
            
            try
            {
                var sampleDataContent = SampleDataDao.Get(DbContext.Connection, projectName, batchName, sampleName);
                var sampleHeader = SampleDataHeaderDao.Get(DbContext.Connection, projectName, batchName, sampleName);

                // Taken from the source context, not the parameter. Every caller passes that same
                // value.
                migrationData["Project"] = ProjectMigrationSource.ProjectSourceContext.ProjectName;
                // The batch name stored is the one in the header, not the batchName that was used
                // for the lookup.
                migrationData["RunBatchName"] = sampleHeader.BatchName;
                migrationData["SampleName"] = sampleName;
                migrationData["SampleDataContent"] = sampleDataContent;
                migrationData["SampleHeaderContent"] = sampleHeader;
                
                // Diagnostics acquisitions are tagged "TuningRun". Every other acquisition type is
                // tagged "RunBatch".
                var isDiagnosticsSample = sampleHeader.AcquisitionType == AcquisitionType.Diagnostics;
                migrationData["SampleDataType"] = isDiagnosticsSample ? "TuningRun" : "RunBatch";
            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlSampleDataExtractError,
                                                                      sampleName,
                                                                      projectName)));
                Log.Info("Extract Failed : Sample Name " + sampleName);
                Log.Info(exception.Message);

                return migrationData;
            }

            // With no device list the sample is complete with its main data and header alone.
            var deviceDataInformations = (migrationData["SampleHeaderContent"] as ISampleDataHeader)?.Content?.DeviceDataInformations.DeviceDataInformation;
            if (deviceDataInformations == null)
            {
                _migratedSampleItems.Add(migratedSampleUniqueName);
                return migrationData;
            }

            foreach (var deviceDataInformation in deviceDataInformations)
            {
                // Device data is stored under the sample name plus file index. For example, sample
                // "S1" with FileIndex 2 gives "S1_2".
                var deviceDataName = GetDeviceDataName(deviceDataInformation, sampleName);
                try
                {
                    if (SampleDataDao.Exist(DbContext.Connection, deviceDataName))
                    {
                        // Each device's data is stored under that device's DeviceName as the key.
                        migrationData[deviceDataInformation.DeviceName] = SampleDataDao.Get(DbContext.Connection, deviceDataName);
                    }
                    else
                    {
                        // Missing device data is reported, but it does not stop the remaining
                        // devices or the sample.
                        migrationResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed",
                                                                string.Format(Resources.PostgresqlDeviceDataNotExist,
                                                                              deviceDataName,
                                                                              deviceDataInformation.DeviceName)));
                    }

                }
                catch (Exception exception)
                {
                    migrationResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed",
                                                            string.Format(Resources.PostgresqlDeviceDataExtractError,
                                                                          deviceDataName,
                                                                          deviceDataInformation.DeviceName)));
                    Log.Info("Extract Failed : Sample Name " + sampleName);
                    Log.Info(exception.Message);
                }
            }

            // Recorded even if some device data failed. A later non-forced request for the same
            // key returns null and does not retry the missing device data.
            _migratedSampleItems.Add(migratedSampleUniqueName);
            return migrationData;
        }

        /// <summary>
        /// Lookup by unique sample name only. The dedup key is that name as given, and the stored
        /// SampleName comes from the header rather than the parameter.
        /// </summary>
        private IMigrationData ExtractSampleDataFromName(string projectName, string uniqueSampleName, IMigrationResult migrationResult)
        {
            if (_migratedSampleItems.Contains(uniqueSampleName))
                return null;

            var migrationData = new MigrationDataDictionary(MigrationType.Sample);

            var isDiagnosticsSample = false;
            try
            {
                var sampleDataContent = SampleDataDao.Get(DbContext.Connection, uniqueSampleName);
                var sampleHeader = SampleDataHeaderDao.Get(DbContext.Connection, uniqueSampleName);

                migrationData["Project"] = ProjectMigrationSource.ProjectSourceContext.ProjectName;
                migrationData["RunBatchName"] = sampleHeader.BatchName;
                migrationData["SampleName"] = sampleHeader.Name;
                migrationData["SampleDataContent"] = sampleDataContent;
                migrationData["SampleHeaderContent"] = sampleHeader;

                isDiagnosticsSample = sampleHeader.AcquisitionType == AcquisitionType.Diagnostics;
                migrationData["SampleDataType"] = isDiagnosticsSample ? "TuningRun" : "RunBatch";
            }
            catch (Exception exception)
            {
                migrationResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed",
                                                        string.Format(Resources.PostgresqlSampleDataExtractError,
                                                                      uniqueSampleName,
                                                                      projectName)));
                Log.Info("Extract Failed : Sample Name " + uniqueSampleName);
                Log.Info(exception.Message);

                // As in the three-part overload, a failed read returns a non-null dictionary and
                // leaves the name unrecorded.
                return migrationData;
            }

            var deviceDataInformations = (migrationData["SampleHeaderContent"] as ISampleDataHeader)?.Content?.DeviceDataInformations.DeviceDataInformation;
            if (deviceDataInformations == null)
            {
                _migratedSampleItems.Add(uniqueSampleName);
                return migrationData;
            }

            foreach (var deviceDataInformation in deviceDataInformations)
            {
                // Built from the unique sample name here, whereas the three-part overload uses the
                // plain sample name.
                var deviceDataName = GetDeviceDataName(deviceDataInformation, uniqueSampleName);
                try
                {
                    if (SampleDataDao.Exist(DbContext.Connection, deviceDataName))
                    {
                        migrationData[deviceDataInformation.DeviceName] = SampleDataDao.Get(DbContext.Connection, deviceDataName);
                    }
                    else
                    {
                        migrationResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed",
                                                                string.Format(Resources.PostgresqlDeviceDataNotExist,
                                                                              deviceDataName,
                                                                              deviceDataInformation.DeviceName)));
                    }
                }
                catch (Exception exception)
                {
                    migrationResult.Errors.Add(Tuple.Create("Sample", "ExtractFailed",
                                                            string.Format(Resources.PostgresqlDeviceDataExtractError,
                                                                          deviceDataName,
                                                                          deviceDataInformation.DeviceName)));
                    Log.Info("Extract Failed : Sample Name " + uniqueSampleName);
                    Log.Info(exception.Message);
                }
            }

            // Recorded even when some device data was missing or failed to load.
            _migratedSampleItems.Add(uniqueSampleName);
            return migrationData;
        }

        /// <summary>
        /// Produces "&lt;name&gt;_&lt;FileIndex&gt;". For example, "S1" with index 0 gives "S1_0".
        /// </summary>
        private string GetDeviceDataName(IDeviceDataInformation deviceDataInfo, string sampleHeaderName)
        {
            return $"{sampleHeaderName}_{deviceDataInfo.FileIndex}";
        }

        #endregion Sample

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops.
            if (_disposed) return;

            if (disposing)
            {
                // The context is released only on an explicit Dispose, not from a finalizer path.
                DbContext?.Dispose();
            }

            _disposed = true;
        }
    }
}
