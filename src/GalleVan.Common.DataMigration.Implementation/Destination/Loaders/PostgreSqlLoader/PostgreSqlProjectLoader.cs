/*
 * Writes migration items into a PostgreSQL project: MS and LC methods, batch templates,
 * quantitation methods and results, run batches, tuning batch samples and plain samples. Load
 * picks a private loader by the item's MigrationType, and every loader uses the one database
 * context created in the constructor and released in Dispose. Each loader first checks the
 * destination project for a name clash. On a clash it writes a generated name back into the
 * migration data, the content object and the reported item name, then creates the entity with
 * EntityState.Added. Samples are grouped by their batch item into generated run batches, and each
 * group's samples are stored before the batch itself. Exceptions are caught per item, logged at
 * Info level and turned into error tuples on the migration result instead of being rethrown.
 */
using System.Collections.Generic;
using System.Linq;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination;
using GalleVan.Common.DataMigration.Contracts.Destination.Loaders;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;
using GalleVan.Common.Domain.Contracts.Acquisition.MsMethod;
using GalleVan.Common.Domain.Contracts.Acquisition.Sample;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Quantitation.Results;
using System;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO;
using GalleVan.Common.DataMigration.Implementation.Properties;
using GalleVan.Common.Domain.Contracts.Enums;
using log4net;
using System.Reflection;

namespace GalleVan.Common.DataMigration.Implementation.Destination.Loaders.PostgreSqlLoader
{
    /// <summary>
    /// Loader for a PostgreSQL project destination. All database access goes through static DAO
    /// classes that receive the shared context's connection, so this class keeps no per-item state
    /// beyond that context and the disposed flag.
    /// </summary>
    public class PostgreSqlProjectLoader : LoaderBase
    {
        #region Constructor

        /// <summary>
        /// The context is created once here and handed to every loader method, so every item loaded
        /// through one instance uses the same connection. It is only released by Dispose(bool).
        /// </summary>
        public PostgreSqlProjectLoader(IProjectMigrationDestination migrationDestination) : base(migrationDestination)
        {
            SharedDbContext = new DbContext();
        }

        #region Members

        /// <summary>
        /// Set at the end of Dispose(bool) so that a second dispose call returns early and does not
        /// dispose the shared context twice.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Log
        /// </summary>
        private static readonly ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #endregion

        /// <summary>
        /// Gets the shared database context.
        /// </summary>
        protected IDbContext SharedDbContext { get; }

        /// <summary>
        /// Because this is an 'as' cast, it yields null when Destination does not implement
        /// IProjectMigrationDestination. LoadQuantitationResult reads the quantitation-result-only
        /// flag from it, and LoadRunBatchItself reads the project name from it.
        /// </summary>
        protected IProjectMigrationDestination ProjectDestination => Destination as IProjectMigrationDestination;

        #region Load

