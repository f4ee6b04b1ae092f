using System;
using System.IO;
using AlbeLix.Helper;
using AbDefault;
using AbLog.Commons.Interfaces;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Class to help with temporary document proxy files.
    /// </summary>
    public static class ImportProxiesHelper
    {
        /// <summary>
        /// Name of import proxies temp folder.
        /// </summary>
        private const string ImportProxiesFolderName = "ImportProxies";

        /// <summary>
        /// Full qualified path to import proxies temp folder.
        /// </summary>
        private static string _importProxiesFolder;

        /// <summary>
        /// Gets the fully qualified path to the import proxies temp folder.
        /// </summary>
        public static string GetFolderPath()
        {
            // The path is built on first use and then cached.
            InitFolderPath(ref _importProxiesFolder);
            return _importProxiesFolder;
        }

        /// <summary>
        /// Check whether a file path points to a temporary document proxy.
        /// </summary>
        /// <param name="log">log to write messages to (optional, errors are written to it if available)</param>
        /// <param name="filePath">file path to check</param>
        /// <returns></returns>
        public static bool IsProxy(IAbLog log, string filePath)
        {
            try
            {
                var directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
                var proxyFolder = GetFolderPath();
                // This compares text prefixes only, so a sibling folder whose name starts the
                // same, such as "ImportProxiesOld", also matches.
                return directory.ToLower().StartsWith(proxyFolder.ToLower());
            } 
            catch (Exception e)
            {
                log?.Error("Error while checking if proxy", e);
                return false;
            }
        }

        /// <summary>
        /// Deletes import proxies temp folder and all sub-contents.
        /// </summary>
        /// <param name="log">log to write messages to (optional, errors are written to it if available)</param>
        public static void Purge(IAbLog log)
        {
            // The path is built without creating the folder.
            InitFolderPath(ref _importProxiesFolder);

            if (Directory.Exists(_importProxiesFolder))
            {
                log?.Info("Deleting '" + _importProxiesFolder + "' and all contents...");

                try
                {
                    // Failure is only logged, for example when a proxy file is still open.
                    Directory.Delete(_importProxiesFolder, true);
                } catch (Exception e)
                {
                    // Fail silently
                    log?.Warn("Suppressed error trying to delete ImportProxies folder.", e);
                }
            } else
            {
                log?.Debug("'" + _importProxiesFolder + "' does not exist.");
            }
        }

        /// <summary>
        /// Helper to initialize folder path if required.
        /// </summary>
        /// <param name="importProxiesFolder">reference to import proxies folder variable</param>
        private static void InitFolderPath(ref string importProxiesFolder)
        {
            // This is not thread-safe, but two threads computing it at once would arrive at the
            // same value.
            if (importProxiesFolder == null)
            {
                // The proxy folder sits in the application's local app data.
                importProxiesFolder = Path.Combine(
                    ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation),
                    ImportProxiesFolderName);
            }
        }
    }
}
