/*
 * Builds an AppInformation from the default values of settings properties, leaving Purpose and
 * Features at the initial values AppInformation gives them.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using AlbeLix.Models;

namespace AlbeLix.Factories
{
    public static class AppInformationFactory
    {
        /// <summary>
        /// Builds the AppInformation from the default values of the application's settings
        /// properties (AppName, Title, CompanyName, Version).
        /// </summary>
        public static AppInformation Create(SettingsPropertyCollection properties)
        {
            // Version is parsed with the invariant culture, so "1.5" gives 1.5 whatever the
            // machine's locale; a missing or unparsable value gives 0. A "/debug" argument in any
            // letter case also turns DebugMode on.
            return new AppInformation
            {
                AppName = Read(properties, "AppName"),
                Title = Read(properties, "Title"),
                CompanyName = Read(properties, "CompanyName"),
                Version = double.TryParse(Read(properties, "Version"), NumberStyles.Float, CultureInfo.InvariantCulture, out var version) ? version : 0,
                DebugMode = Debugger.IsAttached || Array.Exists(Environment.GetCommandLineArgs(), a => string.Equals(a, "/debug", StringComparison.OrdinalIgnoreCase))
            };
        }

        private static string Read(SettingsPropertyCollection properties, string name)
        {
            // Null when the property is missing or its default value is not a string.
            return properties[name]?.DefaultValue as string;
        }
    }
}
