/*
 * Seeds a PostgreSQL project through the DAOs, exports one named item to a file destination and
 * reads the written files back. Each project name is built from the item kind, the zip and encrypt
 * flags and _id, so every theory case works in its own project. The method and template tests
 * expect ParamOf of the read-back object to equal the item name, which was put into OtherElements
 * through Param; this checks that unmodelled elements survive export. The result and run batch
 * tests show that sample data is written only when encrypt is true. Without encryption, the
 * exported item is checked with SampleNotSaved instead of Migrated.
 */
using System.IO;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext;
using GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation.Dao;
using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Acquisition.Methods;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Quantitation.Methods;
using Xunit;
using static GalleVan.Common.DataMigration.Tests.Project;

namespace GalleVan.Common.DataMigration.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test case, so each case gets its own _id and
        /// therefore its own item names.
        /// </summary>
        private readonly string _id = Id();

        /// <summary>
        /// Zip without encryption is not one of the cases, so the zip flag only ever appears
        /// together with encryption.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void Export_LcMethod(bool zip, bool encrypt)
        {
            var project = $"ExportLc{zip}{encrypt}-{_id}";
            var name = "Lc" + _id;
            // The DAO writes run in their own connection scope, which is disposed before Export
            // runs.
            using (var db = new DbContext())
            {
                LcMethodDao.Create(db.Connection, project, new LcMethod { Name = name, OtherElements = Param(name) }, EntityState.Added);
            }
            var destination = Destination(zip, encrypt);

            // Export is given a single item, so the first entry of the returned list is the result
            // for that item.
            Migrated(Export(project, destination, new MigrationInputItem(MigrationType.LcMethod, name))[0]);

            // An encrypted LC method is written as name.method and a plain one as name.method.xml,
            // in the item's LC Methods folder.
            var path = Path.Combine(Output(destination, name, "LC Methods"), name + (encrypt ? ".method" : ".method.xml"));
            Assert.Equal(name, ParamOf(new LcMethodXmlHelper().ReadFromFile(path)));
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void Export_MsMethod(bool zip, bool encrypt)
        {
            var project = $"ExportMs{zip}{encrypt}-{_id}";
            var name = "Ms" + _id;
            using (var db = new DbContext())
            {
                MsMethodDao.Create(db.Connection, project, new MsMethod { Name = name, OtherElements = Param(name) }, EntityState.Added);
            }
            var destination = Destination(zip, encrypt);

            Migrated(Export(project, destination, new MigrationInputItem(MigrationType.MsMethod, name))[0]);

            var path = Path.Combine(Output(destination, name, "MS Methods"), name + (encrypt ? ".method" : ".method.xml"));
            // The MS method test also calls AssertEncrypted, passing it the encrypt flag and the
            // root tag text "<MsMethod".
            AssertEncrypted(path, encrypt, "<MsMethod");
            Assert.Equal(name, ParamOf(new MsMethodXmlHelper().ReadFromFile(path)));
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void Export_QuantitationMethod(bool zip, bool encrypt)
        {
            var project = $"ExportQm{zip}{encrypt}-{_id}";
            var name = "Qm" + _id;
            using (var db = new DbContext())
            {
                QuantitationMethodDao.Create(db.Connection, project, new QuantitationMethod { Name = name, OtherElements = Param(name) }, EntityState.Added);
            }
            var destination = Destination(zip, encrypt);

            Migrated(Export(project, destination, new MigrationInputItem(MigrationType.QuantitationMethod, name))[0]);

            // A quantitation method is written as .qmf when encrypted and .qmx when not, and it is
            // read back with the SQLite DAO rather than an XML helper.
            var path = Path.Combine(Output(destination, name, "Quantitation Methods"), name + (encrypt ? ".qmf" : ".qmx"));
            Assert.Equal(name, ParamOf(new QuantitationMethodSqliteDao().ReadFromFile(path)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Export_BatchTemplate(bool zip)
        {
            var project = $"ExportBt{zip}-{_id}";
            var name = "Bt" + _id;
            using (var db = new DbContext())
            {
                TemplateBatchDao.Create(db.Connection, project, new TemplateBatch { Name = name, OtherElements = Param(name) }, EntityState.Added);
            }
            // A batch template is always exported with encrypt set, and its file is name.xml in
            // both zip cases.
            var destination = Destination(zip, true);

            Migrated(Export(project, destination, new MigrationInputItem(MigrationType.BatchTemplate, name))[0]);

            var path = Path.Combine(Output(destination, name, "Batch Templates"), name + ".xml");
            Assert.Equal(name, ParamOf(new TemplateBatchXmlHelper().ReadFromFile(path)));
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void Export_QuantitationResult_WithMethodsAndSamples(bool zip, bool encrypt)
        {
            var project = $"ExportQr{zip}{encrypt}-{_id}";
            var (name, method, batch, sample) = ("Qr" + _id, "Qm" + _id, $"B{zip}{encrypt}{_id}", $"S{zip}{encrypt}{_id}");
            using (var db = new DbContext())
            {
                QuantitationMethodDao.Create(db.Connection, project, new QuantitationMethod { Name = method, OtherElements = Param(method) }, EntityState.Added);
                // The method and the run batch sample are created before the result that names
                // them.
                AddSample(db.Connection, project, batch, sample, AcquisitionType.RunBatch);
                QuantitationResultDao.Create(db.Connection, project, Result(name, method, batch, sample), EntityState.Added);
            }
            var destination = Destination(zip, encrypt);

            var exported = Export(project, destination, new MigrationInputItem(MigrationType.QuantitationResult, name))[0];

            // A result is exported into a folder of its own name under Quantitation Results. That
            // folder holds the result file (.rpf encrypted, .rpx plain), a Quantitation Methods
            // subfolder and, when encrypted, a Sample Data folder.
            var folder = Output(destination, name, "Quantitation Results", name);
            Assert.Equal(name, ParamOf(new QuantitationResultSqliteDao().ReadFromFile(Path.Combine(folder, name + (encrypt ? ".rpf" : ".rpx")))));
            var methodPath = Path.Combine(folder, "Quantitation Methods", method + (encrypt ? ".qmf" : ".qmx"));
            Assert.Equal(method, ParamOf(new QuantitationMethodSqliteDao().ReadFromFile(methodPath)));
            // Sample data is exported only when encrypt is true. Without encryption the result and
            // its method are still written, but the item is checked with SampleNotSaved.
            if (encrypt)
            {
                Migrated(exported);
                AssertSampleFiles(Path.Combine(folder, "Sample Data", sample), sample);
            }
            else
            {
                SampleNotSaved(exported);
            }
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void Export_RunBatch_WithSamplesAndDeviceData(bool zip, bool encrypt)
        {
            var project = $"ExportRb{zip}{encrypt}-{_id}";
            var (batch, first, second) = ("B" + _id, $"S1{zip}{encrypt}{_id}", $"S2{zip}{encrypt}{_id}");
            using (var db = new DbContext())
            {
                AddRunBatch(db.Connection, project, batch, first, second);
            }
            var destination = Destination(zip, encrypt);

            var exported = Export(project, destination, new MigrationInputItem(MigrationType.RunBatch, batch))[0];

            // A run batch is exported to Acquired Data/batch, which holds batch.xml and one
            // subfolder for each sample.
            var folder = Output(destination, batch, "Acquired Data", batch);
            Assert.Equal(batch, new RunBatchXmlHelper().ReadFromFile(Path.Combine(folder, batch + ".xml")).Name);
            // Unencrypted export still writes the batch file but no sample data, so the sample
            // file checks are skipped.
            if (!encrypt)
            {
                SampleNotSaved(exported);
                return;
            }
            Migrated(exported);
            AssertSampleFiles(Path.Combine(folder, first), first);
            AssertSampleFiles(Path.Combine(folder, second), second);
        }

        /// <summary>
        /// A sample is exported from its name alone, whether it belongs to a Batch or a RunBatch,
        /// and it always goes to Acquired Data/batch/sample with encryption on.
        /// </summary>
        [Theory]
        [InlineData(AcquisitionType.Batch, false)]
        [InlineData(AcquisitionType.RunBatch, false)]
        [InlineData(AcquisitionType.RunBatch, true)]
        public void Export_SampleByUniqueName(AcquisitionType type, bool zip)
        {
            var project = $"ExportSample{type}{zip}-{_id}";
            var (batch, sample) = ("B" + _id, $"S{type}{zip}{_id}");
            using (var db = new DbContext())
            {
                AddSample(db.Connection, project, batch, sample, type);
            }
            var destination = Destination(zip, true);

            Migrated(Export(project, destination, new MigrationInputItem(MigrationType.Sample, sample))[0]);

            AssertSampleFiles(Path.Combine(Output(destination, batch, "Acquired Data", batch), sample), sample);
        }
    }
}
