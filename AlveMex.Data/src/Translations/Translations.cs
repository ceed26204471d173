/*
 * Keeps one active string table and translates interface text through it: Initialize picks the
 * table from the culture's language, and Get returns the match, or the text unchanged, including
 * before Initialize runs.
 */
using System.Collections.Generic;
using System.Globalization;

namespace AlveMex.Data.Translations
{
    public static class Translations
    {
        private static Dictionary<string, string> _strings;

        public static string Get(string text)
        {
            if (_strings != null && _strings.TryGetValue(text, out string translated))
            {
                return translated;
            }

            return text;
        }

        public static void Initialize(CultureInfo cultureInfo)
        {
            // A null culture gives null, which falls to default; de-AT yields de and loads German.
            switch (cultureInfo?.TwoLetterISOLanguageName?.ToLower())
            {
                case "fr":
                    _strings = FrenchTranslations.GetTranslations();
                    break;
                case "de":
                    _strings = GermanTranslations.GetTranslations();
                    break;
                case "it":
                    _strings = ItalianTranslations.GetTranslations();
                    break;
                case "es":
                    _strings = SpanishTranslations.GetTranslations();
                    break;
                default:
                    // An empty table makes Get return every text as passed.
                    _strings = new Dictionary<string, string>();
                    break;
            }
        }
    }
}
