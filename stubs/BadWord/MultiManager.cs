// Stand-in for Crosstales BadWord (chat filter): MultiManager.GetAll, every match of the chosen
// checks in a text. Bad words come from every word list shipped in the BadWord folder beside this
// assembly (one *.txt per list, one word a line, '#' starts a comment line); the named sources are
// not used to pick lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public static class MultiManager
    {
        // Web addresses: scheme URLs, www. hosts, and dotted names ending in a common top-level domain.
        private static readonly Regex DomainPattern = new Regex(
            @"\b(?:https?|ftp)://\S+" +
            @"|\bwww\.[a-z0-9-]+(?:\.[a-z0-9-]+)+\S*" +
            @"|\b[a-z0-9-]+(?:\.[a-z0-9-]+)*\.(?:com|net|org|info|biz|io|co|uk|de|ru|tv|gg|xyz|edu|gov)\b(?:/\S*)?",
            RegexOptions.IgnoreCase);

        // Shouting: five or more capital letters in a row.
        private static readonly Regex CapitalsPattern = new Regex(@"\p{Lu}{5,}");

        // Four or more punctuation marks or symbols in a row.
        private static readonly Regex PunctuationPattern = new Regex(@"[\p{P}\p{S}]{4,}");

        private static Dictionary<string, List<string>> wordLists;

        public static List<string> GetAll(string text, ManagerMask mask, params string[] sources)
        {
            List<string> found = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return found;
            }

            if ((mask & ManagerMask.BadWord) != 0)
            {
                List<string> words = WordsFrom();
                if (words.Count > 0)
                {
                    string alternatives = string.Join("|", words.OrderByDescending(w => w.Length).Select(Regex.Escape));
                    Regex wordPattern = new Regex(@"\b(?:" + alternatives + @")\b", RegexOptions.IgnoreCase);
                    AddMatches(found, wordPattern, text);
                }
            }
            if ((mask & ManagerMask.Domain) != 0)
            {
                AddMatches(found, DomainPattern, text);
            }
            if ((mask & ManagerMask.Capitalization) != 0)
            {
                AddMatches(found, CapitalsPattern, text);
            }
            if ((mask & ManagerMask.Punctuation) != 0)
            {
                AddMatches(found, PunctuationPattern, text);
            }
            return found;
        }

        private static void AddMatches(List<string> found, Regex pattern, string text)
        {
            foreach (Match match in pattern.Matches(text))
            {
                found.Add(match.Value);
            }
        }

        // The words of every list.
        private static List<string> WordsFrom()
        {
            return LoadLists().SelectMany(l => l.Value).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static Dictionary<string, List<string>> LoadLists()
        {
            if (wordLists != null)
            {
                return wordLists;
            }

            Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            string folder = FindFolder();
            if (folder != null)
            {
                foreach (string file in Directory.GetFiles(folder, "*.txt"))
                {
                    List<string> words = File.ReadAllLines(file)
                        .Select(line => line.Trim())
                        .Where(line => line.Length > 0 && !line.StartsWith("#"))
                        .ToList();
                    lists[Path.GetFileNameWithoutExtension(file)] = words;
                }
            }
            wordLists = lists;
            return wordLists;
        }

        private static string FindFolder()
        {
            string assemblyDir = Path.GetDirectoryName(typeof(MultiManager).Assembly.Location);
            if (string.IsNullOrEmpty(assemblyDir))
            {
                return null;
            }
            string folder = Path.Combine(assemblyDir, "BadWord");
            return Directory.Exists(folder) ? folder : null;
        }
    }
}
