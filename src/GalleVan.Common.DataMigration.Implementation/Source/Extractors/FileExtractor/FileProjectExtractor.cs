/*
 * Turns one migration input item into an IMigrationData record by dispatching on its MigrationType
 * and file extension, accepting each kind either as a plain file or as a ".3qexport" zip archive.
 * Archives are unpacked into a fresh temporary directory, a file with the expected extension is
 * located there, and the same FromFile routine used for plain files reads it before the directory
 * is deleted. Each FromFile routine checks existence and extension, skips names this instance has
 * already handled, reads the content through an XML helper, SQLite DAO or binary reader, and
 * returns a MigrationDataDictionary with string keys. Quantitation results and run batches also
 * pull in dependent quantitation methods and sample data, so the per-instance lists of handled
 * names, shared by every call, decide which items are produced and under which parent. Problems
 * are appended to the caller's migrationResult as (catalog, error type, message) tuples and the
 * method returns null; some details go only to the logs.
 */
using GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation;
using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Source;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Extractors;
using GalleVan.Common.DataMigration.Implementation.Common;
using GalleVan.Common.DataMigration.Implementation.Properties;
using GalleVan.Common.DataReaderWriter;
using GalleVan.Common.Domain.Acquisition.Utilities;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Contracts.SmartQueue;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using log4net;
using GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation.Dao;
using IRunBatch = GalleVan.Common.Domain.Contracts.Acquisition.Batch.IRunBatch;

namespace GalleVan.Common.DataMigration.Implementation.Source.Extractors.FileExtractor
{
    /// <summary>
    /// Holds no per-call state beyond the duplicate-tracking lists, so one instance should serve a
    /// whole migration run if duplicates across items are to be skipped.
    /// </summary>
    public class FileProjectExtractor : ExtractorBase
    {
        /// <summary>
        /// Diagnostic logger named after this class through reflection; it receives the exception
        /// messages that the user-facing errors leave out.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Separate named logger for user-facing notes about dependent samples that are missing or
        /// could not be parsed; these notes are not added to migrationResult.
        /// </summary>
        private static readonly ILog ImportLog = LogManager.GetLogger("ImportLogger");
      
        /// <summary>
        /// Names (file name without extension) of LC methods already extracted; a second file with
        /// the same name in any folder is skipped and returns null.
        /// </summary>
        private readonly List<string> _migratedLcMethods = new List<string>();
        /// <summary>
        /// Same duplicate rule as the LC list, kept separate so an LC and an MS method with one
        /// name do not block each other.
        /// </summary>
        private readonly List<string> _migratedMsMethods = new List<string>();
        /// <summary>
        /// Shared by standalone quantitation method extraction and by the dependency walk of
        /// quantitation results, so a method is produced only by whichever path reaches it first.
        /// </summary>
        private readonly List<string> _migratedQuantitationMethods = new List<string>();
        /// <summary>
        /// Quantitation result names already extracted; the name is recorded before dependents are
        /// gathered.
        /// </summary>
        private readonly List<string> _migratedQuantitationResults = new List<string>();
        /// <summary>
        /// Batch template names already extracted; checked only after the path passes validation.
        /// </summary>
        private readonly List<string> _migratedBatchTemplates = new List<string>();
        /// <summary>
        /// Run batch names, taken from the folder that holds the batch XML rather than from the
        /// file name, so renamed batch files still collide when their folders match.
        /// </summary>
        private readonly List<string> _migratedRunBatches = new List<string>();
        /// <summary>
        /// Full paths of .ird data files already extracted; this key, not the sample name, is what
        /// stops a sample from being produced twice by run batches, quantitation results or direct
        /// sample imports.
        /// </summary>
        private readonly List<string> _migratedSampleDataFilePath = new List<string>();

        public FileProjectExtractor(IProjectMigrationSource migrationSource) : base(migrationSource)
        {
        }

        /// <summary>
        /// Cast with "as", so it yields null when the source is not a project source; reading
        /// ProjectName then throws inside the FromFile try blocks and is reported as a generic
        /// failure.
        /// </summary>
        protected IProjectMigrationSource ProjectMigrationSource
        {
            get { return MigrationSource as IProjectMigrationSource; }
        }

        protected FileProjectSourceContext FileSourceContext
        {
            get { return MigrationSource.SourceContext as FileProjectSourceContext; }
        }

