/*
 * Parses the command line into a source and a destination context for one project, queues each
 * type/name pair as an item to migrate, then runs the migration manager, printing its events and
 * each result with its errors. Import reads from files and writes to PostgreSQL. Export reads from
 * PostgreSQL and writes to a folder, with one encrypt flag applied to all five encryption
 * settings. Bad arguments give exit code 2; a finished result loop gives 0.
 */
using System;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Implementation.MigrationManager;

namespace GalleVan.Common.DataMigration.Example
{
    /// <summary>
    /// Imports items of a file project into the database, or exports items of a database project to a folder.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: import <project> (<MigrationType> <file>)...\n" +
            "       export <project> <folder> <zip:true|false> <encrypt:true|false> (<MigrationType> <name>)...";

        public static int Main(string[] args)
        {
            var isImport = args.Length > 0 && args[0] == "import";
            // Items begin after the fixed arguments. Import has two (verb, project) and export has
            // five (verb, project, folder, zip, encrypt).
            var firstItem = isImport ? 2 : 5;
            // At least one type/name pair and a whole number of pairs are required. For example,
            // export with 8 arguments leaves 8 - 5 = 3, which is odd, so usage is printed. An
            // empty array or an unknown verb also fails here, before any argument is indexed.
            if (args.Length < firstItem + 2 || (args.Length - firstItem) % 2 != 0 || (!isImport && args[0] != "export"))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var project = args[1];
            ProjectSourceContext source;
            DestinationContext destination;
            if (isImport)
            {
                source = new FileProjectSourceContext { ProjectName = project };
                destination = new PostgreSqlProjectDestinationContext { ProjectName = project };
            }
            else
            {
                // bool.Parse accepts only true or false (case-insensitive) and throws
                // FormatException otherwise; this is not caught.
                var encrypt = bool.Parse(args[4]);
                source = new PostgreSqlProjectSourceContext { ProjectName = project };
                destination = new FileProjectDestinationContext
                {
                    ProjectName = project,
                    DestinationFolder = args[2],
                    IsZipFile = bool.Parse(args[3]),
                    EncryptLcMethod = encrypt,
                    EncryptMsMethod = encrypt,
                    EncryptQuantitationMethod = encrypt,
                    EncryptQuantitationResult = encrypt,
                    EncryptSampleData = encrypt
                };
            }

            for (var index = firstItem; index < args.Length; index += 2)
            {
                // The type is read at index and the name at index + 1, which the even-count check
                // keeps in range. Enum.Parse throws on an unknown type name.
                source.AddToBeMigratedItem(new MigrationInputItem(Enum.Parse<MigrationType>(args[index]), args[index + 1]));
            }

            var manager = new MigrationManager();
            // Handlers are attached before Migrate is called so that any events it raises reach
            // the console.
            manager.Start += count => Console.WriteLine($"Migrating {count} item(s)");
            manager.InProgress += result => Console.WriteLine($"  done: {result.ItemLocator}");
            manager.Error += exception => Console.WriteLine($"  error: {exception.Message}");
            manager.Complete += () => Console.WriteLine("Complete");

            foreach (var result in manager.Migrate(source, destination))
            {
                Console.WriteLine($"{result.ItemLocator}: migrated={result.IsMigrated} name={result.ActualMigrationItemName}");
                foreach (var error in result.Errors)
                {
                    // Each error is a three-part tuple printed in order.
                    Console.WriteLine($"  {error.Item1} {error.Item2}: {error.Item3}");
                }
            }

            return 0;
        }
    }
}
