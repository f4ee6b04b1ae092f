// Stand-in for the maker's application framework (AbLanguage): the translations the views and
// view models read.
using System;
using AbLanguage.Model;

namespace AbLanguage.Interface
{
    public interface ILanguage
    {
        /// <summary>
        /// Raised with the new language when the selected language changes.
        /// </summary>
        event Action<LanguageMeta> LanguageChanged;

        /// <summary>
        /// The text for the key in the selected language; an unknown key returns the key itself.
        /// </summary>
        string GetTranslation(string key);
    }
}