        /// <summary>
        /// Routes an input item to the extractor for its kind; each extractor then picks the
        /// plain-file or zip path from the locator's extension.
        /// </summary>
        public override IMigrationData Extract(MigrationInputItem input, IMigrationResult migrationResult)
        {
            // The locator is treated as a file system path by every extractor below.
            var locator = input.ItemLocator;
            
            // TuneBatchSample and Sample both go to sample extraction; they differ only in the
            // "SampleDataType" value written to the result.
            switch (input.MigrationType)
            {
                case MigrationType.MsMethod:
                    return ExtractMsMethod(locator, migrationResult);
                case MigrationType.LcMethod:
                    return ExtractLcMethod(locator, migrationResult);
                case MigrationType.BatchTemplate:
                    return ExtractBatchTemplate(locator, migrationResult);
                case MigrationType.QuantitationMethod:
                    return ExtractQuantitationMethod(locator, migrationResult);
                case MigrationType.QuantitationResult:
                    return ExtractQuantitationResult(locator, migrationResult);
                case MigrationType.RunBatch:
                    return ExtractRunBatch(locator, migrationResult);
                case MigrationType.TuneBatchSample:
                    return ExtractTuneBatchSample(locator, migrationResult);
                case MigrationType.Sample:
                    return ExtractRunBatchSample(locator, migrationResult);
                // Any other migration type yields null without recording an error, so unsupported
                // kinds pass through silently.
                default:
                    return null;
            }
        }
        #region LC
        /// <summary>
        /// XML reader for LC method files, created once per extractor and reused by every LC call.
        /// </summary>
        private LcMethodXmlHelper LcMethodXmlHelper { get; } = new LcMethodXmlHelper();
        /// <summary>
        /// An unknown extension returns null with no error; only ".method" and ".3qexport" are
        /// handled, and the match is case-sensitive.
        /// </summary>
        private IMigrationData ExtractLcMethod(string lcMethodFile, IMigrationResult migrationResult)
        {
            // Path.GetExtension keeps the leading dot, so the cases must include it, and
            // "X.METHOD" would fall to the default branch.
            switch (Path.GetExtension(lcMethodFile))
            {
                case ".method":
                    // For a plain file, the file path is passed as its own zip path so error
                    // messages name the file itself.
                    return ExtractLcMethodFromFile(lcMethodFile, migrationResult, lcMethodFile);

                case ".3qexport":
                    return ExtractLcMethodFromZipFile(lcMethodFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unpacks an LC archive to a temporary directory, requires a top-level ".method" file, and
        /// reads it through the plain-file routine.
        /// </summary>
        private IMigrationData ExtractLcMethodFromZipFile(string lcMethodZipFilePath, IMigrationResult migrationResult)
        {
            // Checked before a temporary directory is created, so a missing archive leaves nothing
            // to clean up.
            if (!File.Exists(lcMethodZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.LcMethod,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileLcMethodZipNotExistError, lcMethodZipFilePath)));

                return null;
            }

            // A new randomly named folder under the system temp path; the finally block below
            // deletes it recursively on every exit from the try.
            var tempDirectory = GetTemporaryDirectory();
            try
            {
                // ExtractToDirectory throws if the archive is not a valid zip; that lands in the
                // catch below and becomes the generic "Failed to import file!" error.
                ZipFile.ExtractToDirectory(lcMethodZipFilePath, tempDirectory);
                // Returns true, after recording an IllegalSource error, when the extracted top
                // level holds no files at all, for example an archive that only contains folders.
                if (IsProjectZipFile(
                    MigrationResultCatalog.LcMethod,
                    migrationResult,
                    tempDirectory,
                    lcMethodZipFilePath,
                    Resources.LCMethod))
                {
                    return null;
                }

                // Only the top level is searched, so a ".method" file inside a subfolder is not
                // found; if several match, the first one returned is used.
                string lcMethodFile = Directory.GetFiles(tempDirectory, "*.method", SearchOption.TopDirectoryOnly).
                                          FirstOrDefault();

                // Throwing the "InvalidFile" message routes this case into the catch below, which
                // turns it into the wrong-location error naming the archive.
                if (lcMethodFile == null)
                {
                    // The catch tells exceptions apart only by this exact message text, so it must
                    // stay identical in the throw and in the comparison.
                    throw new Exception("InvalidFile");
                }

                // The archive path travels as the third argument so any wrong-location error
                // inside points at the archive the user picked, not at the temporary copy.
                return ExtractLcMethodFromFile(lcMethodFile, migrationResult, lcMethodZipFilePath);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a corrupt archive, is reported with a fixed English
                // message and the exception details are not logged here.
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.LcMethod,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.LCMethod, lcMethodZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.LcMethod,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
            }
            finally
            {
                // Runs after the return value of the try has been computed, so the LC content has
                // already been read into memory before the extracted copy disappears.
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }
        /// <summary>
        /// Validates, de-duplicates by name, and reads an LC method file; lcMethodZipFilePath is
        /// used only to choose the path shown in error messages.
        /// </summary>
        private IMigrationData ExtractLcMethodFromFile(string lcMethodFilePath, IMigrationResult migrationResult, string lcMethodZipFilePath)
        {
            // Requires the file to exist and to end with ".method" in any letter case; a failure
            // is copied into migrationResult and null is returned.
            var validationResult = ValidateFilePath(
                lcMethodFilePath,
                MigrationType.LcMethod);

            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }

            // Example: "C:\Proj\LC Methods\Gradient A.method" gives the name "Gradient A", which
            // is both the duplicate key and the "Name" value.
            var methodName = Path.GetFileNameWithoutExtension(lcMethodFilePath);
            // A duplicate is skipped silently, with no error, so the caller sees null just as for
            // a failure.
            if (_migratedLcMethods.Contains(methodName))
            {
                return null;
            }

            try
            {
                // Read before the name is recorded, so a file that fails to parse does not block a
                // later file with the same name.
                var lcMethod = LcMethodXmlHelper.ReadFromFile(lcMethodFilePath);

                // The returned dictionary stores the parsed content under "LcMethodContent"
                // together with the project name and method name.
                _migratedLcMethods.Add(methodName);
                return new MigrationDataDictionary(MigrationType.LcMethod)
                {
                    ["Project"] = ProjectMigrationSource.ProjectName,
                    ["Name"] = methodName,
                    ["LcMethodContent"] = lcMethod
                };
            }
            catch (Exception ex)
            {
                // Either branch of the comparison yields the third argument, which equals the file
                // path for plain-file calls and the archive path for zip calls.
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.LcMethod,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation,
                            Resources.LCMethod,
                            lcMethodZipFilePath == lcMethodFilePath ? lcMethodFilePath : lcMethodZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.LcMethod,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
                // The file path and exception message go only to the diagnostic log; the
                // user-facing error keeps a fixed text.
                Log.Info("Extract Failed : Lc Method File " + lcMethodFilePath);
                Log.Info(ex.Message);
            }
            return null;
        }

        #endregion LC

        #region MS

        /// <summary>
        /// XML reader for MS method files, created once and reused across calls.
        /// </summary>
        private MsMethodXmlHelper MsMethodXmlHelper { get; } = new MsMethodXmlHelper();

        /// <summary>
        /// Mirrors the LC dispatcher; MS methods also use the ".method" extension, so the caller's
        /// MigrationType alone decides which reader is used.
        /// </summary>
        private IMigrationData ExtractMsMethod(string msMethodFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(msMethodFile))
            {
                case ".method":
                    return ExtractMsMethodFromFile(msMethodFile, migrationResult, msMethodFile);

                case ".3qexport":
                    return ExtractMsMethodFromZipFile(msMethodFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Same flow as the LC routine: validate, skip known names, parse, record the name, return
        /// the "MsMethodContent" dictionary.
        /// </summary>
        private IMigrationData ExtractMsMethodFromFile(string msMethodFilePath, IMigrationResult migrationResult, string msMethodZipFilePath)
        {
            var validationResult = ValidateFilePath(
                msMethodFilePath,
                MigrationType.MsMethod);

            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }

            // The name is the file name without extension, so files of the same name in different
            // folders count as one method.
            var methodName = Path.GetFileNameWithoutExtension(msMethodFilePath);
            if (_migratedMsMethods.Contains(methodName))
            {
                return null;
            }

            try
            {
                var msMethod = MsMethodXmlHelper.ReadFromFile(msMethodFilePath);

                _migratedMsMethods.Add(methodName);
                return new MigrationDataDictionary(MigrationType.MsMethod)
                {
                    ["Project"] = ProjectMigrationSource.ProjectName,
                    ["Name"] = methodName,
                    ["MsMethodContent"] = msMethod
                };
            }
            catch (Exception ex)
            {
                // The message names the third argument, which is the archive path for zip calls
                // and the file itself otherwise.
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.MsMethod,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation,
                            Resources.MSMethod,
                            msMethodZipFilePath == msMethodFilePath ? msMethodFilePath : msMethodZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.MsMethod,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
                Log.Info("Extract Failed : Ms Method File " + msMethodFilePath);
                Log.Info(ex.Message);
            }

            return null;
        }
        /// <summary>
        /// Unpacks an MS archive and reads its first top-level ".method" file, with the same
        /// temporary-directory and error handling as the LC archive routine.
        /// </summary>
        private IMigrationData ExtractMsMethodFromZipFile(string msMethodZipFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(msMethodZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.MsMethod,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileMsMethodZipNotExistError, msMethodZipFilePath)));

                return null;
            }

            // Deleted in the finally block whether extraction succeeds, returns early or throws.
            var tempDirectory = GetTemporaryDirectory();
            try
            {
                ZipFile.ExtractToDirectory(msMethodZipFilePath, tempDirectory);
                if (IsProjectZipFile(
                    MigrationResultCatalog.MsMethod,
                    migrationResult,
                    tempDirectory,
                    msMethodZipFilePath,
                    Resources.MSMethod))
                {
                    return null;
                }

                // Top level only; a file nested deeper in the archive is reported as a
                // wrong-location error.
                string msMethodFile = Directory.GetFiles(tempDirectory, "*.method", SearchOption.TopDirectoryOnly).
                    FirstOrDefault();

                if (msMethodFile == null)
                {
                    throw new Exception("InvalidFile");
                }

                return ExtractMsMethodFromFile(msMethodFile, migrationResult, msMethodZipFilePath);
            }
            catch (Exception ex)
            {
                // Only the "InvalidFile" sentinel produces the wrong-location message; everything
                // else becomes the generic failure text.
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.MsMethod,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.MSMethod, msMethodZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.MsMethod,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
            }
            finally
            {
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }
        #endregion

        #region Quantitation Method
        /// <summary>
        /// SQLite access object that reads ".qmf" quantitation method files; also used for methods
        /// found as dependencies of quantitation results.
        /// </summary>
        private QuantitationMethodSqliteDao QuantitationMethodSqliteDao { get; } = new QuantitationMethodSqliteDao();
        /// <summary>
        /// Public so it can be called directly as well as through Extract; only ".qmf" and
        /// ".3qexport" are handled.
        /// </summary>
        public IMigrationData ExtractQuantitationMethod(string quantitationMethodFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(quantitationMethodFile))
            {
                case ".qmf":
                    return ExtractQuantitationMethodFromFile(quantitationMethodFile, migrationResult, quantitationMethodFile);

                case ".3qexport":
                    return ExtractQuantitationMethodFromZipFile(quantitationMethodFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unpacks a quantitation method archive and reads its first top-level ".qmf" file through
        /// the plain-file routine.
        /// </summary>
        private IMigrationData ExtractQuantitationMethodFromZipFile(string quantitationMethodZipFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(quantitationMethodZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.QuantitationMethod,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileQuantitationMethodZipNotExistError, quantitationMethodZipFilePath)));

                return null;
            }

            var tempDirectory = GetTemporaryDirectory();
            try
            {
                ZipFile.ExtractToDirectory(quantitationMethodZipFilePath, tempDirectory);
                if (IsProjectZipFile(
                    MigrationResultCatalog.QuantitationMethod,
                    migrationResult,
                    tempDirectory,
                    quantitationMethodZipFilePath,
                    Resources.QuantitationMethod))
                {
                    return null;
                }

                // Top-level search; IsNullOrEmpty covers the null that FirstOrDefault returns when
                // nothing matches.
                string file = Directory.GetFiles(tempDirectory, "*.qmf", SearchOption.TopDirectoryOnly).
                    FirstOrDefault();
                if (string.IsNullOrEmpty(file))
                {
                    throw new Exception("InvalidFile");
                }

                return ExtractQuantitationMethodFromFile(file, migrationResult, quantitationMethodZipFilePath);
            }
            catch (Exception ex)
            {
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationMethod,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.QuantitationMethod, quantitationMethodZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationMethod,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
            }
            finally
            {
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }
        /// <summary>
        /// Validates and reads one ".qmf" file; called for user-selected files and for each
        /// dependent method of a quantitation result.
        /// </summary>
        private IMigrationData ExtractQuantitationMethodFromFile(string quantitationMethodFilePath, IMigrationResult migrationResult, string quantitationMethodZipFilePath)
        {
            var validationResult = ValidateFilePath(
                quantitationMethodFilePath,
                MigrationType.QuantitationMethod);

            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }

            // The duplicate key is the bare file name, so a method already produced standalone is
            // not produced again as a dependency and vice versa.
            var quantitationMethodName = Path.GetFileNameWithoutExtension(quantitationMethodFilePath);
            if (_migratedQuantitationMethods.Contains(quantitationMethodName))
            {
                return null;
            }

            try
            {
                // The name is recorded only after this read succeeds, so an unreadable file can be
                // retried by a later call.
                var quantitationMethod = QuantitationMethodSqliteDao.ReadFromFile(quantitationMethodFilePath);
                _migratedQuantitationMethods.Add(quantitationMethodName);
                return new MigrationDataDictionary(MigrationType.QuantitationMethod)
                {
                    ["Project"] = ProjectMigrationSource.ProjectName,
                    ["Name"] = quantitationMethodName,
                    ["QuantitationMethodContent"] = quantitationMethod,
                };
            }
            catch (Exception ex)
            {
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationMethod,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.QuantitationMethod,
                            quantitationMethodZipFilePath == quantitationMethodFilePath ? quantitationMethodFilePath : quantitationMethodZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationMethod,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));

                }

                Log.Info("Extract Failed : Quantitation Method File " + quantitationMethodFilePath);
                Log.Info(ex.Message);
            }
            return null;
        }
        #endregion

        #region Quantitation Result
        /// <summary>
        /// SQLite access object that reads ".rpf" quantitation result files.
        /// </summary>
        private QuantitationResultSqliteDao QuantitationResultSqliteDao { get; } = new QuantitationResultSqliteDao();

        /// <summary>
        /// Handles ".rpf" files and ".3qexport" archives; other extensions return null without an
        /// error.
        /// </summary>
        public IMigrationData ExtractQuantitationResult(string quantitationResultFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(quantitationResultFile))
            {
                case ".rpf":
                    return ExtractQuantitationResultFromFile(quantitationResultFile, migrationResult, quantitationResultFile);

                case ".3qexport":
                    return ExtractQuantitationResultFromZipFile(quantitationResultFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unpacks a quantitation result archive; unlike the method archives, the ".rpf" file may
        /// sit in any subfolder.
        /// </summary>
        private IMigrationData ExtractQuantitationResultFromZipFile(string quantitationResultZipFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(quantitationResultZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.QuantitationResult,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileQuantitationResultZipNotExistError, quantitationResultZipFilePath)));

                return null;
            }

            var tempDirectory = GetTemporaryDirectory();
            try
            {
                ZipFile.ExtractToDirectory(quantitationResultZipFilePath, tempDirectory);
                if (IsProjectZipFile(
                    MigrationResultCatalog.QuantitationResult,
                    migrationResult,
                    tempDirectory,
                    quantitationResultZipFilePath,
                    Resources.QuantitationResults))
                {
                    return null;
                }

                // AllDirectories means the first ".rpf" anywhere in the archive is used, which
                // lets the dependency lookups below find sibling folders inside the same extracted
                // tree.
                string file = Directory.GetFiles(tempDirectory, "*.rpf", SearchOption.AllDirectories).
                    FirstOrDefault();
                if (string.IsNullOrEmpty(file))
                {
                    throw new Exception("InvalidFile");
                }

                // The extracted file is passed as its own third argument, so a wrong-location
                // error raised inside names the temporary file rather than the archive.
                return ExtractQuantitationResultFromFile(file, migrationResult, file);
            }
            catch (Exception ex)
            {
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationResult,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.QuantitationResults, quantitationResultZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationResult,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
            }
            finally
            {
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }

        /// <summary>
        /// Reads a quantitation result and bundles it with the quantitation methods and sample data
        /// it refers to, looked up relative to the result file's location.
        /// </summary>
        private IMigrationData ExtractQuantitationResultFromFile(string quantitationResultFilePath, IMigrationResult migrationResult, string quantitationResultZipFilePath)
        {
            var validationResult = ValidateFilePath(
                quantitationResultFilePath,
                MigrationType.QuantitationResult);

            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }

            var quantitationResultName = Path.GetFileNameWithoutExtension(quantitationResultFilePath);
            if (_migratedQuantitationResults.Contains(quantitationResultName))
            {
                return null;
            }

            try
            {
                // Throws on an unreadable file; the catch below then records the failure and the
                // name is not marked as migrated.
                var quantitationResult = QuantitationResultSqliteDao.ReadFromFile(quantitationResultFilePath);
                // Recorded before the dependents are gathered, so if that step throws, the result
                // is still treated as migrated and a retry returns null.
                _migratedQuantitationResults.Add(quantitationResultName);
                // Dependent methods already produced earlier by this instance are absent from this
                // list because their duplicate check returns null.
                var quantitationMethods = ExtractQuantitationMethodsFromQuantitationResult(quantitationResult, quantitationResultFilePath, migrationResult);
                // Dependent samples already produced by this instance, keyed by .ird path, are
                // likewise left out.
                var sampleDatas = ExtractSampleDataFromQuantitationResult(quantitationResult, quantitationResultFilePath, migrationResult);

                return new MigrationDataDictionary(MigrationType.QuantitationResult)
                {
                    ["Project"] = ProjectMigrationSource.ProjectName,
                    ["Name"] = quantitationResultName,
                    ["QuantitationResultContent"] = quantitationResult,
                    ["DependentQuantitationMethodsContent"] = quantitationMethods,
                    ["DependentSampleDataContent"] = sampleDatas,
                };
            }
            catch (Exception ex)
            {
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationResult,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.QuantitationResults,
                            quantitationResultZipFilePath == quantitationResultFilePath ? quantitationResultFilePath : quantitationResultZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationResult,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
                Log.Info("Extract Failed : Quantitation Result File " + quantitationResultFilePath);
                Log.Info(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Resolves each method referenced by the result to a ".qmf" file by trying three locations
        /// in order and extracts each one that exists.
        /// </summary>
        private List<IMigrationData> ExtractQuantitationMethodsFromQuantitationResult(IQuantitationResult quantitationResult, string quantitationResultFilePath, IMigrationResult migrationResult)
        {
            List<IMigrationData> result = new List<IMigrationData>();

            var quantitationResultName = Path.GetFileNameWithoutExtension(quantitationResultFilePath);

            foreach (var quantitationMethodFile in quantitationResult.MethodFiles)
            {
                // An entry without a file name is reported as an error naming the result, and the
                // loop moves on to the next entry.
                if (string.IsNullOrEmpty(quantitationMethodFile.FileName))
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationResult,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.FileQuantitationResultDependentQuantitationMethodIsNull, quantitationResultName)));
                    continue;
                }

                // Only the bare name is kept, so the folder recorded inside the result file is
                // ignored and the method is looked for in the locations below.
                string quantitationMethodName = Path.GetFileNameWithoutExtension(quantitationMethodFile.FileName);

                //from project folder
                string fileFullPath = GetQuantitationMethodFilePathFromProjectFolder(quantitationMethodName, quantitationResultFilePath);
                // Second try: the project folder derived by the legacy result path layout, used
                // when the current layout yields no existing file.
                if (!File.Exists(fileFullPath))
                {
                    fileFullPath = GetQuantitationMethodFilePathFromLegacyProjectFolder(quantitationMethodName, quantitationResultFilePath);
                }

                //from quantitation result path
                if (!File.Exists(fileFullPath))
                {
                    // Last try: a "Quantitation Methods" folder next to the result file, which is
                    // where an archive's extracted tree keeps its methods.
                    fileFullPath = GetQuantitationMethodFilePathFromQuantitationResultFolder(quantitationMethodName, quantitationResultFilePath);
                }

                // A method not found in any location is skipped without an error; only the
                // empty-name case above is reported.
                if (File.Exists(fileFullPath))
                {
                    var item = ExtractQuantitationMethodFromFile(fileFullPath, migrationResult, fileFullPath);
                    if (item != null)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Builds "&lt;result folder&gt;\Quantitation Methods\&lt;name&gt;.qmf"; for
        /// "C:\P\Results\R1.rpf" and method "M1" this is "C:\P\Results\Quantitation
        /// Methods\M1.qmf".
        /// </summary>
        private string GetQuantitationMethodFilePathFromQuantitationResultFolder(string quantitationMethodName, string quantitationResultFilePath)
        {
            // A path with no directory part gives an empty result, and File.Exists on an empty
            // string is false, so the lookup simply fails.
            var dir = Path.GetDirectoryName(quantitationResultFilePath);
            if (string.IsNullOrEmpty(dir))
            {
                return string.Empty;
            }

            return Path.Combine(dir, "Quantitation Methods", quantitationMethodName + ".qmf");
        }
        /// <summary>
        /// Same "Quantitation Methods\&lt;name&gt;.qmf" tail, under the project directory that
        /// FilePathUtility derives by its legacy rule.
        /// </summary>
        private string GetQuantitationMethodFilePathFromLegacyProjectFolder(string quantitationMethodName, string quantitationResultFilePath)
        {
            return Path.Combine(
                FilePathUtility.GetProjectDirFromLegacyResultPath(quantitationResultFilePath),
                "Quantitation Methods",
                quantitationMethodName + ".qmf");
        }
        /// <summary>
        /// Same tail under the project directory that FilePathUtility derives from the result path
        /// by its current rule; this is the first location tried.
        /// </summary>
        private string GetQuantitationMethodFilePathFromProjectFolder(string quantitationMethodName, string quantitationResultFilePath)
        {
            return Path.Combine(
                FilePathUtility.GetProjectDirFromResultPath(quantitationResultFilePath),
                "Quantitation Methods",
                quantitationMethodName + ".qmf");
        }
        /// <summary>
        /// Resolves each data file referenced by the result to a sample header (.idh) file, first
        /// beside the result and then in the project, and extracts each one found.
        /// </summary>
        private List<IMigrationData> ExtractSampleDataFromQuantitationResult(IQuantitationResult quantitationResult, string quantitationResultFilePath, IMigrationResult migrationResult)
        {
            List<IMigrationData> result = new List<IMigrationData>();
            var quantitationResultName = Path.GetFileNameWithoutExtension(quantitationResultFilePath);
            foreach (var dataFile in quantitationResult.DataFiles)
            {
                string sampleDataFilePath = dataFile.FileName;
                if (string.IsNullOrEmpty(sampleDataFilePath))
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.QuantitationResult,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.FileQuantitationResultDependentSampleIsNull, quantitationResultName)));
                    continue;
                }

                // Computed for each entry although it depends only on the result path; the two
                // lookups below both start from this folder.
                string quantitationResultDir = Path.GetDirectoryName(quantitationResultFilePath);
                // First location: "<result folder>\Sample Data\<sample>\<sample>.idh", the layout
                // used beside a result file.
                string fileFullPath = GetSampleDataHeaderFilePathFromQuantitationResultFolder(sampleDataFilePath, quantitationResultDir);
                // Falls back to the project layout only when the first candidate does not exist.
                if (!File.Exists(fileFullPath))
                {
                    fileFullPath = GetSampleDataFromProjectFolder(sampleDataFilePath, quantitationResultDir);
                }

                if (File.Exists(fileFullPath))
                {
                    // Extracted as a run batch sample (not a tune sample); a sample already
                    // produced by this instance returns null and is left out.
                    var item = ExtractSampleDataFromFile(fileFullPath, false, migrationResult);
                    if (item != null)
                    {
                        result.Add(item);
                    }
                }
            }
            // An empty list is not an error; the note goes to the import log only and the result
            // is still returned.
            if (result.Count == 0)
            {
                ImportLog.Info(string.Format(Resources.FileQuantitationResultSampleIsNull, quantitationResultName));
            }
            return result;
        }
        /// <summary>
        /// The sample name comes from FilePathUtility.GetSampleName; for a sample named "S1" the
        /// candidate is "&lt;result folder&gt;\Sample Data\S1\S1.idh".
        /// </summary>
        private string GetSampleDataHeaderFilePathFromQuantitationResultFolder(string dataFilePath, string quantitationResultDir)
        {
            string sampleName = FilePathUtility.GetSampleName(dataFilePath);
            return Path.Combine(quantitationResultDir,
                "Sample Data",
                sampleName,
                sampleName + ".idh");
        }
        /// <summary>
        /// Builds "&lt;project&gt;\&lt;Run Batches or Acquired
        /// Data&gt;\&lt;batch&gt;\&lt;sample&gt;\&lt;sample&gt;.idh", returning an empty string
        /// when any part cannot be determined.
        /// </summary>
        private string GetSampleDataFromProjectFolder(string sampleDataFilePath, string quantitationResultDir)
        {
            string batchName = FilePathUtility.GetBatchName(sampleDataFilePath);
            if (string.IsNullOrEmpty(batchName))
            {
                return string.Empty;
            }

            string sampleName = FilePathUtility.GetSampleName(sampleDataFilePath);
            if (string.IsNullOrEmpty(sampleName))
            {
                return string.Empty;
            }

            // The project folder is taken as the parent of the result folder; GetFullPath resolves
            // the ".." into a real parent path.
            string projectDir = Path.GetFullPath(Path.Combine(quantitationResultDir, ".."));
            string sampleDataDir = string.Empty;

            string acquiredSampleDir = Path.Combine(projectDir, "Acquired Data");
            string runBatchSampleDir = Path.Combine(projectDir, "Run Batches");
            // "Acquired Data" is chosen only when "Run Batches" is absent, because the next check
            // overwrites this value when both folders exist.
            if (Directory.Exists(acquiredSampleDir))
            {
                sampleDataDir = acquiredSampleDir;
            }

            if (Directory.Exists(runBatchSampleDir))
            {
                sampleDataDir = runBatchSampleDir;
            }

            // With neither folder present the empty string makes the caller's File.Exists check
            // fail and the sample is skipped.
            if (string.IsNullOrEmpty(sampleDataDir))
            {
                return string.Empty;
            }

            // Example: project "C:\P", batch "B1", sample "S1" with "Run Batches" present gives
            // "C:\P\Run Batches\B1\S1\S1.idh".
            return Path.Combine(
                sampleDataDir,
                batchName,
                sampleName,
                sampleName + ".idh");
        }

        #endregion

        #region BatchTemplate

        /// <summary>
        /// XML reader for batch template files, reused across calls.
        /// </summary>
        private TemplateBatchXmlHelper TemplateBatchXmlHelper { get; } = new TemplateBatchXmlHelper();
        /// <summary>
        /// Handles ".xml" templates and ".3qexport" archives; a plain ".xml" that fails validation
        /// throws out of this method, unlike the other kinds.
        /// </summary>
        public IMigrationData ExtractBatchTemplate(string batchTemplateFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(batchTemplateFile))
            {
                case ".xml":
                    return ExtractBatchTemplateFromFile(batchTemplateFile, migrationResult, batchTemplateFile);

                case ".3qexport":
                    return ExtractBatchTemplateFromZipFile(batchTemplateFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unpacks a template archive and reads its first top-level ".xml" file; the validation
        /// exception thrown by the file routine is caught here.
        /// </summary>
        private IMigrationData ExtractBatchTemplateFromZipFile(string batchTemplateZipFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(batchTemplateZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.BatchTemplate,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileBatchTemplateZipNotExistError, batchTemplateZipFilePath)));

                return null;
            }

            var tempDirectory = GetTemporaryDirectory();
            try
            {
                ZipFile.ExtractToDirectory(batchTemplateZipFilePath, tempDirectory);
                if (IsProjectZipFile(
                    MigrationResultCatalog.BatchTemplate,
                    migrationResult,
                    tempDirectory,
                    batchTemplateZipFilePath,
                    Resources.BatchTemplate))
                {
                    return null;
                }

                // Only the top level is searched for ".xml"; the first match is taken.
                string batchTemplateFile = Directory.GetFiles(tempDirectory, "*.xml", SearchOption.TopDirectoryOnly).
                    FirstOrDefault();

                if (batchTemplateFile == null)
                {
                    throw new Exception("InvalidFile");
                }

                return ExtractBatchTemplateFromFile(batchTemplateFile, migrationResult, batchTemplateZipFilePath);
            }
            catch (Exception ex)
            {
                // This branch also handles the "InvalidFile" thrown by the file routine on a
                // validation failure, so the user then gets both the validation errors and a
                // wrong-location error.
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.BatchTemplate,
                        MigrationResultErrorType.ExtractFailed,
                           string.Format(Resources.ErrorImportWrongLocation, Resources.BatchTemplate, batchTemplateZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.BatchTemplate,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
            }
            finally
            {
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }
        /// <summary>
        /// Unlike the other file routines, a validation failure throws after copying the errors, so
        /// the caller's flow stops instead of receiving null.
        /// </summary>
        private IMigrationData ExtractBatchTemplateFromFile(string batchTemplateFilePath, IMigrationResult migrationResult, string batchTemplateZipFilePath)
        {
            var validationResult = ValidateFilePath(
                    batchTemplateFilePath,
                    MigrationType.BatchTemplate);

            // The exception thrown here is raised before the try below, so it is not caught in
            // this method; only a caller with its own catch, such as the archive routine, handles
            // it.
            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);

                //throw exception to stop process batch templates
                throw new Exception("InvalidFile");
            }

            // The duplicate check follows validation, so a missing duplicate file still throws
            // rather than being silently skipped.
            var batchTemplateName = Path.GetFileNameWithoutExtension(batchTemplateFilePath);
            if (_migratedBatchTemplates.Contains(batchTemplateName))
            {
                return null;
            }

            try
            {
                // Parsed before the name is recorded, so a failed parse leaves the name free for a
                // later file.
                var templateBatch = this.TemplateBatchXmlHelper.ReadFromFile(batchTemplateFilePath);

                _migratedBatchTemplates.Add(batchTemplateName);
                return new MigrationDataDictionary(MigrationType.BatchTemplate)
                {
                    ["Project"] = ProjectMigrationSource.ProjectName,
                    ["Name"] = batchTemplateName,
                    ["TemplateBatchContent"] = templateBatch
                };
            }
            catch (Exception ex)
            {
                if (ex.Message == "InvalidFile")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.BatchTemplate,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.ErrorImportWrongLocation, Resources.BatchTemplate,
                            batchTemplateZipFilePath == batchTemplateFilePath ? batchTemplateFilePath : batchTemplateZipFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.BatchTemplate,
                        MigrationResultErrorType.ExtractFailed,
                        "Failed to import file!"));
                }
                Log.Info("Extract Failed: Batch Template File " + batchTemplateFilePath);
                Log.Info(ex.Message);
            }

            return null;
        }

        #endregion

        #region Run Batch

        /// <summary>
        /// XML reader for run batch files, reused across calls.
        /// </summary>
        private RunBatchXmlHelper RunBatchXmlHelper { get; } = new RunBatchXmlHelper();

        /// <summary>
        /// Plain ".xml" batches are read in place; archives are unpacked first. No
        /// file-path-for-messages argument is passed on either path.
        /// </summary>
        public IMigrationData ExtractRunBatch(string runBatchFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(runBatchFile))
            {
                case ".xml":
                    return ExtractRunBatchFromFile(runBatchFile, migrationResult);
                case ".3qexport":
                    return ExtractRunBatchFromZipFile(runBatchFile, migrationResult);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unpacks a run batch archive into a subfolder named after the archive and reads the first
        /// ".xml" found anywhere below it; this routine has no catch, so extraction errors reach
        /// the caller.
        /// </summary>
        private IMigrationData ExtractRunBatchFromZipFile(string runBatchZipFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(runBatchZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.RunBatch,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileRunBatchZipNotExistError, runBatchZipFilePath)));

                return null;
            }

            var tempDirectory = GetTemporaryDirectory();
            try
            {
                // The archive's file name becomes the folder that holds the extracted tree, and
                // the file routine later uses the batch XML's own folder as the batch name.
                var folderName = Path.GetFileNameWithoutExtension(runBatchZipFilePath);
                if (string.IsNullOrEmpty(folderName))
                {
                    return null;
                }

                // Example: "D:\Export\B1.3qexport" is unpacked into "<temp>\B1"; an XML at
                // "<temp>\B1\batch.xml" then gives the batch name "B1".
                ZipFile.ExtractToDirectory(runBatchZipFilePath, Path.Combine(tempDirectory, folderName));
                // The emptiness check applies to the subfolder top level, so the archive must have
                // at least one file at its root.
                if (IsProjectZipFile(
                    MigrationResultCatalog.RunBatch,
                    migrationResult,
                    Path.Combine(tempDirectory, folderName),
                    runBatchZipFilePath,
                    Resources.SampleDataFile))
                {
                    return null;
                }

                // Recursive search, so the batch XML may sit in a nested folder; the first one
                // returned is used.
                string runBatchFile = Directory.GetFiles(Path.Combine(tempDirectory, folderName), 
                    "*.xml", SearchOption.AllDirectories).FirstOrDefault();
                // Missing XML is reported as an IllegalSource import error naming the archive.
                if (string.IsNullOrEmpty(runBatchFile))
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.RunBatch,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileImportError, Resources.SampleDataFile, runBatchZipFilePath)));

                    return null;
                }

                // Evaluated before the finally block runs, so the batch and its sample bytes are
                // read into memory before the temporary copy is deleted.
                return ExtractRunBatchFromFile(runBatchFile, migrationResult);
            }
            finally
            {
                // Runs on every exit from the try, including the early returns and any exception.
                Directory.Delete(tempDirectory, true);
            }
        }

        /// <summary>
        /// Reads a run batch, names it after its folder, gathers its samples and returns them
        /// together; duplicates by folder name return null.
        /// </summary>
        private IMigrationData ExtractRunBatchFromFile(string runBatchFilePath, IMigrationResult migrationResult)
        {
            var validationResult = ValidateFilePath(
                runBatchFilePath,
                MigrationType.RunBatch);

            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }                        

            //The run batch file name may be different with runbatch name because of rename
            //To check whether same name run batch is handled, we need use the folder name as the run batch name
            var runBatchDir = Path.GetFullPath(Path.Combine(runBatchFilePath, ".."));
            // Example: "C:\P\Run Batches\B1\batch.xml" gives runBatchDir "C:\P\Run Batches\B1" and
            // the name "B1", whatever the XML file is called.
            var runBatchName = Path.GetFileName(runBatchDir);

            // The resolved name is reported back to the caller only when the whole migration is of
            // run or tune batches, and it is set even when the batch turns out to be a duplicate.
            if (base.MigrationSource.MigrationType == MigrationType.RunBatch
                || base.MigrationSource.MigrationType == MigrationType.TuneBatch)
            {
                migrationResult.ActualMigrationItemName = runBatchName;
            }

            // Checked before parsing, so a duplicate folder name costs no file read.
            if (_migratedRunBatches.Contains(runBatchName))
            {
                return null;
            }

            try
            {
                // The queue items read here are what drive the sample lookup below.
                var runBatch = RunBatchXmlHelper.ReadFromFile(runBatchFilePath);
                //check run batch name valid
                if (string.IsNullOrEmpty(runBatch.Name) || runBatch.BatchItem.Name != runBatchName)
                {
                    // When the stored name is empty or the batch item's name differs from the
                    // folder, the batch takes the folder name and a new Guid, so the renamed batch
                    // gets a new identity.
                    runBatch.Name = runBatchName;
                    runBatch.BatchItem.Guid = System.Guid.NewGuid();
                    runBatch.BatchItem.Name = runBatchName;
                }

                List<IMigrationData> migrationSamples;
                List<string> sampleDataFiles = new List<string>();
                // Collects the non-empty data file paths recorded by the queue items; these are
                // used only to derive sample names, not opened directly.
                foreach (var queueSampleItem in runBatch.QueueSampleItems)
                {
                    if (!string.IsNullOrEmpty(queueSampleItem.WritableQueueSampleItem.SampleItem.DataFilePath))
                    {
                        sampleDataFiles.Add(queueSampleItem.WritableQueueSampleItem.SampleItem.DataFilePath);
                    }
                }

                migrationSamples = new List<IMigrationData>();
                // With no paths in the queue, every ".idh" file anywhere under the batch folder is
                // taken as a sample of this batch.
                if (sampleDataFiles.Count == 0)
                {
                    // Recursive search, so sample subfolders at any depth are included.
                    sampleDataFiles.AddRange(Directory.GetFiles(runBatchDir, "*.idh", SearchOption.AllDirectories));
                    if (sampleDataFiles.Count > 0)
                    {
                        migrationSamples = ExtractSampleDataFromRunBatch(runBatch, sampleDataFiles, migrationResult);
                    }
                    else
                    {
                        // This message text is matched in the catch below to report an
                        // IllegalSource error instead of a parse error.
                        throw new Exception("No Sample data files");
                    }                    
                }
                else
                {
                    // With recorded paths, each sample is looked for only at "<batch
                    // folder>\<sample>\<sample>.idh".
                    migrationSamples = ExtractSampleDataFromRunBatch(runBatch, sampleDataFiles, runBatchDir, migrationResult);
                }

                // Recorded only after samples are gathered, so a batch that fails anywhere above
                // can be retried by a later call.
                _migratedRunBatches.Add(runBatchName);

                return new MigrationDataDictionary(MigrationType.RunBatch)
                {
                    ["Project"] = ProjectMigrationSource.ProjectName,
                    ["Name"] = runBatchName,
                    ["RunBatchContent"] = runBatch,
                    ["DependentSampleDataContent"] = migrationSamples
                };
            }
            catch (Exception ex)
            {
                // The empty-batch case gets a dedicated import error; other failures are reported
                // as parse errors naming the batch and file, with details in the diagnostic log.
                if (ex.Message == "No Sample data files")
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                                   MigrationResultCatalog.RunBatch,
                                   MigrationResultErrorType.IllegalSource,
                                   String.Format(Resources.FileImportError, Resources.SampleDataFile, runBatchFilePath)));
                }
                else
                {
                    migrationResult.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.RunBatch,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(
                            Resources.FileRunBatchParseError, 
                            runBatchName, 
                            runBatchFilePath)));
                    Log.Info("Extract Failed : Run Batch File " + runBatchFilePath);
                    Log.Info(ex.Message);
                }                
            }

            return null;
        }
        /// <summary>
        /// Maps each recorded data path to "&lt;batch folder&gt;\&lt;sample&gt;\&lt;sample&gt;.idh"
        /// and extracts the header found there, logging samples that are absent.
        /// </summary>
        private List<IMigrationData> ExtractSampleDataFromRunBatch(IRunBatch runBatch, List<string> sampleDataFiles, string runBatchDir, IMigrationResult migrationResult)
        {
            List<IMigrationData> result = new List<IMigrationData>();
            foreach (var filePath in sampleDataFiles)
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    ImportLog.Info(string.Format(Resources.FileRunBatchDependentSampleIsNull, runBatch.Name));
                    continue;
                }

                // Only the sample name is used from the recorded path, so samples are found
                // relative to the current batch folder even if the batch was moved.
                var sampleName = GalleVan.Common.Domain.Acquisition.Utilities.FilePathUtility.GetSampleName(filePath);

                if (!string.IsNullOrEmpty(runBatchDir))
                {
                    // Example: batch folder "C:\P\Run Batches\B1" and sample "S1" give "C:\P\Run
                    // Batches\B1\S1\S1.idh".
                    var sampleDataFile = Path.Combine(runBatchDir, sampleName, sampleName + ".idh");
                    if (File.Exists(sampleDataFile))
                    {
                        var item = ExtractSampleDataFromFile(runBatch, sampleDataFile, migrationResult);
                        if (item != null)
                        {
                            result.Add(item);
                        }
                    }
                    else
                    {
                        ImportLog.Info(string.Format(Resources.FileRunBatchDependentSampleDataNotExistError, sampleName, sampleDataFile, runBatch.Name));
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Extracts each header path as given; used when the batch's queue recorded no data files
        /// and the headers were found by searching the batch folder.
        /// </summary>
        private List<IMigrationData> ExtractSampleDataFromRunBatch(IRunBatch runBatch, List<string> sampleDataFiles, IMigrationResult migrationResult)
        {
            List<IMigrationData> result = new List<IMigrationData>();
            foreach (var sampleDataFilePath in sampleDataFiles)
            {
                var item = ExtractSampleDataFromFile(runBatch, sampleDataFilePath, migrationResult);
                if (item != null)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        #endregion

        #region Sample data

        /// <summary>
        /// Tune samples take the same sample route as run batch samples but are tagged "TuningRun".
        /// </summary>
        public IMigrationData ExtractTuneBatchSample(string tuneBatchFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(tuneBatchFile))
            {
                case ".idh":
                    return ExtractSampleDataFromFile(tuneBatchFile, true, migrationResult);
                case ".3qexport":
                    return ExtractTuneBatchFromZipFile(tuneBatchFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unpacks a tune batch archive into the temporary directory itself, then reads the first
        /// ".idh" below a subfolder named after the archive.
        /// </summary>
        private IMigrationData ExtractTuneBatchFromZipFile(string tuneBatchZipFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(tuneBatchZipFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.TuneBatch,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileTuneBatchZipNotExistError, tuneBatchZipFilePath)));

                return null;
            }

            var tempDirectory = GetTemporaryDirectory();
            try
            {
                // Example: "D:\Export\Tune1.3qexport" expects the header under "<temp>\Tune1"; the
                // archive must therefore contain a folder with its own name.
                var folderName = Path.GetFileNameWithoutExtension(tuneBatchZipFilePath);

                ZipFile.ExtractToDirectory(tuneBatchZipFilePath, tempDirectory);
                // Checks the temporary directory's own top level, so the archive also needs at
                // least one file at its root to pass.
                if (IsProjectZipFile(
                    MigrationResultCatalog.TuneBatch,
                    migrationResult,
                    tempDirectory,
                    tuneBatchZipFilePath,
                    Resources.SampleDataFile))
                {
                    return null;
                }

                // If the named subfolder does not exist, Directory.GetFiles throws; with no catch
                // here the exception leaves this method after the finally block removes the
                // temporary directory.
                if (!string.IsNullOrEmpty(folderName))
                {
                    // Recursive search; the first header found is used and any others are ignored.
                    string file = Directory.GetFiles(Path.Combine(tempDirectory, folderName), "*.idh", SearchOption.AllDirectories).
                            FirstOrDefault();
                    if (!string.IsNullOrEmpty(file))
                    {
                        return ExtractSampleDataFromFile(file, true, migrationResult);
                    }
                }

            }
            finally
            {
                // Deleted after the sample content has been read into the returned dictionary.
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }

        /// <summary>
        /// Direct sample imports use the run batch sample route, tagging the result "RunBatch".
        /// </summary>
        public IMigrationData ExtractRunBatchSample(string sampleFile, IMigrationResult migrationResult)
        {
            switch (Path.GetExtension(sampleFile))
            {
                case ".idh":
                    return ExtractSampleDataFromFile(sampleFile, false, migrationResult);
                case ".3qexport":
                    return ExtractSingleSampleFromZipFile(sampleFile, migrationResult);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Same archive layout rule as tune batches: files at the root and the sample header
        /// somewhere below a folder named after the archive.
        /// </summary>
        private IMigrationData ExtractSingleSampleFromZipFile(string zippedSampleDataFilePath, IMigrationResult migrationResult)
        {
            if (!File.Exists(zippedSampleDataFilePath))
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.Sample,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileSampleDataZipNotExistError, zippedSampleDataFilePath)));

                return null;
            }

            var tempDirectory = GetTemporaryDirectory();
            try
            {
                // Taken from the archive name before extraction; it names the subfolder searched
                // below.
                var folderName = Path.GetFileNameWithoutExtension(zippedSampleDataFilePath);
                ZipFile.ExtractToDirectory(zippedSampleDataFilePath, tempDirectory);
                if (IsProjectZipFile(
                    MigrationResultCatalog.Sample,
                    migrationResult,
                    tempDirectory,
                    zippedSampleDataFilePath,
                    Resources.SampleDataFile))
                {
                    return null;
                }

                // When no header is found the method returns null without recording an error.
                if (!string.IsNullOrEmpty(folderName))
                {
                    string file = Directory.GetFiles(Path.Combine(tempDirectory, folderName), "*.idh", SearchOption.AllDirectories).
                        FirstOrDefault();
                    if (!string.IsNullOrEmpty(file))
                    {
                        return ExtractSampleDataFromFile(file, false, migrationResult);
                    }
                }

            }
            finally
            {
                Directory.Delete(tempDirectory, true);
            }

            return null;
        }

        /// <summary>
        /// Builds a separate result for one header so callers can copy its errors; a sample needs
        /// both the ".idh" header and an ".ird" file of the same name beside it.
        /// </summary>
        private IMigrationResult ValidateSampleDataFilePath(string sampleHeaderFilePath)
        {
            MigrationResult result = new MigrationResult(sampleHeaderFilePath);
            var validationResult = ValidateFilePath(
                sampleHeaderFilePath, 
                MigrationType.Sample);
            if (validationResult.HasErrors)
            {
                result.Errors.AddRange(validationResult.Errors);
                return result;
            }

            //make sure ird file exists
            var irdDataFilePath = Path.ChangeExtension(sampleHeaderFilePath, ".ird");
            // Example: "C:\P\B1\S1\S1.idh" requires "C:\P\B1\S1\S1.ird"; without it the sample is
            // rejected as an illegal source.
            if (!File.Exists(irdDataFilePath))
            {
                result.Errors.Add(new Tuple<string, string, string>(
                    MigrationResultCatalog.Sample,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileSampleDataNotExistError, irdDataFilePath)));
            }

            return result;
        }

        /// <summary>
        /// Reads one sample header and its data file into a dictionary and then adds device data
        /// files; the batch name comes from the header itself.
        /// </summary>
        private IMigrationData ExtractSampleDataFromFile(string sampleHeaderFile, bool isTuneSample, IMigrationResult migrationResult)
        {
            // Validation errors are copied to migrationResult and no dictionary is produced.
            var validationResult = ValidateSampleDataFilePath(sampleHeaderFile);
            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }

            // Created before the try so the catch can return it partly filled rather than null.
            var sampleData = new MigrationDataDictionary(MigrationType.Sample);
            // The header's folder, used later to find device data files next to it.
            var sampleDataDir = Path.GetFullPath(Path.Combine(sampleHeaderFile, ".."));
            IMigrationResult extractDeviceResult;
            try
            {
                var sampleName = Path.GetFileNameWithoutExtension(sampleHeaderFile);
                var irdDataFilePath = Path.ChangeExtension(sampleHeaderFile, ".ird");

                var sampleHeaderContent = GetSampleHeaderContentFromFile(sampleHeaderFile);
                // The header's stored data path is replaced by the ".ird" beside the header, so
                // moved or exported samples point at their current data.
                if (sampleHeaderContent.SampleItem.DataFilePath != irdDataFilePath)
                {
                    sampleHeaderContent.SampleItem.DataFilePath = irdDataFilePath;
                }

                string sampleDataFilePath = sampleHeaderContent.SampleItem.DataFilePath;
                // The corrected ".ird" path is the duplicate key, so the same sample reached
                // through a run batch, a result or a direct import is produced once.
                if (_migratedSampleDataFilePath.Contains(sampleDataFilePath))
                {
                    return null;
                }

                sampleData["Project"] = sampleHeaderContent.ProjectName;
                sampleData["RunBatchName"] = sampleHeaderContent.BatchItem.Name;
                sampleData["SampleName"] = sampleName;
                sampleData["SampleHeaderContent"] = sampleHeaderContent;
                sampleData["SampleDataContent"] = GetSampleDataFileContent(irdDataFilePath);

                // Tune samples and ordinary samples differ only by this tag in the dictionary.
                sampleData["SampleDataType"] = isTuneSample ? "TuningRun" : "RunBatch";

                // Recorded only after the data bytes were read successfully.
                _migratedSampleDataFilePath.Add(sampleDataFilePath);
            }
            catch (Exception ex)
            {
                ImportLog.Info(string.Format(Resources.FileSampleDataParseError, sampleHeaderFile));
                Log.Info("Extract Sample Failed : Sample Data File " + sampleHeaderFile);
                Log.Info(ex.Message);
                // On a parse failure the partly filled dictionary is returned without adding an
                // error to migrationResult; the failure appears only in the logs, and device data
                // is not read.
                return sampleData;
            }

            // Device data problems are collected separately and then merged, so a bad device file
            // does not stop the sample itself from being returned.
            extractDeviceResult = ExtractDeviceDataFromSampleDataHeader(sampleData, sampleDataDir);
            if (extractDeviceResult.HasErrors)
            {
                migrationResult.Errors.AddRange(extractDeviceResult.Errors);
            }

            return sampleData;
        }

        /// <summary>
        /// Run batch variant: besides reading the sample, it ties the header to the batch being
        /// migrated and updates the batch's queue entry for this sample.
        /// </summary>
        private IMigrationData ExtractSampleDataFromFile(IRunBatch runBatch, string sampleHeaderFile, IMigrationResult migrationResult)
        {
            var validationResult = ValidateSampleDataFilePath(sampleHeaderFile);
            if (validationResult.HasErrors)
            {
                migrationResult.Errors.AddRange(validationResult.Errors);
                return null;
            }

            var sampleData = new MigrationDataDictionary(MigrationType.Sample);
            var sampleDataDir = Path.GetFullPath(Path.Combine(sampleHeaderFile, ".."));
            var sampleName = Path.GetFileNameWithoutExtension(sampleHeaderFile);
            IMigrationResult extractDeviceResult;
            try
            {
                var irdDataFilePath = Path.ChangeExtension(sampleHeaderFile, ".ird");

                var sampleHeaderContent = GetSampleHeaderContentFromFile(sampleHeaderFile);
                if (sampleHeaderContent.SampleItem.DataFilePath != irdDataFilePath)
                {
                    sampleHeaderContent.SampleItem.DataFilePath = irdDataFilePath;
                }

                string sampleDataFilePath = sampleHeaderContent.SampleItem.DataFilePath;
                if (_migratedSampleDataFilePath.Contains(sampleDataFilePath))
                {
                    return null;
                }

                // A header with no batch or with a batch of another name is given the migrated
                // batch's item, so it follows any renaming done when the batch was read.
                if (sampleHeaderContent.BatchItem == null || sampleHeaderContent.BatchItem.Name != runBatch.BatchItem.Name)
                {
                    sampleHeaderContent.BatchItem = runBatch.BatchItem;
                }
                // Must run after the batch item above is set; it matches the queue item by sample
                // Guid and points it at this header file.
                UpdateRunBatchAndSampleHeader(runBatch, sampleHeaderContent, sampleHeaderFile);

                sampleData["Project"] = sampleHeaderContent.ProjectName;
                // Taken from the batch object, not from the header, so the folder-derived batch
                // name is used.
                sampleData["RunBatchName"] = runBatch.Name;
                sampleData["SampleName"] = sampleName;
                sampleData["SampleHeaderContent"] = sampleHeaderContent;
                sampleData["SampleDataContent"] = GetSampleDataFileContent(irdDataFilePath);

                // Samples reached through a run batch are always tagged as run batch samples.
                sampleData["SampleDataType"] = "RunBatch";

                _migratedSampleDataFilePath.Add(sampleDataFilePath);
            }
            catch (Exception ex)
            {
                ImportLog.Info(string.Format(Resources.FileSampleDataParseError, sampleName, sampleHeaderFile));
                Log.Info("Extract Sample Failed : Sample Data File " + sampleHeaderFile);
                Log.Info(ex.Message);
                // As in the other overload, a parse failure yields the partly filled dictionary
                // and only log entries.
                return sampleData;
            }

            extractDeviceResult = ExtractDeviceDataFromSampleDataHeader(sampleData, sampleDataDir);
            if (extractDeviceResult.HasErrors)
            {
                migrationResult.Errors.AddRange(extractDeviceResult.Errors);
            }

            return sampleData;
        }

        /// <summary>
        /// Adds each existing device data file of a sample to the dictionary, keyed by the device
        /// name from the header, and returns errors for files that fail to read.
        /// </summary>
        private IMigrationResult ExtractDeviceDataFromSampleDataHeader(IMigrationData migrationSampleData, string sampleDataDir)
        {
            var sampleHeaderContent = migrationSampleData["SampleHeaderContent"] as ISampleDataHeaderContent;
            var sampleName = migrationSampleData["SampleName"] as string;
            MigrationResult result = new MigrationResult(sampleName);
            // Missing name or header (as after an early failure) gives an empty result with no
            // errors.
            if (string.IsNullOrEmpty(sampleName) || sampleHeaderContent == null)
            {
                return result;
            }

            var deviceDataInformations = sampleHeaderContent.DeviceDataInformations.DeviceDataInformation;
            // Covers both a null list and an empty one; the null-conditional makes the first test
            // false for null, so the second test catches it.
            if (deviceDataInformations?.Count == 0 || deviceDataInformations == null)
            {
                return result;
            }

            // Each device adds one key; two entries with the same device name leave only the later
            // file's content.
            foreach (var deviceDataInformation in deviceDataInformations)
            {
                // Example: sample "S1" and file index 2 give "<sample folder>\S1_2.ird".
                var deviceDataFilePath = GetDeviceDataFilePath(deviceDataInformation, sampleDataDir, sampleName);
                var deviceDataFileName = Path.GetFileNameWithoutExtension(deviceDataFilePath);
                try
                {                    
                    // A device file that does not exist is skipped without any error.
                    if (File.Exists(deviceDataFilePath))
                    {                        
                        migrationSampleData[deviceDataInformation.DeviceName] =
                            GetSampleDataFileContent(deviceDataFilePath);
                    }
                }
                catch (Exception ex)
                {
                    // Read failures are collected per device so the remaining devices are still
                    // processed.
                    result.Errors.Add(new Tuple<string, string, string>(
                        MigrationResultCatalog.Sample,
                        MigrationResultErrorType.ExtractFailed,
                        string.Format(Resources.FileDeviceDataParseError,
                            deviceDataFileName, 
                            deviceDataFilePath, 
                            deviceDataInformation.DeviceName)));
                    Log.Info("Extract Device Data Failed : Device Data File " + deviceDataFilePath);
                    Log.Info(ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the ".idh" file as XML and deserializes it into the header object; exceptions
        /// propagate to the callers' catch blocks.
        /// </summary>
        private ISampleDataHeaderContent GetSampleHeaderContentFromFile(string idhDataFilePath)
        {
            return SampleDataHeaderContentXmlHelper.Deserialize(DataXmlReader.LoadXmlFromFile(idhDataFilePath));
        }

        /// <summary>
        /// Reads a whole binary data file into a byte array; the reader is disposed as soon as the
        /// bytes are returned.
        /// </summary>
        private byte[] GetSampleDataFileContent(string irdDataFilePath)
        {
            using (var dataBinaryReader = new DataBinaryReader())
            {
                return dataBinaryReader.GetContent(irdDataFilePath, true);
            }
        }

        /// <summary>
        /// Finds the queue item whose sample Guid matches the header, stores the header path on it
        /// and, if the header lacks a batch, gives it the run batch's batch item.
        /// </summary>
        private void UpdateRunBatchAndSampleHeader(IRunBatch runBatch, ISampleDataHeaderContent sampleDataHeader, string sampleDataFilePath)
        {
            if (runBatch == null || sampleDataHeader == null || string.IsNullOrEmpty(sampleDataFilePath))
            {
                return;
            }

            // Stops at the first matching Guid; a header with no match leaves the batch unchanged.
            foreach (var queueItem in runBatch.QueueSampleItems)
            {
                if (queueItem.WritableQueueSampleItem.SampleItem.Guid == sampleDataHeader.SampleItem.Guid)
                {
                    queueItem.WritableQueueSampleItem.SampleItem.DataFilePath = sampleDataFilePath;
                    // The queue item receives the ".idh" header path here, while the header's own
                    // data path was set to the ".ird" file by the caller.
                    if (sampleDataHeader.BatchItem != null)
                    {
                        break;
                    }
                    else
                    {
                        sampleDataHeader.BatchItem = runBatch.BatchItem;
                        return;
                    }
                }
            }
        }

        private string GetDeviceDataFilePath(IDeviceDataInformation deviceDataInfo, string sampleDataDir, string sampleName)
        {
            return Path.Combine(sampleDataDir, string.Format("{0}_{1}{2}", sampleName, deviceDataInfo.FileIndex, ".ird"));
        }
        #endregion

        #region Common
        /// <summary>
        /// Returns true after recording an IllegalSource error when the given directory has no
        /// files at its top level; callers then return null.
        /// </summary>
        private bool IsProjectZipFile(
            string migrationResultCatalog,
            IMigrationResult migrationResult,
            string tempDirectory,
            string filePath,
            string itemType)
        {
            // Only files directly in the directory count; subfolders alone are treated as an empty
            // archive.
            if (Directory.GetFiles(tempDirectory).Length == 0)
            {
                migrationResult.Errors.Add(new Tuple<string, string, string>(
                    migrationResultCatalog,
                    MigrationResultErrorType.IllegalSource,
                    String.Format(Resources.FileImportError, itemType, filePath)));

                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns a fresh result carrying at most one error: a missing file is reported first,
        /// otherwise an extension mismatch.
        /// </summary>
        private IMigrationResult ValidateFilePath(string filePath, MigrationType migrationType)
        {
            MigrationResult result = new MigrationResult(filePath);
            // Types without a case here get an empty extension, and every path ends with the empty
            // string, so the extension test passes for them.
            var fileExtension = GetFileExtension(migrationType);
            // The existence check comes first, so a missing file with a wrong extension is
            // reported as missing.
            if (!File.Exists(filePath))
            {
                result.Errors.Add(new Tuple<string, string, string>(
                    GetMigrationResultCatalog(migrationType),
                    MigrationResultErrorType.ExtractFailed,
                    string.Format(GetFileNotExistMessage(migrationType), filePath)));
                return result;
            }

            // Upper-casing both sides makes the test case-insensitive, so "A.XML" passes for run
            // batches even though the dispatchers' extension switches are case-sensitive.
            if (!filePath.ToUpper().EndsWith(fileExtension.ToUpper()))
            {
                result.Errors.Add(new Tuple<string, string, string>(
                    GetMigrationResultCatalog(migrationType),
                    MigrationResultErrorType.ExtractFailed,
                    string.Format(GetFileExtensionNotMatchMessage(migrationType), filePath, fileExtension)));
                return result;
            }

            return result;
        }

        /// <summary>
        /// Maps a migration type to the catalog string stored as the first element of each error
        /// tuple; other types give an empty catalog.
        /// </summary>
        private string GetMigrationResultCatalog(MigrationType migrationType)
        {
            switch (migrationType)
            {
                case MigrationType.LcMethod:
                    return MigrationResultCatalog.LcMethod;
                case MigrationType.MsMethod:
                    return MigrationResultCatalog.MsMethod;
                case MigrationType.QuantitationMethod:
                    return MigrationResultCatalog.QuantitationMethod;
                case MigrationType.QuantitationResult:
                    return MigrationResultCatalog.QuantitationResult;
                case MigrationType.RunBatch:
                    return MigrationResultCatalog.RunBatch;
                case MigrationType.BatchTemplate:
                    return MigrationResultCatalog.BatchTemplate;
                case MigrationType.Sample:
                    return MigrationResultCatalog.Sample;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Picks the message format for a missing file; each format takes the path as its only
        /// argument.
        /// </summary>
        private string GetFileNotExistMessage(MigrationType migrationType)
        {
            switch (migrationType)
            {
                case MigrationType.LcMethod:
                    return Resources.FileLcMethodNotExistError;
                case MigrationType.MsMethod:
                    return Resources.FileMsMethodNotExistError;
                case MigrationType.QuantitationMethod:
                    return Resources.FileQuantitationMethodNotExistError;
                case MigrationType.QuantitationResult:
                    return Resources.FileQuantitationResultNotExistError;
                case MigrationType.RunBatch:
                    return Resources.FileRunBatchNotExistError;
                case MigrationType.BatchTemplate:
                    return Resources.FileBatchTemplateNotExistError;
                case MigrationType.Sample:
                    return Resources.FileSampleDataHeaderNotExistError;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Picks the extension-mismatch format, which is given the path and the expected extension.
        /// </summary>
        private string GetFileExtensionNotMatchMessage(MigrationType migrationType)
        {
            switch (migrationType)
            {
                case MigrationType.LcMethod:
                    return Resources.FileLcMethodExtensionNotMatchError;
                case MigrationType.MsMethod:
                    return Resources.FileMsMethodExtensionNotMatchError;
                case MigrationType.QuantitationMethod:
                    return Resources.FileQuantitationMethodExtensionNotMatchError;
                case MigrationType.QuantitationResult:
                    return Resources.FileQuantitationResultExtensionNotMatchError;
                case MigrationType.RunBatch:
                    return Resources.FileRunBatchExtensionNotMatchError;
                case MigrationType.BatchTemplate:
                    return Resources.FileBatchTemplateExtensionNotMatchError;
                case MigrationType.Sample:
                    // Sample headers use the device data mismatch message.
                    return Resources.FileDeviceDataExtensionNotMatchError;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Expected extension per type, compared by ValidateFilePath; LC and MS methods share
        /// ".method" and run batches and templates share ".xml".
        /// </summary>
        private string GetFileExtension(MigrationType migrationType)
        {
            switch (migrationType)
            {
                case MigrationType.LcMethod:
                    return ".method";
                case MigrationType.MsMethod:
                    return ".method";
                case MigrationType.QuantitationMethod:
                    return ".qmf";
                case MigrationType.QuantitationResult:
                    return ".rpf";
                case MigrationType.RunBatch:
                    return ".xml";
                case MigrationType.BatchTemplate:
                    return ".xml";
                case MigrationType.Sample:
                    return ".idh";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Creates a new, randomly named folder under the system temp path; the caller owns it and
        /// must delete it, as each archive routine does in its finally block.
        /// </summary>
        public string GetTemporaryDirectory()
        {
            var tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // CreateDirectory is needed because GetRandomFileName only produces a name and creates
            // nothing on disk.
            Directory.CreateDirectory(tempDirectory);

            return tempDirectory;
        }
        #endregion Common

        /// <summary>
        /// Empty override: disposing the extractor runs no cleanup here and does not call the base
        /// implementation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