        /// <summary>
        /// Loads the specified destination data to the migration destination.
        /// </summary>
        /// <param name="destinationData">The destination data.</param>
        /// <param name="migrationResult">The destination load migrationResult.</param>
        public override void Load(IMigrationData destinationData, IMigrationResult migrationResult)
        {
            // A MigrationType not listed here falls through without doing anything, so
            // migrationResult is left exactly as the caller passed it (no error, IsMigrated
            // unchanged).
            switch (destinationData.MigrationType)
            {
                // Every branch passes the shared context and the caller's result object, so the
                // loaders report success and errors by mutating that one result.
                case MigrationType.MsMethod:
                    LoadMsMethod(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.LcMethod:
                    LoadLcMethod(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.BatchTemplate:
                    LoadBatchTemplate(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.QuantitationMethod:
                    LoadQuantitationMethod(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.QuantitationResult:
                    LoadQuantitationResult(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.RunBatch:
                    LoadRunBatch(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.TuneBatchSample:
                    LoadTuneBatchSample(destinationData, SharedDbContext, migrationResult);
                    break;
                case MigrationType.Sample:
                    LoadSampleData(destinationData, SharedDbContext, migrationResult);
                    break;
            }
        }

        #region MsMethodNameConflictCheck

        /// <summary>
        /// Methods the name conflict check.
        /// </summary>
        /// <param name="msMethod">The ms method.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void MsMethodNameConflictCheck(IMigrationData msMethod, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // When the content is missing or is not an IMsMethod, the method returns without
            // renaming and the load goes ahead with the original name.
            var content = msMethod["MsMethodContent"] as IMsMethod;
            if (content == null)
            {
                return;
            }

            string project = msMethod["Project"] as string;
            string name = msMethod["Name"] as string;

            // A clash is looked up by project plus name. When the name is free, nothing in the
            // migration data or result is touched.
            if (!MsMethodDao.Exist(dbContext.Connection, project, name))
            {
                return;
            }

            // The generated name is written in three places: the migration data's Name field,
            // which LoadMsMethod re-reads for its messages; the content object, which is what
            // actually gets stored; and ActualMigrationItemName, which tells the caller the item
            // was saved under a different name.
            var newMsMethodItem = MsMethodDao.GenerateNewName(dbContext.Connection,
                project, name);

            msMethod["Name"] = newMsMethodItem.Name;
            content.Name = newMsMethodItem.Name;
            migrationResult.ActualMigrationItemName = newMsMethodItem.Name;
        }

        /// <summary>
        /// Loads the ms method.
        /// </summary>
        /// <param name="msMethod">The ms method.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadMsMethod(IMigrationData msMethod, IDbContext dbContext, IMigrationResult migrationResult)
        {
            //change the ms method name if the name is already existed
            MsMethodNameConflictCheck(msMethod, dbContext, migrationResult);

            // These fields are read only after the conflict check, so name already holds any
            // generated replacement and error messages report the name actually attempted.
            var project = msMethod["Project"] as string;
            var name = msMethod["Name"] as string;
            var content = msMethod["MsMethodContent"] as IMsMethod;

            try
            {
                // IsMigrated is set only after Create returns. If Create throws, the flag keeps
                // whatever value it had on entry.
                MsMethodDao.Create(dbContext.Connection, project, content, EntityState.Added);
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                // Errors are (category, code, message) tuples. The message is formatted from a
                // resource string with the item name first and the project second.
                migrationResult.Errors.Add(Tuple.Create("MsMethod", "LoadFailed",
                    string.Format(Resources.PostgresqlMsMethodLoadError, name, project)));
                // The exception is logged and swallowed, so Load returns normally and the caller
                // must inspect migrationResult.Errors to detect the failure.
                Log.Info("Load Failed : Ms Method Name " + name);
                Log.Info(ex.Message);
            }
        }

        #endregion

        #region LcMethodNameConflictCheck

        /// <summary>
        /// Methods the name conflict check.
        /// </summary>
        /// <param name="lcMethod">The lc method.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LcMethodNameConflictCheck(IMigrationData lcMethod, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // Same clash handling as for MS methods, applied to LC method content. Content that is
            // missing or of another type skips renaming.
            var content = lcMethod["LcMethodContent"] as ILcMethod;
            if (content == null)
            {
                return;
            }

            string project = lcMethod["Project"] as string;
            string name = lcMethod["Name"] as string;

            if (!LcMethodDao.Exist(dbContext.Connection, project, name))
            {
                return;
            }

            // The replacement name comes from the DAO for the same project and original name. It
            // is then copied into the data field, the reported name and the stored content.
            var newLcMethodItem = LcMethodDao.GenerateNewName(dbContext.Connection,
               project, name);

            lcMethod["Name"] = newLcMethodItem.Name;
            migrationResult.ActualMigrationItemName = newLcMethodItem.Name;
            content.Name = newLcMethodItem.Name;
        }

        /// <summary>
        /// Loads the lc method.
        /// </summary>
        /// <param name="lcMethod">The lc method.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadLcMethod(IMigrationData lcMethod, IDbContext dbContext, IMigrationResult migrationResult)
        {
            //change the lc method name if the name is already existed
            LcMethodNameConflictCheck(lcMethod, dbContext, migrationResult);

            // Read after the conflict check so that name reflects a generated replacement, if any.
            var project = lcMethod["Project"] as string;
            var name = lcMethod["Name"] as string;
            var content = lcMethod["LcMethodContent"] as ILcMethod;

            try
            {
                // Success is recorded only when Create completes. On an exception the catch below
                // adds an LcMethod error and leaves IsMigrated as it was.
                LcMethodDao.Create(dbContext.Connection, project, content, EntityState.Added);
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("LcMethod", "LoadFailed",
                    string.Format(Resources.PostgresqlLcMethodLoadError, name, project)));
                Log.Info("Load Failed : Lc Method Name " + name);
                Log.Info(ex.Message);
            }
        }

        #endregion

        #region QuantitationMethodNameConflictCheck

        /// <summary>
        /// Methods the name conflict check.
        /// </summary>
        /// <param name="quantitationMethod">The quantitation method.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void QuantitationMethodNameConflictCheck(IMigrationData quantitationMethod, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // Clash handling for quantitation methods. It is also reached through
            // LoadQuantitationMethodsWhenLoadQuantitationResultOnly, which may already have
            // renamed the method before this check runs.
            var content = quantitationMethod["QuantitationMethodContent"] as IQuantitationMethod;
            if (content == null)
            {
                return;
            }

            string project = quantitationMethod["Project"] as string;
            string name = quantitationMethod["Name"] as string;

            // When the name is free, the migration data keeps its original name and
            // ActualMigrationItemName is not changed.
            if (!QuantitationMethodDao.Exist(dbContext.Connection, project, name))
            {
                return;
            }

            var newQuantitationMethodItem = QuantitationMethodDao.GenerateNewName(dbContext.Connection,
               project, name);

            quantitationMethod["Name"] = newQuantitationMethodItem.Name;
            content.Name = newQuantitationMethodItem.Name;
            migrationResult.ActualMigrationItemName = newQuantitationMethodItem.Name;
        }

        /// <summary>
        /// Besides the Load dispatch, this is also called for each dependent method of a
        /// quantitation result, with the result's own migrationResult. That means a success here
        /// sets IsMigrated on the result object.
        /// </summary>
        private void LoadQuantitationMethod(IMigrationData quantitationMethod, IDbContext dbContext, IMigrationResult migrationResult)
        {
            QuantitationMethodNameConflictCheck(quantitationMethod, dbContext, migrationResult);

            // Re-read after the conflict check so that project and name match what is attempted.
            string project = quantitationMethod["Project"] as string;
            string name = quantitationMethod["Name"] as string;
            var content = quantitationMethod["QuantitationMethodContent"] as IQuantitationMethod;

            try
            {
                // The method is stored under the project taken from the migration data, with the
                // possibly renamed content.
                QuantitationMethodDao.Create(dbContext.Connection, project, content, EntityState.Added);
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("QuantitationMethod", "LoadFailed",
                    string.Format(Resources.PostgresqlQuantitationMethodLoadError, name, project)));
                Log.Info("Load Failed : Lc Method Name " + name);
                Log.Info(ex.Message);
            }
        }

        #endregion

        #region QuantitationResultNameConflictCheck

        /// <summary>
        /// Methods the name conflict check.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void QuantitationResultNameConflictCheck(IMigrationData quantitationResult, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // Unlike the other checks, project and name are read before the content test. The
            // outcome is the same: missing content means no rename.
            string project = quantitationResult["Project"] as string;
            string name = quantitationResult["Name"] as string;
            var content = quantitationResult["QuantitationResultContent"] as IQuantitationResult;
            if (content == null)
            {
                return;
            }
            // The clash test uses the quantitation result's own name within the project. The
            // renaming below touches only the result, not its dependent methods or batches.
            if (!QuantitationResultDao.Exist(dbContext.Connection, project, name))
            {
                return;
            }
            var newQuantitationResultItem = QuantitationResultDao.GenerateNewName(
                dbContext.Connection, project, name);

            quantitationResult["Name"] = newQuantitationResultItem.Name;
            content.Name = newQuantitationResultItem.Name;
            migrationResult.ActualMigrationItemName = newQuantitationResultItem.Name;
        }

