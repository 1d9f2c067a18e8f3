using System;
using System.IO;

namespace GalleVan.Common.Domain.Acquisition.Utilities
{
    /// <summary>
    /// Paths of a project's files. Paths written on another host may use either separator.
    /// </summary>
    public static class FilePathUtility
    {
        private static readonly char[] Separators = { '/', '\\' };

        /// <summary>
        /// Gives the sample name of a sample file path: the file name without extension.
        /// </summary>
        /// <param name="path">Path of a sample file.</param>
        public static string GetSampleName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            // Cut at the last separator of either kind before dropping the extension, because Path
            // only knows the host's separators. B\S\S.ird gives S, and a path with no separator is
            // used whole.
            return Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOfAny(Separators) + 1));
        }

        /// <summary>
        /// Gives the batch name of a sample file path (.../&lt;batch&gt;/&lt;sample&gt;/&lt;sample&gt;.ird): the folder that holds the sample's folder.
        /// </summary>
        /// <param name="path">Path of a sample file.</param>
        public static string GetBatchName(string path)
        {
            var parts = SplitPath(path);
            // P/B/S/S.ird splits into four parts and gives B. Fewer than three parts give an empty
            // name.
            return parts.Length < 3 ? string.Empty : parts[parts.Length - 3];
        }

        /// <summary>
        /// Gives the project folder of a result at &lt;project&gt;/Quantitation Results/&lt;name&gt;/&lt;name&gt;.rpf.
        /// </summary>
        /// <param name="resultPath">Path of the result file.</param>
        public static string GetProjectDirFromResultPath(string resultPath)
        {
            return GetAncestor(resultPath, 3);
        }

        /// <summary>
        /// Gives the project folder of a result at &lt;project&gt;/Quantitation Results/&lt;name&gt;.rpf.
        /// </summary>
        /// <param name="resultPath">Path of the result file.</param>
        public static string GetProjectDirFromLegacyResultPath(string resultPath)
        {
            return GetAncestor(resultPath, 2);
        }

        /// <summary>
        /// Makes a new empty temporary folder.
        /// </summary>
        public static string GetTemporaryDirectory()
        {
            var tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirectory);
            return tempDirectory;
        }

        /// <summary>
        /// Gives folder/name+extension, or the first free folder/name(N)+extension.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="name">The file name without extension.</param>
        /// <param name="extension">The extension with its dot.</param>
        public static string NextAvailableFilePath(string folder, string name, string extension)
        {
            var path = Path.Combine(folder, name + extension);
            // A folder with the name counts as taken too. Suffixes start at 1: x.xml, then
            // x(1).xml, then x(2).xml.
            for (var index = 1; File.Exists(path) || Directory.Exists(path); index++)
            {
                path = Path.Combine(folder, $"{name}({index}){extension}");
            }

            return path;
        }

        /// <summary>
        /// Replaces the batch folder of a sample file path.
        /// </summary>
        internal static string ChangeBatchName(string path, string batchName)
        {
            var parts = SplitPath(path);
            if (parts.Length < 3)
            {
                return path;
            }

            // The length check above guarantees two separators, so end is never -1. Walking back
            // two of them stops at the separator after the batch folder. For P/B/S/S.ird, end
            // becomes 3 and start 2, giving P/ + batchName + /S/S.ird.
            var end = path.Length;
            for (var level = 0; level < 2; level++)
            {
                end = path.LastIndexOfAny(Separators, end - 1);
            }

            // When end is 0 the batch part is empty and sits before the path's first separator;
            // searching from index -1 would throw, so start is set to 0 there.
            var start = end == 0 ? 0 : path.LastIndexOfAny(Separators, end - 1) + 1;
            return path.Substring(0, start) + batchName + path.Substring(end);
        }

        private static string[] SplitPath(string path)
        {
            return string.IsNullOrEmpty(path) ? Array.Empty<string>() : path.Split(Separators);
        }

        private static string GetAncestor(string path, int levels)
        {
            // GetFullPath resolves a relative path against the current folder. At the root,
            // GetDirectoryName gives null, which ends the walk and is returned as an empty string.
            var directory = Path.GetFullPath(path);
            for (var level = 0; level < levels && !string.IsNullOrEmpty(directory); level++)
            {
                directory = Path.GetDirectoryName(directory);
            }

            return directory ?? string.Empty;
        }
    }
}
