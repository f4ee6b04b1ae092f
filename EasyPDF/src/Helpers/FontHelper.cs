using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace EasyPDF.Helpers
{
    /// <summary>
    /// Helper to easily retrieve fonts defined in the current <see cref="Application"/> instance.
    /// </summary>
    public static class FontHelper
    {
        /// <summary>
        /// Gets a serializable name of a <see cref="FontFamily"/>, i.e. its name in 'en-us' in
        /// <see cref="FontFamily.FamilyNames"/> as a key.
        /// </summary>
        /// <param name="fontFamily">font family</param>
        /// <returns>serialized font name</returns>
        public static string GetSerializableFontName(this FontFamily fontFamily)
        {
            // The en-us name is used as a stable key that does not depend on the user's culture;
            // it throws if the family has no en-us name.
            return fontFamily.FamilyNames[XmlLanguage.GetLanguage("en-us")];
        }

        /// <summary>
        /// Returns a fonts that matches serializable font names.
        /// </summary>
        /// <param name="fontFamilies">font family enumerable to look up the name in</param>
        /// <param name="fontName">
        /// <see cref="GetSerializableFontName"/>-name to search for (ignored if <c>null</c> or <see cref="string.Empty"/>)
        /// </param> 
        /// <param name="returnFirstAsFallback">
        /// <c>true</c> if the <paramref name="fontFamilies"/> first attribute
        /// should be returned as fallback if the font name cannot be found,
        /// otherwise <c>false</c>
        /// </param>
        /// <returns>first matching font family or <see langword="null"/>  if nothing found (and <paramref name="returnFirstAsFallback"/> is <c>false</c>))</returns>
        public static FontFamily GetFontFamilyByName(this IEnumerable<FontFamily> fontFamilies, string fontName,
            bool returnFirstAsFallback = true)
        {
            FontFamily ff = null;
            if (!string.IsNullOrWhiteSpace(fontName))
            {
                // A null or blank name never matches anything and goes straight to the fallback.
                ff = fontFamilies.FirstOrDefault(f => f.GetSerializableFontName() == fontName);
            }

            // fallback mode: return first available font
            if (ff == null && returnFirstAsFallback)
            {
                // An empty sequence still gives null here.
                ff = fontFamilies.FirstOrDefault();
            }

            return ff;
        }

        /// <summary>
        /// Gets a font instance from <see cref="FontFamily"/> resources in the currect <see cref="Application"/> instance
        /// via their serializable names (see <see cref="GetSerializableFontName"/>.
        /// </summary>
        /// <param name="fontName">
        /// <see cref="GetSerializableFontName"/>-name to search for
        /// </param>
        /// <returns>font instance</returns>
        public static FontFamily GetFontByName(string fontName)
        {
            // If the name does not resolve to a matching system font, an application resource
            // named "Font." plus the name is used instead; FindResource throws when that resource
            // is missing.
            var ff = new FontFamily(fontName);
            if (!ff.GetSerializableFontName().Equals(fontName)) ff = (FontFamily)Application.Current.FindResource("Font." + fontName);

            return ff;
        }
    }
}