        /// <summary>
        /// Loads the quantitation result.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadQuantitationResult(IMigrationData quantitationResult, IDbContext dbContext, IMigrationResult migrationResult)
        {
            //change the quantitation result name if the name is already existed
            QuantitationResultNameConflictCheck(quantitationResult, dbContext, migrationResult);

            var project = quantitationResult["Project"] as string;
            var name = quantitationResult["Name"] as string;
            var content = quantitationResult["QuantitationResultContent"] as IQuantitationResult;

            // In quantitation-result-only mode, the dependent quantitation methods are loaded
            // first and then the dependent samples with their generated run batches. Both steps
            // run before the result's Create because they can rename methods and batches inside
            // the result content.
            if (ProjectDestination.ProjectDestinationContext.MigrateQuantitationResultOnly)
            {
                // Both helpers add their errors to the same migrationResult.
                // LoadQuantitationMethod may also set IsMigrated to true on it before the result
                // itself is stored.
                LoadQuantitationMethodsWhenLoadQuantitationResultOnly(quantitationResult, dbContext, migrationResult);
                LoadRunBatchesWhenLoadQuantitationResultOnly(quantitationResult, dbContext, migrationResult);
            }

            try
            {
                // The quantitation result is stored last, after any dependent items, using the
                // content object that the helpers may have updated.
                QuantitationResultDao.Create(dbContext.Connection, project, content, EntityState.Added);
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                // Set explicitly to false because a dependent method load above may already have
                // set it to true on this same result object.
                migrationResult.IsMigrated = false;
                migrationResult.Errors.Add(Tuple.Create("QuantitationResult", "LoadFailed",
                    string.Format(Resources.PostgresqlQuantitationResultLoadError, name, project)));
                Log.Info("Load Failed : Quantitation Result Name " + name);
                Log.Info(ex.Message);
            }
        }

