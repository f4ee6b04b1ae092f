using System;
using System.IO;
using AlbeLix.Models;

namespace AlbeLix.Helper
{
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// The application's own folder in the user's local application data, created when missing.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(AppInformation appInformation)
        {
            var path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                appInformation.CompanyName ?? string.Empty,
                appInformation.AppName ?? string.Empty);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The JSON settings file inside the application's local data folder.
        /// </summary>
        public static string GetApplicationJsonSettingsPath(AppInformation appInformation)
        {
            return Path.Combine(GetApplicationLocalAppDataPath(appInformation), "settings.json");
        }
    }
}
