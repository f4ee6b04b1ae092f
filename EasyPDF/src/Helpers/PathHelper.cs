using System;
using System.IO;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Helper methods to work with relative paths.
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// One of the methods in a set of "x-relative-to-y" methods – i.e. the set of similar methods in
        /// this class all take a "relativeTo" directory and a path, and return the path modified to be
        /// "relative to" the "relativeTo" directory.
        /// </summary>
        /// <param name="relativeTo">The directory that <paramref name="path"/> should be made relative to.</param>
        /// <param name="path">The path to make relative to <paramref name="relativeTo"/>.</param>
        /// <returns><paramref name="path"/> modified to be relative to <paramref name="relativeTo"/></returns>
        /// <remarks></remarks>
        public static string GetRelativePath(string relativeTo, string path)
        {
            // An empty input would make the Uri constructor throw less clearly, so it is rejected
            // first.
            if (string.IsNullOrEmpty(relativeTo))
            {
                throw new ArgumentNullException("relativeTo", "'relativeTo' cannot be null or empty.");
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path", "'path' cannot be null or empty.");
            }

            //NOTE: Based on http://stackoverflow.com/a/340454.

            Uri relativeToUri = new Uri(relativeTo.EnsureTrailingSeparator());
            // A trailing separator makes Uri treat the path as a folder, so relative results are
            // computed against its contents.
            Uri pathUri = new Uri(path.EnsureTrailingSeparator());
            // Paths with different schemes, such as a file and a web address, cannot be related,
            // so the input comes back unchanged.
            if (relativeToUri.Scheme != pathUri.Scheme)
            {
                // Path can't be made relative.
                return path;
            }
            Uri relativeUri = relativeToUri.MakeRelativeUri(pathUri);
            // A result that is still absolute, for example on another drive, is given as a local
            // path; a relative one has its %20 style escapes undone.
            string relativePath = relativeUri.IsAbsoluteUri ? relativeUri.LocalPath : Uri.UnescapeDataString(relativeUri.ToString());

            if (string.Equals(pathUri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
            {
                //NOTE: Windows/.NET-specific. Must replace alt directory separators with what .NET considers the directory separator.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }
            return relativePath;
        }

        /// <summary>
        /// Same unescaping rule as in GetRelativePath, for callers that already hold a Uri.
        /// </summary>
        public static string ToUnescapedLocalPath(this Uri uri)
        {
            return uri.IsAbsoluteUri ? uri.LocalPath : Uri.UnescapeDataString(uri.ToString());
        }

        /// <summary>
        /// It throws on an empty string because the last character is read first.
        /// </summary>
        public static string EnsureTrailingSeparator(this string path, bool? knownToBeDirectory = null)
        {
            if (path[path.Length - 1] == Path.DirectorySeparatorChar)
                return path;

            // When the caller does not know whether the path is a folder, one that exists is
            // checked on disk; one that does not exist counts as a folder only if it has no
            // extension, so "C:\a.b" stays unchanged.
            if (knownToBeDirectory == false)
                return path;

            if (knownToBeDirectory.HasValue
                ? knownToBeDirectory.Value
                : Directory.Exists(path)
                    ? (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory
                    : !Path.HasExtension(path))
            {
                return path + Path.DirectorySeparatorChar;
            }

            return path;
        }
    }
}
