// Stand-in for the maker's application framework (AbLanguage): what describes a language.
using System.Globalization;

namespace AbLanguage.Model
{
    public class LanguageMeta
    {
        public CultureInfo CultureInfo { get; }

        public LanguageMeta(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
        }
    }
}
