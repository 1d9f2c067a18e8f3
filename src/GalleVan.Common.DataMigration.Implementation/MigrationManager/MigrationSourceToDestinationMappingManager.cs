/*
 * Answers whether data may move from a given source type to a given destination type, using a
 * fixed table keyed by source and destination pairs. Each query builds a pair struct and looks it
 * up, and key matching depends on the struct's equality comparing both members.
 */
using System;
using System.Collections.Generic;
using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Implementation.MigrationManager
{
    public class MigrationSourceToDestinationMappingManager
    {
        /// <summary>
        /// Shared static table of pairs: a pair mapped to true is allowed, and a pair mapped to
        /// false is listed but refused.
        /// </summary>
        private static Dictionary<SourceToDestinationMapping, bool> sourceToTargetMap = new System.Collections.Generic.Dictionary<SourceToDestinationMapping, bool>
        {
            { new SourceToDestinationMapping(MigrationSourceType.FileSource, MigrationDestinationType.PostgreSQL), true },
            { new SourceToDestinationMapping(MigrationSourceType.PostgreSql, MigrationDestinationType.FileSystem), true },
            { new SourceToDestinationMapping(MigrationSourceType.PostgreSql, MigrationDestinationType.PostgreSQL), false },
            { new SourceToDestinationMapping(MigrationSourceType.FileSource, MigrationDestinationType.FileSystem), false },
        };

        public static bool CanMigrate(MigrationSourceType source, MigrationDestinationType destination)
        {
            var sourceToDestinationMapping = new SourceToDestinationMapping(source, destination);

            // Pairs missing from the table give false, the same as pairs mapped to false, so no
            // lookup exception can arise.
            return sourceToTargetMap.ContainsKey(sourceToDestinationMapping) && sourceToTargetMap[sourceToDestinationMapping];
        }
    }

    /// <summary>
    /// Value-type key for the table; two instances count as the same key when both source and
    /// destination match.
    /// </summary>
    internal struct SourceToDestinationMapping : IEquatable<SourceToDestinationMapping>
    {
        internal SourceToDestinationMapping(MigrationSourceType source, MigrationDestinationType destination) : this()
        {
            Source = source;
            Destination = destination;
        }

        internal MigrationSourceType Source { get; private set; }

        internal MigrationDestinationType Destination { get; private set; }

        public bool Equals(SourceToDestinationMapping other)
        {
            return (other.Source == Source && other.Destination == Destination);
        }
    }
}
