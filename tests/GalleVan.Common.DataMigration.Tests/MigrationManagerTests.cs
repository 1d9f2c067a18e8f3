/*
 * Drives MigrationManager directly and through the Project helpers. The tests check which source
 * and destination pairs it accepts, the events it raises during a run and how failed items are
 * reported. A file source is filled with AddToBeMigratedItem before Migrate is called. Each result
 * carries IsMigrated and a list of error tuples of catalog, error type and message, which the
 * tests compare with formatted resource strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO;
using GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Implementation.MigrationManager;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;
using Xunit;
using static GalleVan.Common.DataMigration.Tests.Project;
using Resources = GalleVan.Common.DataMigration.Implementation.Properties.Resources;

namespace GalleVan.Common.DataMigration.Tests
{
    public class MigrationManagerTests
    {
        /// <summary>
        /// Like _dir, this is new for each test case.
        /// </summary>
        private readonly string _id = Id();
        private readonly string _dir = NewFolder();

        [Fact]
        public void CanMigrate_OnlyBetweenFileAndPostgreSql()
        {
            var manager = new MigrationManager();
            var file = new FileProjectSourceContext();
            var database = new PostgreSqlProjectSourceContext();
            // The file source has an item queued, so the empty result for the refused pair below
            // does not come from an empty source.
            file.AddToBeMigratedItem(new MigrationInputItem(MigrationType.LcMethod, WriteLcMethod(_dir, "Lc" + _id)));

            // Only file to PostgreSQL and PostgreSQL to file are accepted. Pairs of the same kind
            // are refused in both directions.
            Assert.True(manager.CanMigrate(file, new PostgreSqlProjectDestinationContext()));
            Assert.True(manager.CanMigrate(database, new FileProjectDestinationContext()));
            Assert.False(manager.CanMigrate(file, new FileProjectDestinationContext()));
            Assert.False(manager.CanMigrate(database, new PostgreSqlProjectDestinationContext()));
            // Migrate on a refused pair returns an empty list rather than throwing.
            Assert.Empty(manager.Migrate(file, new FileProjectDestinationContext { DestinationFolder = _dir }));
        }

        [Fact]
        public void Migrate_RaisesStartInProgressErrorComplete()
        {
            var events = new List<string>();
            var manager = new MigrationManager();
            manager.Start += count => events.Add("Start " + count);
            manager.InProgress += result => events.Add("InProgress " + result.IsMigrated);
            manager.Error += exception => events.Add("Error");
            manager.Complete += () => events.Add("Complete");
            var source = new FileProjectSourceContext { ProjectName = "Source" };
            source.AddToBeMigratedItem(new MigrationInputItem(MigrationType.LcMethod, WriteLcMethod(_dir, "Lc" + _id)));
            // This batch template file is never written, so the second item cannot be read.
            source.AddToBeMigratedItem(new MigrationInputItem(MigrationType.BatchTemplate, Path.Combine(_dir, "missing.xml")));

            var results = manager.Migrate(source, new PostgreSqlProjectDestinationContext { ProjectName = "Events-" + _id });

            // Start reports both queued items. The LC method gives one InProgress with True, while
            // the missing template raises Error but gives no InProgress and no result. Complete
            // comes last, so the run yields one result for two items.
            Assert.Single(results);
            Assert.Equal(new[] { "Start 2", "InProgress True", "Error", "Complete" }, events);
        }

        [Fact]
        public void Import_BadFiles_ReportErrors()
        {
            var project = "ImportErrors-" + _id;
            var missing = Path.Combine(_dir, "missing.method");
            var missingPackage = Path.Combine(_dir, "missing.3qexport");
            // WriteLcMethod's file is moved from its .method path to the .txt path, leaving a
            // readable method file under the wrong extension.
            var wrongExtension = Path.ChangeExtension(WriteLcMethod(_dir, "Wrong" + _id), ".txt");
            File.Move(Path.ChangeExtension(wrongExtension, ".method"), wrongExtension);
            var noRootFile = Path.Combine(_dir, "NoRoot.3qexport");
            // The package is zipped from the contents of the nested folder, and importing it must
            // give an IllegalSource error with the FileImportError message.
            WriteLcMethod(Path.Combine(_dir, "nested"), "Nested" + _id);
            ZipFile.CreateFromDirectory(Path.Combine(_dir, "nested"), noRootFile);

            var results = Import(project,
                new MigrationInputItem(MigrationType.LcMethod, missing),
                new MigrationInputItem(MigrationType.LcMethod, missingPackage),
                new MigrationInputItem(MigrationType.LcMethod, wrongExtension),
                new MigrationInputItem(MigrationType.LcMethod, noRootFile));

            // All four items fail. The messages are checked for the two missing paths and for the
            // package, while the wrong extension shows only through the method not being stored.
            Assert.All(results, result => Assert.False(result.IsMigrated));
            Assert.Contains(string.Format(Resources.FileLcMethodNotExistError, missing), results[0].Errors[0].Item3);
            Assert.Contains(string.Format(Resources.FileLcMethodZipNotExistError, missingPackage), results[1].Errors[0].Item3);
            Assert.Equal(Tuple.Create(MigrationResultCatalog.LcMethod, MigrationResultErrorType.IllegalSource,
                string.Format(Resources.FileImportError, Resources.LCMethod, noRootFile)), results[3].Errors[0]);
            using (var db = new DbContext())
            {
                Assert.False(LcMethodDao.Exist(db.Connection, project, "Wrong" + _id));
                Assert.False(LcMethodDao.Exist(db.Connection, project, "Nested" + _id));
            }
        }

        [Fact]
        public void Export_MissingItems_ReportErrors()
        {
            var project = "ExportErrors-" + _id;
            var name = "Missing" + _id;
            // Every migration type is listed, each paired with the resource text of its not-found
            // message.
            var expected = new (MigrationType, string)[]
            {
                (MigrationType.LcMethod, Resources.PostgresqlLcMethodNotExist),
                (MigrationType.MsMethod, Resources.PostgresqlMsMethodNotExist),
                (MigrationType.QuantitationMethod, Resources.PostgresqlQuantitationMethodNotExist),
                (MigrationType.QuantitationResult, Resources.PostgresqlQuantitationResultNotExist),
                (MigrationType.BatchTemplate, Resources.PostgresqlBatchTemplateNotExist),
                (MigrationType.RunBatch, Resources.PostgresqlRunBatchNotExist),
                (MigrationType.Sample, Resources.PostgresqlSampleDataHeaderNotExist)
            };
            var items = Array.ConvertAll(expected, e => new MigrationInputItem(e.Item1, name));
            var destination = Destination(false, true);

            var results = Export(project, destination, items);

            // Unlike the missing file in the events test, each missing database item still yields
            // a result, and they are checked in input order.
            Assert.Equal(expected.Length, results.Count);
            for (var i = 0; i < expected.Length; i++)
            {
                Assert.False(results[i].IsMigrated);
                // Each message is formatted with the name as its first argument and the project as
                // its second, for example PostgresqlLcMethodNotExist with Missing<id> and
                // ExportErrors-<id>.
                Assert.Contains(results[i].Errors, error => error.Item2 == MigrationResultErrorType.ExtractFailed
                    && error.Item3 == string.Format(expected[i].Item2, name, project));
            }
            // Every item failed, and nothing at all is left in the destination folder.
            Assert.Empty(Directory.GetFileSystemEntries(destination.DestinationFolder));
        }

        [Fact]
        public void Export_PlainSampleData_Refused()
        {
            var project = "ExportPlainSample-" + _id;
            var (batch, sample) = ("B" + _id, "S" + _id);
            using (var db = new DbContext())
            {
                AddSample(db.Connection, project, batch, sample, AcquisitionType.Batch);
            }

            // Exporting sample data with encrypt off is refused with a single LoadFailed error
            // carrying FileSampleLoadError. This matches the export tests, where unencrypted
            // exports skip sample data.
            var result = Export(project, Destination(false, false), new MigrationInputItem(MigrationType.Sample, sample))[0];

            Assert.False(result.IsMigrated);
            Assert.Equal(Tuple.Create(MigrationResultCatalog.Sample, MigrationResultErrorType.LoadFailed,
                string.Format(Resources.FileSampleLoadError, sample)), Assert.Single(result.Errors));
        }
    }
}
