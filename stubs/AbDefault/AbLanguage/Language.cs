// Stand-in for the maker's application framework (AbLanguage): English only, read from the
// strings file that ships with the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AbLanguage.Interface;
using AbLanguage.Model;

namespace AbLanguage
{
    /// <summary>
    /// Reads Resources/Strings.en.txt next to the program: one key=value per line, lines starting
    /// with # are comments, and \n in a value is a line break. English is the only language, so
    /// LanguageChanged is never raised.
    /// </summary>
    public class Language : ILanguage
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

#pragma warning disable CS0067 // English is the only language, so the language never changes.
        public event Action<LanguageMeta> LanguageChanged;
#pragma warning restore CS0067

        public LanguageMeta SelectedLanguage { get; } = new LanguageMeta(CultureInfo.GetCultureInfo("en"));

        public Language()
        {
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Strings.en.txt")))
            {
                var separator = line.IndexOf('=');
                if (line.StartsWith("#") || separator < 0)
                    continue;

                _texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
        }

        public string GetTranslation(string key)
        {
            return _texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