        /// <summary>
        /// Loads the run batches when loading quantitation result only.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="loadResult">The load result.</param>
        private void LoadRunBatchesWhenLoadQuantitationResultOnly(IMigrationData quantitationResult, IDbContext dbContext,
           IMigrationResult loadResult)
        {
            // Reads the quantitation result content so that batch renames below can be pushed into
            // its batch references.
            var project = quantitationResult["Project"] as string;
            var srcQuantitationResult = quantitationResult["QuantitationResultContent"] as IQuantitationResult;
            // The field is checked before indexing, so results without dependent samples skip this
            // step entirely.
            if (!quantitationResult.ContainsField("DependentSampleDataContent"))
            {
                return;
            }
            var dependentSampleDataList = quantitationResult["DependentSampleDataContent"] as List<IMigrationData>;
            // A null list or an empty list also ends the step. A field holding something other
            // than a List<IMigrationData> reads as null through the 'as' cast.
            if (dependentSampleDataList == null || !dependentSampleDataList.Any())
            {
                return;
            }
            // Samples are grouped into one generated run batch per distinct batch item; see
            // CreateDummyRunBatches.
            var dummyRunBatches = CreateDummyRunBatches(dependentSampleDataList);
            foreach (var runBatchItem in dummyRunBatches)
            {
                var dummyRunBatch = runBatchItem.Item1;
                var sampleItems = runBatchItem.Item2;
                // When the generated batch's name is already taken in the project, a new name is
                // generated. It is applied to the quantitation result's batch references, to the
                // batch itself and to each sample in the group, so all three agree before anything
                // is written.
                if (RunBatchDao.Exist(dbContext.Connection, project, dummyRunBatch.Name))
                {
                    var newRunBatchItem = RunBatchDao.GenerateNewName(dbContext.Connection,
                        project, dummyRunBatch.Name);
                    //change the quantitation result's ResultIDString
                    QuantitationResultUtil.UpdateBatchName(srcQuantitationResult, dummyRunBatch, newRunBatchItem.Name);
                    RunBatchUtil.UpdateRunBatchName(dummyRunBatch, newRunBatchItem.Name);
                    foreach (var sample in sampleItems)
                    {
                        UpdateRunBatchName(sample, newRunBatchItem.Name);
                    }
                }

                // A sample is loaded only when its header is present and no header with the same
                // Name exists under the (possibly renamed) batch name. Samples already present are
                // silently skipped.
                foreach (var sample in sampleItems)
                {
                    var sampleHeader =
                        sample["SampleHeaderContent"] as ISampleDataHeader;
                    //exist the same name sample
                    if (sampleHeader != null && !SampleDataHeaderDao.Exist(dbContext.Connection,
                            project, dummyRunBatch.Name, sampleHeader.Name))
                    {
                        //load the sample
                        var loadResultSample = LoadSample(sample, dbContext);
                        // Sample errors are merged into the quantitation result's migration result
                        // and do not stop the batch from being loaded.
                        if (loadResultSample.HasErrors)
                        {
                            loadResult.Errors.AddRange(loadResultSample.Errors);
                        }
                    }
                }
                //load the run batch
                var result = LoadRunBatchItself(dummyRunBatch, dbContext);
                // The run batch is written after its samples. Its errors are merged the same way,
                // and the loop moves on to the next group either way.
                if (result.HasErrors)
                {
                    loadResult.Errors.AddRange(result.Errors);
                }
            }
        }

        /// <summary>
        /// Loads the quantitation methods when loading quantitation result only.
        /// </summary>
        /// <param name="quantitationResult">The quantitation result.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="loadResult">The load result.</param>
        private void LoadQuantitationMethodsWhenLoadQuantitationResultOnly(IMigrationData quantitationResult, IDbContext dbContext,
           IMigrationResult loadResult)
        {
            // The result content is read here so that renamed methods can be updated where the
            // result refers to them.
            var project = quantitationResult["Project"] as string;
            var srcQuantitationResult = quantitationResult["QuantitationResultContent"] as IQuantitationResult;
            // Without the dependent-methods field nothing is loaded. A null or empty list below
            // also ends the step.
            if (!quantitationResult.ContainsField("DependentQuantitationMethodsContent"))
            {
                return;
            }
            var dependentQuantitationMethods =
                quantitationResult["DependentQuantitationMethodsContent"] as
                    List<IMigrationData>;
            if (dependentQuantitationMethods == null || !dependentQuantitationMethods.Any())
            {
                return;
            }
            // For each dependent method, a clash in the destination project is resolved first and
            // then LoadQuantitationMethod is called. Because the name was just regenerated, that
            // method's own conflict check normally finds the name free and leaves
            // ActualMigrationItemName alone.
            foreach (var quantitationMethod in dependentQuantitationMethods)
            {
                // The original name is kept in this local so that it can still be matched in the
                // result's references after the data field is overwritten.
                var quantitationMethodName = quantitationMethod["Name"] as string;
                var dependentQuantitationMethod = quantitationMethod["QuantitationMethodContent"] as IQuantitationMethod;
                //change the name if the conflict exist in the destination project
                if (QuantitationMethodDao.Exist(dbContext.Connection, project, quantitationMethodName))
                {
                    // Example: if "Method A" exists, the DAO returns some free name. The old name
                    // "Method A" and that new name are then used to rewrite the data field, the
                    // content and the result's method references.
                    var newMethodName = QuantitationMethodDao.GenerateNewName(
                        dbContext.Connection, project, quantitationMethodName);
                    quantitationMethod["Name"] = newMethodName.Name;
                    // Content may be missing or of another type. The data field and the result's
                    // references are still renamed in that case.
                    if (dependentQuantitationMethod != null)
                    {
                        dependentQuantitationMethod.Name = newMethodName.Name;
                    }

                    //replace the RefQuantMethodName in SampleQuantitationResult in Quantitation Result
                    QuantitationResultUtil.UpdateQuantitationMethodName(
                        srcQuantitationResult, quantitationMethodName, newMethodName.Name);
                }
                //load the quantitation method itself
                LoadQuantitationMethod(quantitationMethod, dbContext, loadResult);
            }
        }

