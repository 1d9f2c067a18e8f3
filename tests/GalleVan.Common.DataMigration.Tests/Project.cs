/*
 * Builds small source projects for migration tests and checks what comes out of them. On the file
 * side, the Write* helpers lay out methods, batch templates, run batches with sample files and
 * quantitation results in temporary folders, and Package can zip such a folder. On the database
 * side, AddSample and AddRunBatch insert matching PostgreSQL rows. Import migrates file items into
 * a PostgreSQL project through MigrationManager, and Export migrates database items back to files.
 * Output locates the exported files, and the Assert helpers check them; expected sample bytes are
 * rebuilt from the sample name, so no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO;
using GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation.Dao;
using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Implementation.MigrationManager;
using GalleVan.Common.DataReaderWriter;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Acquisition.DeviceData;
using GalleVan.Common.Domain.Acquisition.Methods;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Acquisition.Utilities;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Quantitation.Methods;
using GalleVan.Common.Domain.Quantitation.Results;
using Npgsql;
using Xunit;

namespace GalleVan.Common.DataMigration.Tests
{
    /// <summary>
    /// Holds no fields, so helpers can be called in any order and from any test.
    /// </summary>
    internal static class Project
    {
        /// <summary>
        /// Each header gets exactly one device entry with this name, and AssertSampleRows expects
        /// it on the device row.
        /// </summary>
        public const string Device = "UV";

        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens, so the result is 8 hex characters, short
        /// but unlikely to repeat between tests.
        /// </summary>
        public static string Id() => Guid.NewGuid().ToString("N").Substring(0, 8);

        public static string NewFolder() => FilePathUtility.GetTemporaryDirectory();

        /// <summary>
        /// Wraps the value in one Param element so a saved entity carries a marker that ParamOf can
        /// read back after a round trip.
        /// </summary>
        public static XmlElement[] Param(string value)
        {
            var element = new XmlDocument().CreateElement("Param");
            element.InnerText = value;
            return new[] { element };
        }

        /// <summary>
        /// Reads the property named OtherElements by reflection, so any entity type works. It
        /// returns null when the property value is null, empty or not an XmlElement array. The item
        /// must expose a public OtherElements property, or GetValue is called on null.
        /// </summary>
        public static string ParamOf(object item) =>
            (item.GetType().GetProperty("OtherElements").GetValue(item) as XmlElement[])?.FirstOrDefault()?.InnerText;

        /// <summary>
        /// The payload comes from the sample name, for example "S1" gives the UTF-8 bytes of
        /// "ms-S1". Assertions rebuild it instead of storing it.
        /// </summary>
        public static byte[] MassSpec(string sample) => Encoding.UTF8.GetBytes("ms-" + sample);

        public static byte[] DeviceData(string sample) => Encoding.UTF8.GetBytes("uv-" + sample);

        /// <summary>
        /// With no parts, Path.Combine(parts) is empty, so the root itself is created.
        /// CreateDirectory also creates missing parents and does nothing if the folder exists.
        /// </summary>
        public static string Folder(string root, params string[] parts)
        {
            var folder = Path.Combine(root, Path.Combine(parts));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Layout is "&lt;project&gt;/LC Methods/&lt;name&gt;.method", with the name also stored as
        /// the Param marker.
        /// </summary>
        public static string WriteLcMethod(string projectDir, string name)
        {
            var path = Path.Combine(Folder(projectDir, "LC Methods"), name + ".method");
            new LcMethodXmlHelper().SaveToFile(new LcMethod { Name = name, OtherElements = Param(name) }, path);
            return path;
        }

        public static string WriteMsMethod(string projectDir, string name)
        {
            var path = Path.Combine(Folder(projectDir, "MS Methods"), name + ".method");
            // Serializes to XML first and saves through DataXmlWriter, rather than through a
            // SaveToFile call on the helper.
            DataXmlWriter.SaveXmlToFile(new MsMethodXmlHelper().Serialize(new MsMethod { Name = name, OtherElements = Param(name) }), path);
            return path;
        }

        /// <summary>
        /// Takes the target folder directly, so the caller places it either in a project or inside
        /// a result's "Quantitation Methods" folder.
        /// </summary>
        public static string WriteQuantitationMethod(string folder, string name)
        {
            var path = Path.Combine(Folder(folder), name + ".qmf");
            new QuantitationMethodSqliteDao().SaveToFile(new QuantitationMethod { Name = name, OtherElements = Param(name) }, path);
            return path;
        }

        public static string WriteTemplateBatch(string projectDir, string name)
        {
            var path = Path.Combine(Folder(projectDir, "Batch Templates"), name + ".xml");
            new TemplateBatchXmlHelper().SaveToFile(new TemplateBatch { Name = name, OtherElements = Param(name) }, path);
            return path;
        }

        /// <summary>
        /// Device FileIndex 1 pairs with the "_1" suffix used for device data files and rows.
        /// </summary>
        public static SampleDataHeaderContent Header(string project, BatchItem batch, string sample, string dataFilePath)
        {
            var header = new SampleDataHeaderContent
            {
                ProjectName = project,
                BatchItem = batch,
                SampleItem = new SampleItem { Name = sample, Guid = Guid.NewGuid(), DataFilePath = dataFilePath }
            };
            header.DeviceDataInformations.DeviceDataInformation.Add(new DeviceDataInformation { DeviceName = Device, FileIndex = 1 });
            return header;
        }

        /// <summary>
        /// Creates "&lt;parent&gt;/&lt;sample&gt;/" holding "&lt;sample&gt;.idh", the mass-spec
        /// "&lt;sample&gt;.ird" and the device "&lt;sample&gt;_1.ird". The header's DataFilePath
        /// points to the mass-spec file, and the header's project is "Source", the same name Import
        /// uses. It returns the .idh path.
        /// </summary>
        public static string WriteSample(string parentDir, BatchItem batch, string sample)
        {
            var folder = Folder(parentDir, sample);
            var idh = Path.Combine(folder, sample + ".idh");
            var header = Header("Source", batch, sample, Path.ChangeExtension(idh, ".ird"));
            DataXmlWriter.SaveXmlToFile(SampleDataHeaderContentXmlHelper.Serialize(header), idh);
            WriteBinary(Path.ChangeExtension(idh, ".ird"), MassSpec(sample));
            WriteBinary(Path.Combine(folder, sample + "_1.ird"), DeviceData(sample));
            return idh;
        }

        /// <summary>
        /// Writes "&lt;project&gt;/Acquired Data/&lt;batch&gt;/" with one folder per sample plus
        /// "&lt;batch&gt;.xml". Every sample header shares the run batch's BatchItem. Each queue
        /// entry gets its own new Guid, separate from the one in that sample's header.
        /// </summary>
        public static string WriteRunBatch(string projectDir, string batch, params string[] samples)
        {
            var batchDir = Folder(projectDir, "Acquired Data", batch);
            var runBatch = new RunBatch { Name = batch, ProjectName = "Source", BatchItem = new BatchItem { Name = batch, Guid = Guid.NewGuid() } };
            foreach (var sample in samples)
            {
                var idh = WriteSample(batchDir, runBatch.BatchItem, sample);
                var item = new QueueSampleItem();
                item.WritableQueueSampleItem.SampleItem = new SampleItem { Name = sample, Guid = Guid.NewGuid(), DataFilePath = Path.ChangeExtension(idh, ".ird") };
                runBatch.QueueSampleItems.Add(item);
            }

            var path = Path.Combine(batchDir, batch + ".xml");
            new RunBatchXmlHelper().SaveToFile(runBatch, path);
            return path;
        }

        /// <summary>
        /// Creates "&lt;project&gt;/Quantitation Results/&lt;name&gt;/" with the method under
        /// "Quantitation Methods", one sample under "Sample Data" and the "&lt;name&gt;.rpf" result
        /// file.
        /// </summary>
        public static string WriteQuantitationResult(string projectDir, string name, string method, string batch, string sample)
        {
            var resultDir = Folder(projectDir, "Quantitation Results", name);
            WriteQuantitationMethod(Path.Combine(resultDir, "Quantitation Methods"), method);
            WriteSample(Path.Combine(resultDir, "Sample Data"), new BatchItem { Name = batch, Guid = Guid.NewGuid() }, sample);
            var path = Path.Combine(resultDir, name + ".rpf");
            new QuantitationResultSqliteDao().SaveToFile(Result(name, method, batch, sample), path);
            return path;
        }

        public static QuantitationResult Result(string name, string method, string batch, string sample)
        {
            // ResultIDString joins name and batch, for example "R1" and "B1" give "R1/B1". File
            // names are relative: the method becomes "M1.qmf" and the data file "B1/S1/S1.ird".
            var result = new QuantitationResult { Name = name, ResultIDString = name + "/" + batch, OtherElements = Param(name) };
            result.MethodFiles.Add(new QuantitationFile { FileName = method + ".qmf" });
            result.DataFiles.Add(new QuantitationFile { FileName = $"{batch}/{sample}/{sample}.ird" });
            result.SampleQuantitationResults.Add(new SampleQuantitationResult { RefQuantMethodName = method });
            return result;
        }

        /// <summary>
        /// Stores the bytes through DataBinaryWriter.ConvertContent. AssertSampleFiles later reads
        /// them back with DataBinaryReader.GetContent and expects the original bytes.
        /// </summary>
        public static void WriteBinary(string path, byte[] content)
        {
            using (var writer = new DataBinaryWriter())
            {
                writer.Open(path);
                writer.WriteContent(writer.ConvertContent(content));
            }
        }

        /// <summary>
        /// ZipFile.CreateFromDirectory throws if packagePath already exists, so each package needs
        /// a fresh path.
        /// </summary>
        public static string Package(string folder, string packagePath)
        {
            ZipFile.CreateFromDirectory(folder, packagePath);
            return packagePath;
        }

        /// <summary>
        /// Migrates every item kind, not just quantitation results.
        /// </summary>
        public static List<IMigrationResult> Import(string project, params MigrationInputItem[] items) => Import(project, false, items);

        public static List<IMigrationResult> Import(string project, bool resultOnly, params MigrationInputItem[] items)
        {
            // The source project is always "Source", so the items passed in must come from folders
            // written by these helpers. The destination is the named PostgreSQL project.
            var source = new FileProjectSourceContext { ProjectName = "Source", MigrateQuantitationResultOnly = resultOnly };
            items.ToList().ForEach(source.AddToBeMigratedItem);
            return new MigrationManager().Migrate(source, new PostgreSqlProjectDestinationContext { ProjectName = project });
        }

        /// <summary>
        /// Each call gets a new temporary folder. One flag sets all five encryption options
        /// together.
        /// </summary>
        public static FileProjectDestinationContext Destination(bool zip, bool encrypt) => new FileProjectDestinationContext
        {
            ProjectName = "Exported",
            DestinationFolder = NewFolder(),
            IsZipFile = zip,
            EncryptLcMethod = encrypt,
            EncryptMsMethod = encrypt,
            EncryptQuantitationMethod = encrypt,
            EncryptQuantitationResult = encrypt,
            EncryptSampleData = encrypt
        };

        public static List<IMigrationResult> Export(string project, FileProjectDestinationContext destination, params MigrationInputItem[] items)
        {
            // Reads from the named PostgreSQL project, normally one seeded with AddSample or
            // AddRunBatch.
            var source = new PostgreSqlProjectSourceContext { ProjectName = project };
            items.ToList().ForEach(source.AddToBeMigratedItem);
            return new MigrationManager().Migrate(source, destination);
        }

        /// <summary>
        /// Without zipping, this joins the folder parts under DestinationFolder, so "P", "Acquired
        /// Data", "B1" gives "&lt;dest&gt;/Acquired Data/B1". With zipping, it extracts
        /// "&lt;dest&gt;/P.3qexport" into a new folder each call and returns that folder's root,
        /// ignoring the folder parts.
        /// </summary>
        public static string Output(FileProjectDestinationContext destination, string package, params string[] folder)
        {
            if (!destination.IsZipFile)
            {
                return Path.Combine(destination.DestinationFolder, Path.Combine(folder));
            }

            var unzipped = NewFolder();
            ZipFile.ExtractToDirectory(Path.Combine(destination.DestinationFolder, package + ".3qexport"), unzipped);
            return unzipped;
        }

        /// <summary>
        /// Errors are checked before IsMigrated, so a failure reports the error list rather than
        /// only a false flag.
        /// </summary>
        public static void Migrated(IMigrationResult result)
        {
            Assert.Empty(result.Errors);
            Assert.True(result.IsMigrated);
        }

        /// <summary>
        /// Expects an error tuple whose first item is "Sample" and second is "LoadFailed".
        /// </summary>
        public static void SampleNotSaved(IMigrationResult result)
        {
            Assert.False(result.IsMigrated);
            Assert.Contains(result.Errors, error => error.Item1 == "Sample" && error.Item2 == "LoadFailed");
        }

        /// <summary>
        /// Encryption is judged by whether the plain text can still be found in the file. For
        /// example, encrypted false requires the text to be present, and true requires it to be
        /// absent.
        /// </summary>
        public static void AssertEncrypted(string path, bool encrypted, string plainText)
        {
            Assert.True(File.Exists(path), path);
            Assert.Equal(!encrypted, File.ReadAllText(path).Contains(plainText));
        }

        /// <summary>
        /// Checks the header name and both payloads against the bytes rebuilt from the sample name.
        /// </summary>
        public static void AssertSampleFiles(string sampleDir, string sample)
        {
            var header = SampleDataHeaderContentXmlHelper.Deserialize(DataXmlReader.LoadXmlFromFile(Path.Combine(sampleDir, sample + ".idh")));
            Assert.Equal(sample, header.SampleItem.Name);
            using (var reader = new DataBinaryReader())
            {
                Assert.Equal(MassSpec(sample), reader.GetContent(Path.Combine(sampleDir, sample + ".ird"), true));
                Assert.Equal(DeviceData(sample), reader.GetContent(Path.Combine(sampleDir, sample + "_1.ird"), true));
            }
        }

        /// <summary>
        /// The header and mass-spec rows are looked up by project, batch and sample. The device row
        /// is found by its unique name "&lt;sample&gt;_1" alone, and its project, batch and device
        /// name are then compared as one tuple.
        /// </summary>
        public static void AssertSampleRows(NpgsqlConnection connection, string project, string batch, string sample, AcquisitionType type)
        {
            var header = SampleDataHeaderDao.Get(connection, project, batch, sample);
            Assert.Equal(type, header.AcquisitionType);
            Assert.Equal(sample, header.UniqueName);
            Assert.Equal(batch, header.Content.BatchItem.Name);
            Assert.Equal(MassSpec(sample), SampleDataDao.Get(connection, project, batch, sample).Content);
            var device = SampleDataDao.Get(connection, sample + "_1");
            Assert.Equal((project, batch, Device), (device.ProjectName, device.BatchName, device.DeviceName));
            Assert.Equal(DeviceData(sample), device.Content);
        }

        /// <summary>
        /// Inserts three rows in order: the header, then the mass-spec row, then the device row.
        /// The mass-spec row uses DeviceName "MassSpec" and reads header.Id after the header is
        /// created. The device row is named "&lt;sample&gt;_1", has no SampleDataHeaderId, and
        /// links to the header only through SampleGuid and HeaderName.
        /// </summary>
        public static void AddSample(NpgsqlConnection connection, string project, string batch, string sample, AcquisitionType type)
        {
            var content = Header(project, new BatchItem { Name = batch, Guid = Guid.NewGuid() }, sample, $"{batch}/{sample}/{sample}.ird");
            var header = new SampleDataHeader
            {
                ProjectName = project, BatchName = batch, Name = sample, UniqueName = sample,
                SampleGuid = content.SampleItem.Guid, AcquisitionType = type, Content = content
            };
            SampleDataHeaderDao.Create(connection, header);
            SampleDataDao.Create(connection, new SampleData
            {
                SampleDataHeaderId = header.Id, SampleGuid = header.SampleGuid, ProjectName = project, BatchName = batch,
                Name = sample, HeaderName = sample, UniqueName = sample, DeviceName = "MassSpec", Content = MassSpec(sample)
            });
            SampleDataDao.Create(connection, new SampleData
            {
                SampleGuid = header.SampleGuid, ProjectName = project, BatchName = batch, Name = sample + "_1",
                HeaderName = sample, UniqueName = sample + "_1", DeviceName = Device, Content = DeviceData(sample)
            });
        }

        /// <summary>
        /// Each sample is stored as AcquisitionType.RunBatch before the run batch row. That row is
        /// inserted last, with EntityState.Added, and its queue entries use relative
        /// "&lt;batch&gt;/&lt;sample&gt;/&lt;sample&gt;.ird" paths.
        /// </summary>
        public static void AddRunBatch(NpgsqlConnection connection, string project, string batch, params string[] samples)
        {
            var runBatch = new RunBatch { Name = batch, ProjectName = project, BatchItem = new BatchItem { Name = batch, Guid = Guid.NewGuid() } };
            foreach (var sample in samples)
            {
                AddSample(connection, project, batch, sample, AcquisitionType.RunBatch);
                var item = new QueueSampleItem();
                item.WritableQueueSampleItem.SampleItem = new SampleItem { Name = sample, Guid = Guid.NewGuid(), DataFilePath = $"{batch}/{sample}/{sample}.ird" };
                runBatch.QueueSampleItems.Add(item);
            }

            RunBatchDao.Create(connection, project, runBatch, EntityState.Added);
        }
    }
}
