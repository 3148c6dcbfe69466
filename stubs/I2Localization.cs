// Stand-in for I2 Localization (I2.Loc), which no registry serves: GetTranslation answers a
// term's text in the device language (French on a French device, else English), read from
// Languages.csv beside the program (a line per term: term, English, French).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, List<string>> terms;

        /// <summary>The term's text, or null for a term that the file does not hold.</summary>
        public static string GetTranslation(string Term)
        {
            terms ??= Load(Path.Combine(AppContext.BaseDirectory, "Languages.csv"));
            int column = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? 2 : 1;
            return terms.TryGetValue(Term, out var row) && row.Count > column ? row[column] : null;
        }

        static Dictionary<string, List<string>> Load(string path)
        {
            var result = new Dictionary<string, List<string>>();
            foreach (string line in File.ReadAllLines(path))
            {
                var cells = Split(line);
                if (cells.Count > 1) result[cells[0]] = cells;
            }
            return result;
        }

        /// <summary>Splits one CSV line; a cell in double quotes may hold commas and doubled quotes.</summary>
        static List<string> Split(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(c);
            }
            cells.Add(cell.ToString());
            return cells;
        }
    }
}