        #endregion

        #region TuneBatchSample

        /// <summary>
        /// Loads the tune batch sample.
        /// </summary>
        /// <param name="tuneBatchSample">The tune batch sample.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadTuneBatchSample(IMigrationData tuneBatchSample, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // The tuning batch name is resolved before the sample is stored, so the header and
            // data rows are written under the final batch name.
            UpdateTuneBatchName(tuneBatchSample, dbContext);

            // No run batch is generated for a tuning batch sample; only the sample rows are
            // stored.
            var loadResultSample = LoadSample(tuneBatchSample, dbContext);

            // IsMigrated becomes true only when LoadSample reported no errors. Otherwise its
            // errors are copied and the flag is left unchanged.
            if (loadResultSample.HasErrors)
            {
                migrationResult.Errors.AddRange(loadResultSample.Errors);
            }
            else
            {
                migrationResult.IsMigrated = true;
            }

        }

        /// <summary>
        /// Asks the DAO for a tuning batch name for this project based on the sample's
        /// RunBatchName. A null or empty RunBatchName skips the lookup.
        /// </summary>
        private void UpdateTuneBatchName(IMigrationData tuneBatchSample, IDbContext dbContext)
        {
            var project = tuneBatchSample["Project"] as string;
            var runBatchName = tuneBatchSample["RunBatchName"] as string;
            if (!string.IsNullOrEmpty(runBatchName))
            {
                var newRunBatchName = SampleDataHeaderDao.GenerateNewTuningBatchName(dbContext.Connection, project, runBatchName);
                // The sample is rewritten only when the DAO returned a different name, so an
                // unchanged name causes no updates to the sample contents.
                if (newRunBatchName.Name != runBatchName)
                {
                    UpdateRunBatchName(tuneBatchSample, newRunBatchName.Name);
                }
            }
        }

        #endregion

        #region Samples

        /// <summary>
        /// Loads the sample data.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadSampleData(IMigrationData sample, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // The project comes from the sample's own data field and is used for the batch and
            // sample existence checks.
            var project = sample["Project"] as string;

            // Wrapping the single sample in a list lets it reuse the grouping code. The result is
            // at most one group, or none when the sample has no usable header.
            var samples = new List<IMigrationData>() { sample };

