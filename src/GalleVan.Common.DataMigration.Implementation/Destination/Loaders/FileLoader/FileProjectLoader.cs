/*
 * Writes migrated items into a file-based project destination. Load picks a per-kind method from
 * the item's MigrationType. That method reads named fields from IMigrationData, chooses a folder,
 * writes the content with an XML or SQLite helper and sets IsMigrated or adds errors on the
 * IMigrationResult. When the context's IsZipFile is set, each item goes into a fresh temporary
 * folder, which is then zipped to a .3qexport package in DestinationFolder; otherwise files go
 * under fixed subfolders such as "LC Methods" or "Acquired Data". Quantitation results and run
 * batches also write dependent quantitation methods and sample data, matched by name, into their
 * own folder. Save failures are caught per item, logged at Info level and added to Errors as
 * (kind, "LoadFailed", message) tuples.
 */
using log4net;
using GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation.Dao;
using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Destination.Loaders;
using GalleVan.Common.DataMigration.Implementation.Properties;
using GalleVan.Common.Domain.Acquisition.Utilities;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;
using GalleVan.Common.Domain.Contracts.Acquisition.MsMethod;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Contracts.SmartQueue;
using GalleVan.Common.DataReaderWriter;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace GalleVan.Common.DataMigration.Implementation.Destination.Loaders.FileLoader
{
    /// <summary>
    /// One instance keeps its helpers for every Load call and reads zip mode, encryption flags and
    /// DestinationFolder from FileProjectContext afresh on each call, so context changes between
    /// loads take effect at once.
    /// </summary>
    public class FileProjectLoader : LoaderBase
    {
        /// <summary>
        /// Logger named after the declaring type; load failures are written at Info level with the
        /// item name and the exception message.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FileProjectLoader(IProjectMigrationDestination migrationDestination)
            : base(migrationDestination)
        {
            // The helpers are built once here and reused by every load; the sample header helper
            // is instead used through static calls.
            this.LcMethodXmlHelper = new LcMethodXmlHelper();
            this.MsMethodXmlHelper = new MsMethodXmlHelper();
            this.QuantitationMethodSqliteDao = new QuantitationMethodSqliteDao();
            this.QuantitationResultSqliteDao = new QuantitationResultSqliteDao();
            this.TemplateBatchXmlHelper = new TemplateBatchXmlHelper();
            this.RunBatchXmlHelper = new RunBatchXmlHelper();
        }

        private LcMethodXmlHelper LcMethodXmlHelper { get; }
        private MsMethodXmlHelper MsMethodXmlHelper { get; }
        private QuantitationMethodSqliteDao QuantitationMethodSqliteDao { get; }
        private QuantitationResultSqliteDao QuantitationResultSqliteDao { get; }
        private TemplateBatchXmlHelper TemplateBatchXmlHelper { get; }
        private RunBatchXmlHelper RunBatchXmlHelper { get; }
        /// <summary>
        /// Re-casts the base Destination with as, so it yields null when the destination is of
        /// another type.
        /// </summary>
        protected IProjectMigrationDestination ProjectDestination
        {
            get
            {
                return this.Destination as IProjectMigrationDestination;
            }
        }
        /// <summary>
        /// The load methods dereference this without a null check, so the destination context must
        /// be a FileProjectDestinationContext or a NullReferenceException escapes from Load.
        /// </summary>
        protected FileProjectDestinationContext FileProjectContext
        {
            get
            {
                return this.Destination.DestinationContext as FileProjectDestinationContext;
            }
        }

        /// <summary>
        /// Sample and SampleWithRunBatch both go to LoadTuneBatch. Any other MigrationType falls
        /// out of the switch with no file written and the result left unchanged.
        /// </summary>
        public override void Load(IMigrationData destinationData, IMigrationResult migrationResult)
        {
            switch (destinationData.MigrationType)
            {
                case MigrationType.MsMethod:
                    this.LoadMsMethod(destinationData, migrationResult);
                    return;
                case MigrationType.LcMethod:
                    this.LoadLcMethod(destinationData, migrationResult);
                    return;
                case MigrationType.BatchTemplate:
                    this.LoadTemplateBatch(destinationData, migrationResult);
                    return;
                case MigrationType.QuantitationMethod:
                    this.LoadQuantitationMethod(destinationData, migrationResult);
                    return;
                case MigrationType.QuantitationResult:
                    this.LoadQuantitationResult(destinationData, migrationResult);
                    return;
                case MigrationType.RunBatch:
                    this.LoadRunBatch(destinationData, migrationResult);
                    return;
                case MigrationType.SampleWithRunBatch:
                case MigrationType.Sample:
                    this.LoadTuneBatch(destinationData, migrationResult);
                    return;
            }
        }

        /// <summary>
        /// Folder and file path are resolved before the try, so an exception there, such as from
        /// Path.Combine with a null name in zip mode, leaves Load instead of being recorded. Inside
        /// the try, the save, the optional packaging and IsMigrated = true run in order, so
        /// IsMigrated is set only when the file and, in zip mode, the package were both written.
        /// </summary>
        private void LoadLcMethod(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var lcMethodName = migrationData["Name"] as string;
            var lcMethod = migrationData["LcMethodContent"] as ILcMethod;

            var lcMethodsFolder = this.GetLcMethodsFolder();
            var lcMethodFolder = this.GetLcMethodFolder(lcMethodsFolder, lcMethodName);
            // The encryption flag only picks the extension (.method or .method.xml); the same
            // SaveToFile call writes both.
            var lcMethodFilePath = this.GetLcMethodFilePath(lcMethodFolder, lcMethodName, this.FileProjectContext.EncryptLcMethod);

            try
            {
                this.LcMethodXmlHelper.SaveToFile(lcMethod, lcMethodFilePath);
                if (this.FileProjectContext.IsZipFile)
                {
                    // CreateFromDirectory zips the contents of lcMethodFolder without the folder
                    // itself. This is why zip mode gives each method its own subfolder: the
                    // package then holds only this method's file.
                    var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, lcMethodName, ".3qexport");
                    ZipFile.CreateFromDirectory(lcMethodFolder, packageFile);
                }
                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("LcMethod", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileLcMethodLoadError, lcMethodName, lcMethodFilePath)));
                Log.Info("Load Failed : Lc Method Name " + lcMethodName);
                Log.Info(ex.Message);
            }

            // Runs after the catch, so in zip mode the temporary tree, with its per-method
            // subfolder, is removed recursively whether the save worked or not. In folder mode the
            // "LC Methods" folder is kept.
            if (this.FileProjectContext.IsZipFile)
                Directory.Delete(lcMethodsFolder, true);
        }

        /// <summary>
        /// In zip mode each call gets its own folder from FilePathUtility.GetTemporaryDirectory;
        /// otherwise DestinationFolder/LC Methods is created if needed and returned.
        /// </summary>
        private string GetLcMethodsFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            var lcMethodsFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "LC Methods");
            if (!Directory.Exists(lcMethodsFolder))
                Directory.CreateDirectory(lcMethodsFolder);

            return lcMethodsFolder;
        }

        /// <summary>
        /// Zip mode nests a folder named after the method inside the temporary one (method
        /// "Gradient A" gives temp/Gradient A). Folder mode returns "LC Methods" itself, so all
        /// methods share that folder.
        /// </summary>
        private string GetLcMethodFolder(string lcMethodsFolder, string lcMethodName)
        {
            if (this.FileProjectContext.IsZipFile)
            {
                var lcMethodFolder = Path.Combine(lcMethodsFolder, lcMethodName);
                if (!Directory.Exists(lcMethodFolder))
                    Directory.CreateDirectory(lcMethodFolder);

                return lcMethodFolder;
            }

            return lcMethodsFolder;
        }

        /// <summary>
        /// The file path comes from FilePathUtility.NextAvailableFilePath for folder, name and the
        /// chosen extension.
        /// </summary>
        private string GetLcMethodFilePath(string destinationFolder, string lcMethodName, bool isEncrypted)
        {
            string fileExtension = isEncrypted ? ".method" : ".method.xml";
            return FilePathUtility.NextAvailableFilePath(destinationFolder, lcMethodName, fileExtension);
        }

        /// <summary>
        /// Follows the same flow as LoadLcMethod, except that the encryption flag changes how the
        /// file is written as well as its extension.
        /// </summary>
        private void LoadMsMethod(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var msMethodsFolder = this.GetMsMethodsFolder();
            var msMethodName = migrationData["Name"] as string;
            var msMethod = migrationData["MsMethodContent"] as IMsMethod;
            var msMethodFolder = this.GetMsMethodFolder(msMethodsFolder, msMethodName);
            var msMethodFilePath = this.GetMsMethodFilePath(msMethodFolder, msMethodName, this.FileProjectContext.EncryptMsMethod);

            try
            {
                // Encrypted: serialize the method and write that data through DataXmlWriter to the
                // .method path. Unencrypted: the helper saves the method itself to the .method.xml
                // path.
                if (this.FileProjectContext.EncryptMsMethod)
                {
                    var msMethodXmlData = this.MsMethodXmlHelper.Serialize(msMethod);
                    DataXmlWriter.SaveXmlToFile(msMethodXmlData, msMethodFilePath);
                }
                else
                {
                    this.MsMethodXmlHelper.SaveToFile(msMethod, msMethodFilePath);
                }

                if (this.FileProjectContext.IsZipFile)
                {
                    var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, msMethodName, ".3qexport");
                    ZipFile.CreateFromDirectory(msMethodFolder, packageFile);
                }

                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("MsMethod", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileMsMethodLoadError, msMethodName, msMethodFilePath)));
                Log.Info("Load Failed : Ms Method Name " + msMethodName);
                Log.Info(ex.Message);
            }

            // Removes the temporary tree only in zip mode, after success or a caught failure
            // alike.
            if (this.FileProjectContext.IsZipFile)
                Directory.Delete(msMethodsFolder, true);
        }

        /// <summary>
        /// Same rules as GetLcMethodsFolder, using the "MS Methods" subfolder in folder mode.
        /// </summary>
        private string GetMsMethodsFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            var msMethodsFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "MS Methods");
            if (!Directory.Exists(msMethodsFolder))
                Directory.CreateDirectory(msMethodsFolder);

            return msMethodsFolder;
        }

        private string GetMsMethodFolder(string msMethodsFolder, string msMethodName)
        {
            if (this.FileProjectContext.IsZipFile)
            {
                var msMethodFolder = Path.Combine(msMethodsFolder, msMethodName);
                if (!Directory.Exists(msMethodFolder))
                    Directory.CreateDirectory(msMethodFolder);

                return msMethodFolder;
            }

            return msMethodsFolder;
        }

        private string GetMsMethodFilePath(string destinationFolder, string msMethodName, bool isEncrypted)
        {
            string fileExtension = isEncrypted ? ".method" : ".method.xml";
            return FilePathUtility.NextAvailableFilePath(destinationFolder, msMethodName, fileExtension);
        }

        /// <summary>
        /// The save is done by the overload that returns its own MigrationResult, and its errors
        /// are copied here. Packaging and folder deletion are outside any try, so in zip mode they
        /// still run after a failed save and zip whatever the folder holds, and an exception from
        /// them leaves Load.
        /// </summary>
        private void LoadQuantitationMethod(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var quantitationMethodsFolder = this.GetQuantitationMethodsFolder();
            var quantitationMethodName = migrationData["Name"] as string;
            var quantitationMethod = migrationData["QuantitationMethodContent"] as IQuantitationMethod;
            var quantitationMethodFolder = this.GetQuantitationMethodFolder(quantitationMethodsFolder, quantitationMethodName);

            // Top-level methods use EncryptQuantitationMethod to choose the file format.
            var result = this.LoadQuantitationMethod(quantitationMethodName, quantitationMethod, quantitationMethodFolder, this.FileProjectContext.EncryptQuantitationMethod);
            if (result.HasErrors)
            {
                migrationResult.Errors.AddRange(result.Errors);
            }

            if (this.FileProjectContext.IsZipFile)
            {
                var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, quantitationMethodName, ".3qexport");
                ZipFile.CreateFromDirectory(quantitationMethodFolder, packageFile);
            }

            if (this.FileProjectContext.IsZipFile)
                Directory.Delete(quantitationMethodsFolder, true);

            // Set last and from the inner result only, so IsMigrated is false whenever the save
            // recorded an error.
            migrationResult.IsMigrated = !result.HasErrors;
        }

        /// <summary>
        /// Writes one quantitation method with QuantitationMethodSqliteDao and returns a fresh
        /// result named after the method, holding at most one error. A save exception is recorded
        /// rather than thrown. Used both for top-level methods and for methods bundled with a
        /// quantitation result.
        /// </summary>
        private IMigrationResult LoadQuantitationMethod(string quantitationMethodName, IQuantitationMethod quantitationMethod, string quantitationMethodFolder, bool encryptQuantitationMethod)
        {
            var result = new MigrationResult(quantitationMethodName);
            var quantitationMethodFilePath = this.GetQuantitationMethodFilePath(quantitationMethodFolder, quantitationMethodName, encryptQuantitationMethod);
            try
            {
                this.QuantitationMethodSqliteDao.SaveToFile(quantitationMethod, quantitationMethodFilePath);
            }
            catch (Exception ex)
            {
                result.Errors.Add(Tuple.Create("QuantitationMethod", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileQuantitationMethodLoadError, quantitationMethodName, quantitationMethodFilePath)));
                Log.Info("Load Failed : Quantitation Method Name " + quantitationMethodName);
                Log.Info(ex.Message);
            }

            return result;
        }

        private string GetQuantitationMethodsFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            var quantitationMethodsFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "Quantitation Methods");
            if (!Directory.Exists(quantitationMethodsFolder))
                Directory.CreateDirectory(quantitationMethodsFolder);

            return quantitationMethodsFolder;
        }

        private string GetQuantitationMethodFolder(string quantitationMethodsFolder, string quantitationMethodName)
        {
            if (this.FileProjectContext.IsZipFile)
            {
                var quantitationMethodFolder = Path.Combine(quantitationMethodsFolder, quantitationMethodName);
                if (!Directory.Exists(quantitationMethodFolder))
                    Directory.CreateDirectory(quantitationMethodFolder);

                return quantitationMethodFolder;
            }

            return quantitationMethodsFolder;
        }

        private string GetQuantitationMethodFilePath(string destinationFolder, string quantitationMethodName, bool isEncrypted)
        {
            // .qmf when encrypted, .qmx otherwise; the same SQLite DAO writes either form.
            string fileExtension = isEncrypted ? ".qmf" : ".qmx";
            return FilePathUtility.NextAvailableFilePath(destinationFolder, quantitationMethodName, fileExtension);
        }

        /// <summary>
        /// The result file is written first, then its dependent methods and sample data into the
        /// same per-result folder, then that folder is packaged. Dependent loads add their errors
        /// to migrationResult instead of throwing, so one failed dependent does not stop the rest.
        /// </summary>
        private void LoadQuantitationResult(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var quantitationResultsFolder = this.GetQuantitationResultsFolder();
            var quantitationResultName = migrationData["Name"] as string;
            var quantitationResult = migrationData["QuantitationResultContent"] as IQuantitationResult;
            var quantitationResultFolder = this.GetQuantitationResultFolder(quantitationResultsFolder, quantitationResultName);
            // Unlike the other kinds, a per-result folder (Quantitation Results/<name>) exists in
            // folder mode as well, because dependents are stored beside the result file.
            var quantitationResultFilePath = this.GetQuantitationResultFilePath(quantitationResultFolder, quantitationResultName, this.FileProjectContext.EncryptQuantitationResult);

            try
            {
                this.QuantitationResultSqliteDao.SaveToFile(quantitationResult, quantitationResultFilePath);

                // Dependents are optional. The field may be absent, may not be a
                // List<IMigrationData>, or may be empty, and each of these skips the step.
                if (migrationData.ContainsField("DependentQuantitationMethodsContent"))
                {
                    var dependentQuantMethods = migrationData["DependentQuantitationMethodsContent"] as List<IMigrationData>;
                    if (dependentQuantMethods != null && dependentQuantMethods.Any())
                    {
                        this.LoadQuantitationMethodForQuantitationResult(quantitationResult, quantitationResultFolder, dependentQuantMethods, migrationResult);
                    }
                }

                if (migrationData.ContainsField("DependentSampleDataContent"))
                {
                    var dependentSampleDataList = migrationData["DependentSampleDataContent"] as List<IMigrationData>;
                    if (dependentSampleDataList != null && dependentSampleDataList.Any())
                    {
                        this.LoadSampleDataForQuantitationResult(quantitationResult, quantitationResultFolder, dependentSampleDataList, migrationResult);
                    }
                }

                if (this.FileProjectContext.IsZipFile)
                {
                    var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, quantitationResultName, ".3qexport");
                    ZipFile.CreateFromDirectory(quantitationResultFolder, packageFile);
                }

                // Reads HasErrors on migrationResult itself, so errors added by dependent loads,
                // and any already present, leave IsMigrated false.
                migrationResult.IsMigrated = !migrationResult.HasErrors;
            }
            catch (Exception ex)
            {
                // One QuantitationResult error covers an exception from the result save, the
                // dependents or the packaging. In folder mode any files already written stay in
                // the result folder.
                migrationResult.Errors.Add(Tuple.Create("QuantitationResult", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileQuantitationResultLoadError, quantitationResultName, quantitationResultFilePath)));
                Log.Info("Load Failed : Quantitation Result Name " + quantitationResultName);
                Log.Info(ex.Message);
            }

            if (this.FileProjectContext.IsZipFile)
                Directory.Delete(quantitationResultsFolder, true);
        }

        /// <summary>
        /// For each non-empty entry in MethodFiles, the file name without extension ("Assay1.qmx"
        /// gives "Assay1") is compared ordinally with each dependent's "Name". Every match is
        /// written to the "Quantitation Methods" subfolder of the result folder.
        /// </summary>
        private void LoadQuantitationMethodForQuantitationResult(IQuantitationResult quantitationResult, string quantitationResultFolder, List<IMigrationData> dependentQuantMethods, IMigrationResult migrationResult)
        {
            var quantitationMethodFolder = Path.Combine(quantitationResultFolder, "Quantitation Methods");
            if (!Directory.Exists(quantitationMethodFolder))
                Directory.CreateDirectory(quantitationMethodFolder);

            foreach (var quantitationMethodFile in quantitationResult.MethodFiles)
            {
                // Entries without a file name cannot be matched and are skipped.
                if (string.IsNullOrEmpty(quantitationMethodFile.FileName)) continue;

                var quantitationMethodName = Path.GetFileNameWithoutExtension(quantitationMethodFile.FileName);
                foreach (var dependentQuantMethod in dependentQuantMethods)
                {
                    var quantificationMethodName = dependentQuantMethod["Name"] as string;
                    if (quantitationMethodName != quantificationMethodName) continue;

                    var quantificationMethod = dependentQuantMethod["QuantitationMethodContent"] as IQuantitationMethod;
                    // The file format follows EncryptQuantitationResult rather than
                    // EncryptQuantitationMethod. A method listed twice in MethodFiles is saved
                    // once per listing.
                    migrationResult.Errors.AddRange(this.LoadQuantitationMethod(quantitationMethodName, quantificationMethod, quantitationMethodFolder, this.FileProjectContext.EncryptQuantitationResult).Errors);
                }
            }
        }

        /// <summary>
        /// Returns at once if the result or its DataFiles is null. For each named data file,
        /// FilePathUtility derives a sample name and a run batch name. A dependent entry is saved
        /// only when both equal its "SampleName" and "RunBatchName" fields, compared ordinally.
        /// </summary>
        private void LoadSampleDataForQuantitationResult(IQuantitationResult quantitationResult, string quantitationResultFolder, List<IMigrationData> dependentSampleDataList, IMigrationResult migrationResult)
        {
            if (quantitationResult?.DataFiles == null) return;
            // Not created here; SaveSampleToFile creates Sample Data/<sample> with
            // Directory.CreateDirectory, which also creates any missing parent folders.
            var sampleDataFolder = Path.Combine(quantitationResultFolder, "Sample Data");
            foreach (var dataFile in quantitationResult.DataFiles)
            {
                if (string.IsNullOrEmpty(dataFile.FileName))
                    continue;

                var sampleName = FilePathUtility.GetSampleName(dataFile.FileName);
                var runBatchName = FilePathUtility.GetBatchName(dataFile.FileName);

                foreach (var dependentSampleData in dependentSampleDataList)
                {
                    var fileSampleName = dependentSampleData["SampleName"] as string;
                    var fileRunBatchName = dependentSampleData["RunBatchName"] as string;

                    if (sampleName != fileSampleName || runBatchName != fileRunBatchName)
                        continue;

                    // Header and data files of bundled samples use EncryptQuantitationResult.
                    migrationResult.Errors.AddRange(this.SaveSampleToFile(sampleDataFolder, dependentSampleData, this.FileProjectContext.EncryptQuantitationResult).Errors);
                }
            }
        }

        private string GetQuantitationResultsFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            var quantitationResultsFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "Quantitation Results");
            if (!Directory.Exists(quantitationResultsFolder))
                Directory.CreateDirectory(quantitationResultsFolder);

            return quantitationResultsFolder;
        }

        /// <summary>
        /// Always creates the per-result folder, in both modes.
        /// </summary>
        private string GetQuantitationResultFolder(string quantitationResultsFolder, string quantitationResultName)
        {
            var quantitationResultFolder = Path.Combine(quantitationResultsFolder, quantitationResultName);
            if (!Directory.Exists(quantitationResultFolder))
                Directory.CreateDirectory(quantitationResultFolder);

            return quantitationResultFolder;
        }

        private string GetQuantitationResultFilePath(string destinationFolder, string quantitationResultName, bool isEncrypted)
        {
            // .rpf when encrypted, .rpx otherwise.
            string fileExtension = isEncrypted ? ".rpf" : ".rpx";
            return FilePathUtility.NextAvailableFilePath(destinationFolder, quantitationResultName, fileExtension);
        }

        /// <summary>
        /// Uses the same save-then-package order as the LC method load, with
        /// TemplateBatchXmlHelper. There is no encrypted variant: the extension is always .xml.
        /// </summary>
        private void LoadTemplateBatch(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var templateBatchesFolder = this.GetTemplateBatchesFolder();
            var templateBatchName = migrationData["Name"] as string;
            var templateBatch = migrationData["TemplateBatchContent"] as ITemplateBatch;
            var templateBatchFolder = this.GetTemplateBatchFolder(templateBatchesFolder, templateBatchName);
            var templateBatchFilePath = FilePathUtility.NextAvailableFilePath(templateBatchFolder, templateBatchName, ".xml");

            try
            {
                this.TemplateBatchXmlHelper.SaveToFile(templateBatch, templateBatchFilePath);
                if (this.FileProjectContext.IsZipFile)
                {
                    var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, templateBatchName, ".3qexport");
                    ZipFile.CreateFromDirectory(templateBatchFolder, packageFile);
                }

                migrationResult.IsMigrated = true;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("BatchTemplate", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileBatchTemplateLoadError, templateBatchName, templateBatchFilePath)));
                Log.Info("Load Failed : Template Batch Name " + templateBatchName);
                Log.Info(ex.Message);
            }
        }

        /// <summary>
        /// Folder mode uses DestinationFolder/Batch Templates; zip mode uses a fresh temporary
        /// folder.
        /// </summary>
        private string GetTemplateBatchesFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            var templateBatchesFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "Batch Templates");
            if (!Directory.Exists(templateBatchesFolder))
                Directory.CreateDirectory(templateBatchesFolder);

            return templateBatchesFolder;
        }

        private string GetTemplateBatchFolder(string templateBatchesFolder, string templateBatchName)
        {
            if (this.FileProjectContext.IsZipFile)
            {
                var templateBatchFolder = Path.Combine(templateBatchesFolder, templateBatchName);
                if (!Directory.Exists(templateBatchFolder))
                    Directory.CreateDirectory(templateBatchFolder);

                return templateBatchFolder;
            }

            return templateBatchesFolder;
        }

        /// <summary>
        /// Writes the run batch XML into its own folder under "Acquired Data" or a temporary
        /// folder, saves matching sample data beside it and, in zip mode, packages that folder.
        /// Sample errors go on migrationResult, so IsMigrated ends false if any sample failed.
        /// </summary>
        private void LoadRunBatch(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var runBatchesFolder = this.GetRunBatchesFolder();
            var runBatchName = migrationData["Name"] as string;
            var runBatch = migrationData["RunBatchContent"] as IRunBatch;
            var runBatchFolder = this.GetRunBatchFolder(runBatchesFolder, runBatchName);
            // The batch folder always exists because sample subfolders are created inside it in
            // both modes.
            var runBatchFilePath = FilePathUtility.NextAvailableFilePath(runBatchFolder, runBatchName, ".xml");

            try
            {
                this.RunBatchXmlHelper.SaveToFile(runBatch, runBatchFilePath);

                if (migrationData.ContainsField("DependentSampleDataContent"))
                {
                    var dependentSampleDataList = migrationData["DependentSampleDataContent"] as List<IMigrationData>;
                    if (dependentSampleDataList != null && dependentSampleDataList.Any())
                    {
                        this.LoadSampleDataForRunBatch(runBatch, runBatchFolder, dependentSampleDataList, migrationResult);
                    }
                }

                if (this.FileProjectContext.IsZipFile)
                {
                    var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, runBatchName, ".3qexport");
                    // An existing file at the chosen package path is deleted first, since
                    // ZipFile.CreateFromDirectory throws an IOException when the destination file
                    // already exists.
                    if (File.Exists(packageFile))
                        File.Delete(packageFile);

                    ZipFile.CreateFromDirectory(runBatchFolder, packageFile);
                }

                migrationResult.IsMigrated = !migrationResult.HasErrors;
            }
            catch (Exception ex)
            {
                migrationResult.Errors.Add(Tuple.Create("RunBatch", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileRunBatchLoadError, runBatchName, runBatchFilePath)));
                Log.Info("Load Failed : Run Batch Name " + runBatchName);
                Log.Info(ex.Message);
            }

            if (this.FileProjectContext.IsZipFile)
                Directory.Delete(runBatchesFolder, true);
        }

        /// <summary>
        /// Skips everything if the batch or its QueueSampleItems is null. For each queued sample,
        /// the sample and batch names come from its data file path, and every dependent entry whose
        /// "SampleName" and "RunBatchName" both match is saved into the run batch folder, one
        /// subfolder per sample.
        /// </summary>
        private void LoadSampleDataForRunBatch(IRunBatch runBatch, string runBatchFolder, List<IMigrationData> dependentSampleDataList, IMigrationResult migrationResult)
        {
            if (runBatch?.QueueSampleItems == null) return;
            foreach (var queueSampleItem in runBatch.QueueSampleItems)
            {
                // The path chain is read without null checks, so each queued item needs a
                // WritableQueueSampleItem and a SampleItem; items with an empty path are skipped.
                var irdFilePath = queueSampleItem.WritableQueueSampleItem.SampleItem.DataFilePath;
                if (string.IsNullOrEmpty(irdFilePath)) continue;

                var sampleName = FilePathUtility.GetSampleName(irdFilePath);
                var runBatchName = FilePathUtility.GetBatchName(irdFilePath);
                foreach (var dependentSampleData in dependentSampleDataList)
                {
                    var fileSampleName = dependentSampleData["SampleName"] as string;
                    var fileRunBatchName = dependentSampleData["RunBatchName"] as string;

                    if (sampleName != fileSampleName || runBatchName != fileRunBatchName)
                        continue;

                    // Sample files written with a run batch use EncryptSampleData.
                    migrationResult.Errors.AddRange(this.SaveSampleToFile(runBatchFolder, dependentSampleData, this.FileProjectContext.EncryptSampleData).Errors);
                }
            }
        }

        private string GetRunBatchesFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            // Run batches and tune batches share the "Acquired Data" folder in folder mode.
            var runBatchesFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "Acquired Data");
            if (!Directory.Exists(runBatchesFolder))
                Directory.CreateDirectory(runBatchesFolder);

            return runBatchesFolder;
        }

        private string GetRunBatchFolder(string runBatchesFolder, string runBatchName)
        {
            var runBatchFolder = Path.Combine(runBatchesFolder, runBatchName);
            if (!Directory.Exists(runBatchFolder))
                Directory.CreateDirectory(runBatchFolder);

            return runBatchFolder;
        }

        /// <summary>
        /// Standalone samples are stored in a folder named from the item's "RunBatchName" and saved
        /// with EncryptSampleData. A recorded save error returns before packaging and leaves
        /// IsMigrated unset. In folder mode a successful save ends at IsMigrated = true.
        /// </summary>
        private void LoadTuneBatch(IMigrationData migrationData, IMigrationResult migrationResult)
        {
            var tuneBatchesFolder = this.GetTuneBatchesFolder();

            var tuneBatchName = migrationData["RunBatchName"] as string;
            var tuneBatchFolder = this.GetTuneBatchFolder(tuneBatchesFolder, tuneBatchName);

            var result = this.SaveSampleToFile(tuneBatchFolder, migrationData, this.FileProjectContext.EncryptSampleData);
            if (result.HasErrors)
            {
                migrationResult.Errors.AddRange(result.Errors);
                // Returning here skips both packaging and folder deletion.
                return;
            }

            if (!this.FileProjectContext.IsZipFile)
            {
                migrationResult.IsMigrated = true;
                return;
            }

            // The package is named after the batch, so samples of one batch loaded separately each
            // produce a package from the same name.
            var packageFile = FilePathUtility.NextAvailableFilePath(this.FileProjectContext.DestinationFolder, tuneBatchName, ".3qexport");
            if (File.Exists(packageFile))
                File.Delete(packageFile);

            // After packaging, zip mode deletes only the per-batch folder.
            ZipFile.CreateFromDirectory(tuneBatchFolder, packageFile);
            Directory.Delete(tuneBatchFolder, true);
            migrationResult.IsMigrated = true;
        }

        private string GetTuneBatchesFolder()
        {
            if (this.FileProjectContext.IsZipFile)
                return FilePathUtility.GetTemporaryDirectory();

            var tuneBatchesFolder = Path.Combine(this.FileProjectContext.DestinationFolder, "Acquired Data");
            if (!Directory.Exists(tuneBatchesFolder))
                Directory.CreateDirectory(tuneBatchesFolder);

            return tuneBatchesFolder;
        }

        private string GetTuneBatchFolder(string tuneBatchesFolder, string tuneBatchName)
        {
            var tuneBatchFolder = Path.Combine(tuneBatchesFolder, tuneBatchName);
            if (!Directory.Exists(tuneBatchFolder))
                Directory.CreateDirectory(tuneBatchFolder);

            return tuneBatchFolder;
        }

        /// <summary>
        /// Writes one sample into &lt;destinationFolder&gt;/&lt;SampleName&gt;/ as a header file, a
        /// data file and one file per device listed in the header. Needs "SampleName",
        /// "RunBatchName", "SampleHeaderContent" and "SampleDataContent". Exceptions are caught and
        /// returned as a single Sample error.
        /// </summary>
        private IMigrationResult SaveSampleToFile(string destinationFolder, IMigrationData migrationData, bool isEncrypted)
        {
            var sampleName = migrationData["SampleName"] as string;
            var runBatchName = migrationData["RunBatchName"] as string;
            var sampleDataHeader = migrationData["SampleHeaderContent"] as ISampleDataHeaderContent;
            var sampleData = migrationData["SampleDataContent"] as ISampleData;

            var result = new MigrationResult(sampleName);
            // If any required field is missing, empty or of the wrong type, nothing is written and
            // the result has no errors, so no caller records a failure for such an item.
            if (string.IsNullOrEmpty(sampleName) || string.IsNullOrEmpty(runBatchName) || sampleDataHeader == null || sampleData == null) return result;

            var sampleDataFolder = Path.Combine(destinationFolder, sampleName);
            if (!Directory.Exists(sampleDataFolder))
                Directory.CreateDirectory(sampleDataFolder);

            try
            {
                // The header is written first, then the main data. When isEncrypted is false,
                // SaveSampleDataToFile throws NotSupportedException, which the catch records as a
                // Sample error with the header file already on disk.
                this.SaveSampleDataHeaderToFile(sampleDataHeader, sampleName, sampleDataFolder, isEncrypted);
                this.SaveSampleDataToFile(sampleData, sampleName, sampleDataFolder, isEncrypted);

                // A header without DeviceDataInformations or its list ends here with header and
                // data written and no device files.
                var deviceDataInfos = sampleDataHeader.DeviceDataInformations?.DeviceDataInformation;
                if (deviceDataInfos == null)
                    return result;

                foreach (var deviceDataInfo in deviceDataInfos)
                {
                    // Device content is looked up on the same migration item, using the device
                    // name as the field key; devices with no such field are skipped.
                    if (!migrationData.ContainsField(deviceDataInfo.DeviceName))
                        continue;

                    var deviceData = migrationData[deviceDataInfo.DeviceName] as ISampleData;
                    // Device files use EncryptSampleData from the context, not the isEncrypted
                    // argument.
                    this.SaveDeviceDataToFile(deviceData, deviceDataInfo, sampleName, sampleDataFolder, this.FileProjectContext.EncryptSampleData);
                }
            }
            catch (Exception ex)
            {
                result.Errors.Add(Tuple.Create("Sample", "LoadFailed", string.Format(GalleVan.Common.DataMigration.Implementation.Properties.Resources.FileSampleLoadError, sampleName)));
                Log.Info("Load Failed : Run Batch Name " + runBatchName + ", Sample Name " + sampleName);
                Log.Info(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Encrypted headers are serialized and written through DataXmlWriter to
        /// &lt;sample&gt;.idh. Plain headers go to &lt;sample&gt;.idh.txt through the helper's
        /// SaveToFile, after any existing file at that path is deleted.
        /// </summary>
        private void SaveSampleDataHeaderToFile(ISampleDataHeaderContent sampleDataHeader, string sampleName, string destinationFolder, bool isEncrypted)
        {
            if (sampleDataHeader == null)
                return;

            var irdHeaderDataFilePath = this.GetIdhDataFilePath(sampleName, destinationFolder, isEncrypted);
            if (isEncrypted)
            {
                var xmlData = SampleDataHeaderContentXmlHelper.Serialize(sampleDataHeader);
                DataXmlWriter.SaveXmlToFile(xmlData, irdHeaderDataFilePath);
            }
            else
            {
                if (File.Exists(irdHeaderDataFilePath))
                    File.Delete(irdHeaderDataFilePath);

                SampleDataHeaderContentXmlHelper.SaveToFile(sampleDataHeader, irdHeaderDataFilePath);
            }
        }

        /// <summary>
        /// Returns silently for null data or an empty name. Only the encrypted binary form (.ird)
        /// is written; a request for the plain form throws NotSupportedException.
        /// </summary>
        private void SaveSampleDataToFile(ISampleData sampleData, string sampleName, string destinationFolder, bool isEncrypted)
        {
            if (sampleData == null || string.IsNullOrEmpty(sampleName))
                return;

            var irdDataFilePath = this.GetIrdDataFilePath(sampleName, destinationFolder, isEncrypted);
            if (isEncrypted)
            {
                this.SaveSampleDataToEncryptedFile(irdDataFilePath, sampleData);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Written like the main sample data, but the file is named
        /// &lt;sample&gt;_&lt;FileIndex&gt;. For sample "S1" and FileIndex 2, an encrypted write
        /// goes to S1_2.ird.
        /// </summary>
        private void SaveDeviceDataToFile(ISampleData deviceData, IDeviceDataInformation deviceDataInfo, string sampleName, string destinationFolder, bool isEncrypted)
        {
            if (deviceData == null || deviceDataInfo == null || string.IsNullOrEmpty(sampleName))
                return;

            var deviceDataFilePath = this.GetDeviceDataFilePath(deviceDataInfo, sampleName, destinationFolder, isEncrypted);
            if (isEncrypted)
            {
                this.SaveSampleDataToEncryptedFile(deviceDataFilePath, deviceData);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Opens the writer on the path, converts the sample content to binary and writes it; the
        /// using block disposes the writer even if a step throws.
        /// </summary>
        private void SaveSampleDataToEncryptedFile(string sampleDataFilePath, ISampleData sampleData)
        {
            using (var dataBinaryWriter = new DataBinaryWriter())
            {
                dataBinaryWriter.Open(sampleDataFilePath);
                var binaryContents = dataBinaryWriter.ConvertContent(sampleData.Content);
                dataBinaryWriter.WriteContent(binaryContents);
            }
        }

        /// <summary>
        /// Unlike method and result files, sample paths are fixed (&lt;sample&gt;.ird or .ird.csv)
        /// rather than taken from NextAvailableFilePath, so a second write for the same sample
        /// targets the same file.
        /// </summary>
        private string GetIrdDataFilePath(string sampleName, string destinationFolder, bool isEncrypted)
        {
            string irdFileExtension = isEncrypted ? ".ird" : ".ird.csv";
            return Path.Combine(destinationFolder, sampleName + irdFileExtension);
        }

        private string GetIdhDataFilePath(string sampleName, string destinationFolder, bool isEncrypted)
        {
            var idhFileExtension = isEncrypted ? ".idh" : ".idh.txt";
            return Path.Combine(destinationFolder, sampleName + idhFileExtension);
        }

        private string GetDeviceDataFilePath(IDeviceDataInformation deviceDataInfo, string sampleName, string destinationFolder, bool isEncrypted)
        {
            string irdFileExtension = isEncrypted ? ".ird" : ".ird.csv";
            return Path.Combine(destinationFolder, $"{sampleName}_{deviceDataInfo.FileIndex}{irdFileExtension}");
        }

        /// <summary>
        /// No work here; each load method removes its own temporary folders.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
