// Stand-in for the localization plug-in (I2.Loc): terms are looked up in the table Config/Localization.csv
// (lines "Term,Text", English) that ships with the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> terms;

        public static CultureInfo CurrentCulture
        {
            get { return CultureInfo.GetCultureInfo("en-US"); }
        }

        /// <summary>
        /// The text of a term, or the term itself when the table has none.
        /// </summary>
        public static string GetTranslation(string term)
        {
            if (terms == null)
            {
                terms = new Dictionary<string, string>();
                string table = Path.Combine(AppContext.BaseDirectory, "Config", "Localization.csv");
                foreach (string line in File.ReadAllLines(table))
                {
                    int comma = line.IndexOf(',');
                    if (comma > 0)
                    {
                        terms[line.Substring(0, comma)] = line.Substring(comma + 1);
                    }
                }
            }
            return terms.TryGetValue(term, out string text) ? text : term;
        }
    }

    public static class ScriptLocalization
    {
        public static string CoinsQuantity
        {
            get { return LocalizationManager.GetTranslation("CoinsQuantity"); }
        }
    }
}
