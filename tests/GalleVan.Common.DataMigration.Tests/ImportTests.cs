/*
 * Writes items as files, or as folders zipped into .3qexport packages, inside a per-instance
 * folder. It imports them into a PostgreSQL project and checks the stored rows through the DAOs.
 * The quantitation result tests show that importing a result also stores the method it names and
 * the run batch and sample behind its data file. The last test imports the same items twice into
 * one project. The second run picks the next free names, and the stored result's references follow
 * the renamed method and batch.
 */
using System.IO;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext;
using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;
using Xunit;
using static GalleVan.Common.DataMigration.Tests.Project;

namespace GalleVan.Common.DataMigration.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// _id keeps project and item names apart between test cases.
        /// </summary>
        private readonly string _id = Id();
        /// <summary>
        /// _dir is a fresh folder for each test case, and the Write helpers put their files in it.
        /// </summary>
        private readonly string _dir = NewFolder();

        [Fact]
        public void Import_LcMethod()
        {
            var project = "ImportLc-" + _id;
            var name = "Lc" + _id;

            // WriteLcMethod returns the path it wrote, and that path becomes the item's source.
            Migrated(Import(project, new MigrationInputItem(MigrationType.LcMethod, WriteLcMethod(_dir, name)))[0]);

            using (var db = new DbContext())
            {
                // ParamOf of the stored method must give back the name, which shows that the
                // unmodelled elements in the file reached the database.
                Assert.Equal(name, ParamOf(LcMethodDao.Get(db.Connection, project, name)));
            }
        }

        [Fact]
        public void Import_MsMethod()
        {
            var project = "ImportMs-" + _id;
            var name = "Ms" + _id;

            Migrated(Import(project, new MigrationInputItem(MigrationType.MsMethod, WriteMsMethod(_dir, name)))[0]);

            using (var db = new DbContext())
            {
                Assert.Equal(name, ParamOf(MsMethodDao.Get(db.Connection, project, name)));
            }
        }

        [Fact]
        public void Import_QuantitationMethod()
        {
            var project = "ImportQm-" + _id;
            var name = "Qm" + _id;
            // The method file is written into a Quantitation Methods subfolder of _dir, not into
            // _dir itself.
            var path = WriteQuantitationMethod(Path.Combine(_dir, "Quantitation Methods"), name);

            Migrated(Import(project, new MigrationInputItem(MigrationType.QuantitationMethod, path))[0]);

            using (var db = new DbContext())
            {
                Assert.Equal(name, ParamOf(QuantitationMethodDao.Get(db.Connection, project, name)));
            }
        }

        [Fact]
        public void Import_BatchTemplate()
        {
            var project = "ImportBt-" + _id;
            var name = "Bt" + _id;

            Migrated(Import(project, new MigrationInputItem(MigrationType.BatchTemplate, WriteTemplateBatch(_dir, name)))[0]);

            using (var db = new DbContext())
            {
                Assert.Equal(name, ParamOf(TemplateBatchDao.Get(db.Connection, project, name)));
            }
        }

        [Fact]
        public void Import_QuantitationResultOnly_BringsMethodsAndSamplesInRunBatches()
        {
            var project = "ImportQr-" + _id;
            var (name, method, batch, sample) = ("Qr" + _id, "Qm" + _id, "B" + _id, "S" + _id);
            var path = WriteQuantitationResult(_dir, name, method, batch, sample);

            // This import passes true before the items, as every test here that imports a
            // quantitation result does.
            Migrated(Import(project, true, new MigrationInputItem(MigrationType.QuantitationResult, path))[0]);

            using (var db = new DbContext())
            {
                var result = QuantitationResultDao.Get(db.Connection, project, name);
                Assert.Equal(name, ParamOf(result));
                // The stored result still refers to the method by its name, and the next assertion
                // shows the method itself was stored under that name.
                Assert.Equal(method, result.SampleQuantitationResults[0].RefQuantMethodName);
                Assert.Equal(method, ParamOf(QuantitationMethodDao.Get(db.Connection, project, method)));
                // No run batch item was imported, so the run batch and its sample come in through
                // the result.
                Assert.True(RunBatchDao.Exist(db.Connection, project, batch));
                AssertSampleRows(db.Connection, project, batch, sample, AcquisitionType.RunBatch);
            }
            // The sample files brought in by the import are checked by exporting the batch with
            // encryption on, since only encrypted exports write sample data.
            var destination = Destination(false, true);
            Migrated(Export(project, destination, new MigrationInputItem(MigrationType.RunBatch, batch))[0]);
            AssertSampleFiles(Output(destination, batch, "Acquired Data", batch, sample), sample);
        }

        [Fact]
        public void Import_RunBatch_WithSamplesAndDeviceData()
        {
            var project = "ImportRb-" + _id;
            // The batch name contains a dot. The batch deserialized from the stored content must
            // have exactly this name.
            var (batch, first, second) = ("B." + _id, "S1" + _id, "S2" + _id);

            Migrated(Import(project, new MigrationInputItem(MigrationType.RunBatch, WriteRunBatch(_dir, batch, first, second)))[0]);

            using (var db = new DbContext())
            {
                // Run batch content is read back as stored content and deserialized to reach
                // BatchItem.Name.
                var runBatch = new RunBatchXmlHelper()
                    .Deserialize(RunBatchDao.GetRunBatchContent(db.Connection, project, batch));
                Assert.Equal(batch, runBatch.BatchItem.Name);
                AssertSampleRows(db.Connection, project, batch, first, AcquisitionType.RunBatch);
                AssertSampleRows(db.Connection, project, batch, second, AcquisitionType.RunBatch);
            }
        }

        [Fact]
        public void Import_TuneBatchSample()
        {
            var project = "ImportTune-" + _id;
            var (batch, sample) = ("T" + _id, "S" + _id);
            // The sample is written under Acquired Data/batch, the layout that export produces,
            // and the returned path is the item's source.
            var idh = WriteSample(Folder(_dir, "Acquired Data", batch), new BatchItem { Name = batch }, sample);

            Migrated(Import(project, new MigrationInputItem(MigrationType.TuneBatchSample, idh))[0]);

            using (var db = new DbContext())
            {
                // A tune batch sample is stored with AcquisitionType.Batch, unlike the run batch
                // samples in the other tests.
                AssertSampleRows(db.Connection, project, batch, sample, AcquisitionType.Batch);
            }
        }

        [Fact]
        public void Import_Sample_InRunBatchMadeForIt()
        {
            var project = "ImportSample-" + _id;
            var (batch, sample) = ("B" + _id, "S" + _id);
            var idh = WriteSample(Folder(_dir, "Acquired Data", batch), new BatchItem { Name = batch }, sample);

            var result = Import(project, new MigrationInputItem(MigrationType.Sample, idh))[0];

            using (var db = new DbContext())
            {
                // Only the sample was imported, so an existing run batch with the batch's name
                // shows that the import made one for it.
                Assert.True(RunBatchDao.Exist(db.Connection, project, batch));
                AssertSampleRows(db.Connection, project, batch, sample, AcquisitionType.RunBatch);
            }
            Migrated(result);
        }

        [Fact]
        public void Import_FromPackages()
        {
            var project = "ImportPackage-" + _id;
            var (lc, batch, sample) = ("Lc" + _id, "B" + _id, "S" + _id);
            var (result, method, resultBatch, resultSample) = ("Qr" + _id, "Qm" + _id, "QB" + _id, "QS" + _id);
            // Each item is written into its own subfolder, and that folder is zipped into its own
            // .3qexport package, so no package holds another item's files.
            var lcPackage = Package(Path.GetDirectoryName(WriteLcMethod(Path.Combine(_dir, "lc"), lc)), Path.Combine(_dir, lc + ".3qexport"));
            var batchPackage = Package(Path.GetDirectoryName(WriteRunBatch(Path.Combine(_dir, "rb"), batch, sample)), Path.Combine(_dir, batch + ".3qexport"));
            var resultFile = WriteQuantitationResult(Path.Combine(_dir, "qr"), result, method, resultBatch, resultSample);
            var resultPackage = Package(Path.GetDirectoryName(resultFile), Path.Combine(_dir, result + ".3qexport"));

            var results = Import(project, true,
                new MigrationInputItem(MigrationType.LcMethod, lcPackage),
                new MigrationInputItem(MigrationType.RunBatch, batchPackage),
                new MigrationInputItem(MigrationType.QuantitationResult, resultPackage));

            // One result comes back for each of the three packages, and every one of them must be
            // migrated.
            Assert.Equal(3, results.Count);
            results.ForEach(Migrated);
            using (var db = new DbContext())
            {
                Assert.Equal(lc, ParamOf(LcMethodDao.Get(db.Connection, project, lc)));
                Assert.True(RunBatchDao.Exist(db.Connection, project, batch));
                AssertSampleRows(db.Connection, project, batch, sample, AcquisitionType.RunBatch);
                Assert.Equal(result, ParamOf(QuantitationResultDao.Get(db.Connection, project, result)));
                // The method carried inside the result package is only checked for existence here.
                Assert.True(QuantitationMethodDao.Exist(db.Connection, project, method));
                AssertSampleRows(db.Connection, project, resultBatch, resultSample, AcquisitionType.RunBatch);
            }
        }

        [Fact]
        public void Import_TakenNames_GetNextFreeNamesThatFollowThrough()
        {
            var project = "ImportTaken-" + _id;
            var (name, batch, sample) = ("Lc" + _id, "B" + _id, "S" + _id);
            var (result, method, resultBatch, resultSample) = ("Qr" + _id, "Qm" + _id, "QB" + _id, "QS" + _id);
            var items = new[]
            {
                new MigrationInputItem(MigrationType.LcMethod, WriteLcMethod(_dir, name)),
                new MigrationInputItem(MigrationType.RunBatch, WriteRunBatch(_dir, batch, sample)),
                new MigrationInputItem(MigrationType.QuantitationResult, WriteQuantitationResult(_dir, result, method, resultBatch, resultSample))
            };

            // The first import takes the plain names. The same items, read from the same files,
            // are then imported again into the same project.
            Import(project, true, items).ForEach(Migrated);
            var second = Import(project, true, items);

            second.ForEach(Migrated);
            // Each clashing name gets (1) appended, so for example Lc<id> becomes Lc<id>(1).
            // ActualMigrationItemName reports the name used, in the input order.
            Assert.Equal(new[] { name + "(1)", batch + "(1)", result + "(1)" }, second.ConvertAll(r => r.ActualMigrationItemName));
            using (var db = new DbContext())
            {
                Assert.Equal(name + "(1)", LcMethodDao.Get(db.Connection, project, name + "(1)").Name);
                Assert.True(RunBatchDao.Exist(db.Connection, project, batch + "(1)"));
                // The sample keeps its own name inside the renamed batch.
                AssertSampleRows(db.Connection, project, batch + "(1)", sample, AcquisitionType.RunBatch);
                var quantitation = QuantitationResultDao.Get(db.Connection, project, result + "(1)");
                // The stored result's method reference follows the rename to method(1). This is
                // the same kind of reference that
                // QuantitationResultUtil.UpdateQuantitationMethodName rewrites on a result.
                Assert.Equal(method + "(1)", quantitation.SampleQuantitationResults[0].RefQuantMethodName);
                // Worked example: batch QB<id> and sample QS<id> give QB<id>(1)/QS<id>/QS<id>.ird.
                // Only the batch part of the data file path changes, which is the part
                // QuantitationResultUtil.UpdateBatchName rewrites.
                Assert.Equal($"{resultBatch}(1)/{resultSample}/{resultSample}.ird", quantitation.DataFiles[0].FileName);
                Assert.True(QuantitationMethodDao.Exist(db.Connection, project, method + "(1)"));
                AssertSampleRows(db.Connection, project, resultBatch + "(1)", resultSample, AcquisitionType.RunBatch);
            }
        }
    }
}