            var dummyRunBatches = CreateDummyRunBatches(samples);
            foreach (var runBatchItem in dummyRunBatches)
            {
                var dummyRunBatch = runBatchItem.Item1;
                var sampleItems = runBatchItem.Item2;

                // On a batch name clash the generated batch and the sample are renamed before
                // anything is stored, so the stored header refers to the batch name that will
                // actually be created.
                if (RunBatchDao.Exist(dbContext.Connection, project, dummyRunBatch.Name))
                {
                    var newRunBatchItem = RunBatchDao.GenerateNewName(dbContext.Connection,
                        project, dummyRunBatch.Name);

                    RunBatchUtil.UpdateRunBatchName(dummyRunBatch, newRunBatchItem.Name);

                    // This iterates the one-item input list, which here holds the same single
                    // sample as the group's sample list.
                    foreach (var sampleItem in samples)
                    {
                        UpdateRunBatchName(sampleItem, newRunBatchItem.Name);
                    }
                }

                // Here the existence check compares the header's UniqueName under the batch name.
                // A sample that already exists is skipped, but its generated batch is still
                // created below.
                foreach (var sampleItem in sampleItems)
                {
                    var sampleHeader = sampleItem["SampleHeaderContent"] as ISampleDataHeader;

                    //exist the same name sample
                    if (sampleHeader != null && !SampleDataHeaderDao.Exist(dbContext.Connection,
                        project, dummyRunBatch.Name, sampleHeader.UniqueName))
                    {
                        //load the sample
                        var loadResultSample = LoadSample(sampleItem, dbContext);
                        // Sample errors are gathered into the caller's result and do not prevent
                        // the batch from being loaded.
                        if (loadResultSample.HasErrors)
                        {
                            migrationResult.Errors.AddRange(loadResultSample.Errors);
                        }
                    }
                }

                //load the run batch 
                var result = LoadRunBatchItself(dummyRunBatch, dbContext);
                // Errors from storing the generated batch are merged the same way.
                if (result.HasErrors)
                {
                    migrationResult.Errors.AddRange(result.Errors);
                }
            }
            // Success is derived from the accumulated errors. When no group was produced (no
            // header), nothing is stored and IsMigrated becomes true unless errors were already
            // present.
            migrationResult.IsMigrated = !migrationResult.HasErrors;
        }

        /// <summary>
        /// Returns (generated run batch, migration data of its samples) pairs. Samples whose header
        /// field is missing or not an ISampleDataHeader are skipped.
        /// </summary>
        private List<Tuple<IRunBatch, List<IMigrationData>>> CreateDummyRunBatches(List<IMigrationData> dependentSampleDataList)
        {
            var result = new List<Tuple<IRunBatch, List<IMigrationData>>>();

            // Working list of (batch item, sample items, migration data) triples. A list with a
            // linear search is used so that groups keep the order in which their batch first
            // appears.
            var batchGroups = new List<Tuple<IBatchItem, List<ISampleItem>, List<IMigrationData>>>();

            foreach (var sampleData in dependentSampleDataList)
            {
                if (!sampleData.ContainsField("SampleHeaderContent"))
                {
                    continue;
                }
                var sampleHeader = sampleData["SampleHeaderContent"] as ISampleDataHeader;
                if (sampleHeader == null)
                {
                    continue;
                }
                var runBatchItem = sampleHeader.Content.BatchItem;
                // Two samples share a group only when both the Guid and the Name of their batch
                // item match. For example, samples with batch (g1,"X"), (g1,"X") and (g1,"Y") give
                // two groups, of two samples and one sample.
                var batchGroup = batchGroups.FirstOrDefault(item => item.Item1.Guid == runBatchItem.Guid && item.Item1.Name == runBatchItem.Name);
                if (batchGroup == null)
                {
                    batchGroup = new Tuple<IBatchItem, List<ISampleItem>, List<IMigrationData>>(runBatchItem,
                        new List<ISampleItem>(), new List<IMigrationData>());
                    batchGroups.Add(batchGroup);
                }
                // The domain sample item and its migration data are appended in step, so the two
                // lists of a group stay aligned by position.
                batchGroup.Item2.Add(sampleHeader.Content.SampleItem);
                batchGroup.Item3.Add(sampleData);
            }

            //generate the dummy run batch for each sample
            foreach (var item in batchGroups)
            {
                // RunBatchUtil builds the run batch from the batch item and the sample items of
                // its group, and pairs it with the group's migration data for the callers to
                // rename and load.
                var dummyRunBatchItem = Tuple.Create(RunBatchUtil.GenerateRunBatch(item.Item1, item.Item2), item.Item3);
                result.Add(dummyRunBatchItem);
            }
            return result;
        }

        /// <summary>
        /// Stores one generated run batch and returns a fresh result named after the batch. It
        /// never sets IsMigrated, so callers only read HasErrors and merge the errors.
        /// </summary>
        private IMigrationResult LoadRunBatchItself(IRunBatch runBatch, IDbContext dbContext)
        {
            // The project here comes from the destination, not from a migration data field as in
            // the other loaders.
            var project = ProjectDestination.ProjectName;
            var name = runBatch.Name;
            var loadResult = new MigrationResult(name);
            try
            {
                // The batch is added as a new entity. A failure is logged and turned into a
                // RunBatch error on the returned result.
                RunBatchDao.Create(dbContext.Connection, project, runBatch, EntityState.Added);
            }
            catch (Exception ex)
            {
                loadResult.Errors.Add(Tuple.Create("RunBatch", "LoadFailed",
                    string.Format(Resources.PostgresqlRunBatchLoadError, name, project)));
                Log.Info("Load Failed : Run Batch Name " + name);
                Log.Info(ex.Message);
            }
            return loadResult;
        }

        #endregion

        #region BatchTemplate

        /// <summary>
        /// Methods the name conflict check.
        /// </summary>
        /// <param name="batchTemplate">The batch template.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void BatchTemplateNameConflictCheck(IMigrationData batchTemplate, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // Clash handling for batch templates. Content that is missing or not an ITemplateBatch
            // skips renaming.
            var content = batchTemplate["TemplateBatchContent"] as ITemplateBatch;
            if (content == null)
            {
                return;
            }

            string project = batchTemplate["Project"] as string;
            string name = batchTemplate["Name"] as string;

            // The existence check uses the template's project and original name. A free name
            // leaves everything unchanged.
            if (!TemplateBatchDao.Exist(dbContext.Connection, project, name))
            {
                return;
            }

            // The generated name goes into the data field, the stored content and the reported
            // item name, like the method loaders.
            var newBatchTemplateItem = TemplateBatchDao.GenerateNewName(dbContext.Connection,
              project, name);

            batchTemplate["Name"] = newBatchTemplateItem.Name;
            content.Name = newBatchTemplateItem.Name;
            migrationResult.ActualMigrationItemName = newBatchTemplateItem.Name;
        }

        /// <summary>
        /// Loads the batch template.
        /// </summary>
        /// <param name="batchTemplate">The batch template.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadBatchTemplate(IMigrationData batchTemplate, IDbContext dbContext, IMigrationResult migrationResult)
        {
            //change the batch template name if the name is already existed
            BatchTemplateNameConflictCheck(batchTemplate, dbContext, migrationResult);

            // Read after the conflict check so that messages use the name actually attempted.
            var project = batchTemplate["Project"] as string;
            var name = batchTemplate["Name"] as string;
            var content = batchTemplate["TemplateBatchContent"] as ITemplateBatch;

            try
            {
                // IsMigrated is set only when Create succeeds. On failure a BatchTemplate error is
                // added and the exception is logged.
                TemplateBatchDao.Create(dbContext.Connection, project, content, EntityState.Added);
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("BatchTemplate", "LoadFailed",
                    string.Format(Resources.PostgresqlBatchTemplateLoadError, name, project)));
                Log.Info("Load Failed : Batch Template Name " + name);
                Log.Info(ex.Message);
            }
        }

        #endregion

        #region RunBatch

        /// <summary>
        /// Methods the name conflict check.
        /// </summary>
        /// <param name="runBatch">The run batch.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void RunBatchNameConflictCheck(IMigrationData runBatch, IDbContext dbContext, IMigrationResult migrationResult)
        {
            // Besides renaming the batch, this check pushes a new name down to every dependent
            // sample so that their headers and data match the batch that will be created.
            var content = runBatch["RunBatchContent"] as IRunBatch;
            if (content == null)
            {
                return;
            }

            string project = runBatch["Project"] as string;
            string name = runBatch["Name"] as string;

            // When the name is free, the dependent samples are not touched either.
            if (!RunBatchDao.Exist(dbContext.Connection, project, name))
            {
                return;
            }

            var newRunBatchItem = RunBatchDao.GenerateNewName(dbContext.Connection,
                project, name);

            // The batch content is renamed through RunBatchUtil rather than by setting a Name
            // property, and the new name is then stored in the data field and the reported name.
            RunBatchUtil.UpdateRunBatchName(content, newRunBatchItem.Name);
            runBatch["Name"] = newRunBatchItem.Name;
            migrationResult.ActualMigrationItemName = newRunBatchItem.Name;
            // Dependent samples are optional. Without the field, or when it is not a list, only
            // the batch is renamed.
            if (!runBatch.ContainsField("DependentSampleDataContent"))
            {
                return;
            }

            var dependentSampleData = runBatch["DependentSampleDataContent"] as List<IMigrationData>;
            if (dependentSampleData == null)
            {
                return;
            }

            // Each dependent sample gets the new batch name in its RunBatchName field and in its
            // header, data and device data; see UpdateRunBatchName.
            foreach (var sample in dependentSampleData)
            {
                UpdateRunBatchName(sample, newRunBatchItem.Name);
            }
        }

        /// <summary>
        /// Loads the run batch.
        /// </summary>
        /// <param name="runBatch">The run batch.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="migrationResult">The migrate result.</param>
        private void LoadRunBatch(IMigrationData runBatch, IDbContext dbContext, IMigrationResult migrationResult)
        {
            //change the run batch name and sample name if the name is already existed
            //and update the run batch name in the sample data
            RunBatchNameConflictCheck(runBatch, dbContext, migrationResult);

            // These fields are read after the conflict check, so name is the final batch name used
            // in the sample existence check below.
            var project = runBatch["Project"] as string;
            var name = runBatch["Name"] as string;
            var content = runBatch["RunBatchContent"] as IRunBatch;

            try
            {
                //load the dependent sample data if exist
                if (runBatch.ContainsField("DependentSampleDataContent"))
                {
                    // Dependent samples are stored before the batch row. A sample whose header
                    // already exists under this batch name and sample Name is skipped.
                    var dependentSampleData = runBatch["DependentSampleDataContent"] as List<IMigrationData>;
                    if (dependentSampleData != null)
                    {
                        foreach (var sample in dependentSampleData)
                        {
                            // Samples without a header field are skipped before indexing.
                            if (!sample.ContainsField("SampleHeaderContent"))
                            {
                                continue;
                            }
                            var sampleHeader =
                             sample["SampleHeaderContent"] as ISampleDataHeader;
                            //exist the same name sample
                            if (sampleHeader != null && !SampleDataHeaderDao.Exist(dbContext.Connection,
                                    project, name, sampleHeader.Name))
                            {
                                //load the sample
                                var loadResultSample = LoadSample(sample, dbContext);
                                // Errors from LoadSample are added to the batch's result and the
                                // loop continues. Exceptions not caught inside LoadSample, such as
                                // from the existence check, jump to the catch below and skip the
                                // batch Create.
                                if (loadResultSample.HasErrors)
                                {
                                    migrationResult.Errors.AddRange(loadResultSample.Errors);
                                }
                            }
                        }
                    }
                }

                // The batch is created after its samples, under the project from the migration
                // data.
                RunBatchDao.Create(dbContext.Connection, project, content, EntityState.Added);
                // IsMigrated is set whenever the batch Create succeeds, even if sample errors were
                // added above.
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("RunBatch", "LoadFailed",
                    string.Format(Resources.PostgresqlRunBatchLoadError, name, project)));
                Log.Info("Load Failed : Run Batch Name " + name);
                Log.Info(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Loads the sample.
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="dbContext">The database context.</param>
        /// <returns></returns>
        private IMigrationResult LoadSample(IMigrationData sample, IDbContext dbContext)
        {
            // The sample name comes from the SampleName field. It is used only to name the
            // returned result and in error messages.
            var project = sample["Project"] as string;
            var name = sample["SampleName"] as string;
            var sampleHeader = sample["SampleHeaderContent"] as ISampleDataHeader;
            var sampleData = sample["SampleDataContent"] as ISampleData;
            var loadResult = new MigrationResult(name);

            try
            {
                // When the header or the main data is missing, nothing is stored and an error-free
                // result is returned, which callers treat as success.
                if (sampleData == null || sampleHeader == null)
                {
                    return loadResult;
                }

                // The header is created first, and its Id is then copied into the data row as its
                // header link before the data row is created.
                SampleDataHeaderDao.Create(dbContext.Connection, sampleHeader);
                sampleData.SampleDataHeaderId = sampleHeader.Id;
                SampleDataDao.Create(dbContext.Connection, sampleData);

                // When the header has no content or no device data information, only the header
                // and the main data are stored.
                var deviceDataInformations = sampleHeader.Content?.DeviceDataInformations;
                if (deviceDataInformations == null)
                {
                    return loadResult;
                }

                // Each device's data is looked up in the migration data under a field named after
                // the device. Devices with no such field, or whose value is not the concrete
                // SampleData type, are skipped.
                foreach (var deviceDataInformation in deviceDataInformations.DeviceDataInformation)
                {
                    if (!sample.ContainsField(deviceDataInformation.DeviceName))
                    {
                        continue;
                    }

                    var deviceDataContent = sample[deviceDataInformation.DeviceName] as GalleVan.Common.Domain.Acquisition.DeviceData.SampleData;
                    if (deviceDataContent != null)
                    {
                        SampleDataDao.Create(dbContext.Connection, deviceDataContent);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the method with a single Sample error. Rows created before
                // the exception are not removed here.
                loadResult.Errors.Add(Tuple.Create("Sample", "LoadFailed",
                    string.Format(Resources.PostgresqlSampleLoadError, name, project)));
                Log.Info("Load Failed : Sample Name " + name);
                Log.Info(ex.Message);
            }
            return loadResult;
        }

        /// <summary>
        /// Applies a new batch name to one sample in memory only; nothing is written to the
        /// database here. A null sample is ignored.
        /// </summary>
        private void UpdateRunBatchName(IMigrationData migrationSample, string newRunBatchName)
        {
            if (migrationSample == null)
            {
                return;
            }
            //change the RunBatchName in SampleMetaData
            migrationSample["RunBatchName"] = newRunBatchName;
            // Header and content may be null here. They are still passed on to SampleUtil together
            // with whatever device data is found.
            var sampleHeader = migrationSample["SampleHeaderContent"] as ISampleDataHeader;
            var content = migrationSample["SampleDataContent"] as ISampleData;
            // Collects (device data, device information) pairs, so that the batch name inside each
            // device's data can be updated along with the header and main data.
            var deviceSampleDatas = new List<Tuple<ISampleData,IDeviceDataInformation>>();
            var deviceDataInformations = sampleHeader?.Content?.DeviceDataInformations;
            if (deviceDataInformations != null)
            {
                foreach (var deviceDataInformation in deviceDataInformations.DeviceDataInformation)
                {
                    // Only devices present as fields in the migration data and holding the
                    // concrete SampleData type are included.
                    if (!migrationSample.ContainsField(deviceDataInformation.DeviceName))
                    {
                        continue;
                    }

                    var deviceDataContent = migrationSample[deviceDataInformation.DeviceName] as GalleVan.Common.Domain.Acquisition.DeviceData.SampleData;
                    if (deviceDataContent != null)
                    {
                        deviceSampleDatas.Add(new Tuple<ISampleData, IDeviceDataInformation>(deviceDataContent, deviceDataInformation));
                    }
                }
            }
            // All parts of the sample are renamed in one call, after the RunBatchName field itself
            // has been set above.
            SampleUtil.UpdateBatchName(sampleHeader, content, deviceSampleDatas,newRunBatchName);
        }
        #endregion Load

        #region Dispose

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return immediately, so the shared context is disposed at most once.
            if (_disposed)
            {
                return;
            }

            // The shared context is released only on an explicit dispose (disposing true). A
            // finalizer-style call with false just sets the flag.
            if (disposing)
            {
                //Release Managed Objects
                SharedDbContext?.Dispose();
            }

            _disposed = true;
        }

        #endregion
    }
}
