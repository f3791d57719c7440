using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace CATScanner
{
    /// <summary>
    /// Represents a line in a CAT Output File
    /// </summary>
    public class CATOutputLine
    {
        /// <summary>
        /// Stops all running line creation if set
        /// </summary>
        public static bool StopCreation = false;

        /// <summary>
        /// Name of target file
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Contained Index Info
        /// </summary>
        public string IndexText { get; set; }
        /// <summary>
        /// Total words in file
        /// </summary>
        public int NumberOfWords { get; set; }
        /// <summary>
        /// Total characters in file
        /// </summary>
        public int NumberOfCharacters { get; set; }
        /// <summary>
        /// Number of total words per dictionary
        /// </summary>
        public Dictionary<string, int> WordsPerDictionary { get; set; }

        /// <summary>
        /// Constructs a new output line based on inputted file and dictionaries
        /// </summary>
        /// <param name="filePath">File to analyze</param>
        /// <param name="dictionaries">Dictionaries to use</param>
        public CATOutputLine(string filePath, List<CATDictionary> dictionaries)
        {
            // The stop flag is cleared on entry, so a stop requested before construction begins is
            // lost.
            StopCreation = false;
            string file = File.ReadAllText(filePath);

            // A path with no backslash yields -1 + 1 = 0, so the whole path is kept.
            Name = filePath.Substring(filePath.LastIndexOf('\\') + 1);
            IndexText = GetIndexData(file);
            file = RemoveIndexData(file);
            NumberOfWords = 0;
            NumberOfCharacters = 0;
            WordsPerDictionary = new Dictionary<string, int>();

            foreach (CATDictionary dict in dictionaries)
            {
                // If two dictionaries share a VariableName, Add throws.
                WordsPerDictionary.Add(dict.VariableName, 0);
            }
            // Separator runs produce empty tokens, which are dropped. For "Hi,  you" this gives 2
            // words and 6 characters, because punctuation counts.
            string[] words = file.Split(new string[] { "\r", "\n", "\r\n", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < words.Count(); i++)
            {
                // This pumps the message loop so an event handler can set StopCreation mid-scan.
                // Doing so returns early and leaves counts covering only the words seen so far.
                Application.DoEvents();
                if (StopCreation) { return; }
                string word = words[i].ToLower();
                NumberOfWords++;
                NumberOfCharacters += word.Length;
                foreach (CATDictionary dict in dictionaries)
                {
                    // Each word adds at most one to a dictionary's count, however many of its
                    // entries match.
                    bool found = false;
                    foreach (CATDictionary.CATDictionaryEntry entry in dict.WordList)
                    {
                        if (!entry.Prefix)
                        {
                            if (!entry.MultipleWords)
                            {
                                // Both boundaries are checked, so entry "cat" matches "cat," and
                                // "cat's" but not "cats" or "bobcat".
                                if (IsMatch(word, entry.Target, true, true, CheckMode.Contains)) { found = true; break; }
                            }
                            else
                            {
                                // Phrase entries are matched from word i onward. The first part
                                // must end word i after front trimming, the last part must start
                                // its word after back trimming, and middle parts must match
                                // exactly. A phrase running past the last word never matches.
                                string[] sub = entry.Target.Split(' ');
                                bool match = true;
                                for (int j = 0; j < sub.Count(); j++)
                                {
                                    if (((i + j < words.Count() && IsMatch(words[i + j], sub[j], j == 0, j == sub.Count() - 1,
                                        j == 0 ? CheckMode.Suffix : j == sub.Count() - 1 ? CheckMode.Prefix : CheckMode.Exact)) == false))
                                    { match = false; break; }
                                }
                                if (match) { found = true; break; }
                            }
                        }
                        else
                        {//prefix
                            // Only the front boundary is checked here, so entry "run" matches
                            // "running" but not "rerun".
                            if (IsMatch(word, entry.Target, true, true, CheckMode.ContainsPlus)) { found = true; break; }
                        }
                    }
                    if (found)
                    {
                        WordsPerDictionary[dict.VariableName]++;
                    }
                }
            }
        }
        /// <summary>
        /// Types of string comparisons
        /// </summary>
        private enum CheckMode { Prefix, Suffix, Exact, Contains, ContainsPlus }
        /// <summary>
        /// Is the target word a match against an entry
        /// </summary>
        /// <param name="word">Word to compare</param>
        /// <param name="entry">Check Entry</param>
        /// <param name="trimPuncFront">Should trim punctuation from the front</param>
        /// <param name="trimPuncBack">Should trim punctuation from the back</param>
        /// <param name="mode">Checking mode</param>
        /// <returns></returns>
        private bool IsMatch(string word, string entry, bool trimPuncFront, bool trimPuncBack, CheckMode mode)
        {
            entry = entry.ToLower();
            word = word.ToLower();

            // A word matches if any of the untrimmed, front-trimmed, back-trimmed or fully trimmed
            // forms match.
            string frontTrimmed = trimPuncFront ? TrimFrontPunctuation(word) : word;
            string backTrimmed = trimPuncBack ? TrimBackPunctuation(word) : word;
            string bothTrimmed = (trimPuncFront == true && trimPuncBack == true) ? TrimBackPunctuation(TrimFrontPunctuation(word)) : word;

            bool ret = false;

            switch (mode)
            {
                case CheckMode.Exact:
                    ret = word == entry || frontTrimmed == entry || backTrimmed == entry || bothTrimmed == entry;
                    break;
                case CheckMode.Prefix:
                    ret = word.StartsWith(entry) || frontTrimmed.StartsWith(entry) || backTrimmed.StartsWith(entry) || bothTrimmed.StartsWith(entry);
                    break;
                case CheckMode.Suffix:
                    ret = word.EndsWith(entry) || frontTrimmed.EndsWith(entry) || backTrimmed.EndsWith(entry) || bothTrimmed.EndsWith(entry);
                    break;
                case CheckMode.Contains://also checks that letters don't come directly before or after
                    ret = ValidContains(word, entry, true, true) || ValidContains(frontTrimmed, entry, true, true) || ValidContains(backTrimmed, entry, true, true) || ValidContains(bothTrimmed, entry, true, true);
                    break;
                case CheckMode.ContainsPlus://also checks that letters don't come directly before
                    ret = ValidContains(word, entry, true, false) || ValidContains(frontTrimmed, entry, true, false) || ValidContains(backTrimmed, entry, true, false) || ValidContains(bothTrimmed, entry, true, false);
                    break;
            }

            return ret;
        }
        /// <summary>
        /// Validates if the Word contains the Entry suring validity checks are done at it's bounds
        /// </summary>
        /// <param name="word">Word to check</param>
        /// <param name="entry">Entry to check for</param>
        /// <param name="checkFront">Should the check make sure there are no words directly before</param>
        /// <param name="checkBack">Should the check make sure there are no words directly after</param>
        /// <returns></returns>
        private bool ValidContains(string word, string entry, bool checkFront, bool checkBack)
        {
            return (word.Contains(entry) && ((checkFront && ValidFront(word, entry)) || !checkFront) && ((checkBack && ValidBack(word, entry)) || !checkBack));
        }
        /// <summary>
        /// Checks if there are no alphanumeric characters directly before the contained word
        /// </summary>
        /// <returns></returns>
        private bool ValidFront(string word, string entry)
        {
            bool ret = false;
            // Only the first occurrence is tested. For "acat-cat" and entry "cat", the first hit
            // at 1 follows 'a', so the result is false.
            int pos = word.IndexOf(entry);
            // The pos == 0 test short-circuits, so index -1 is never read. The caller already
            // guarantees the entry is present.
            if ((pos == 0 || (!char.IsLetterOrDigit(word[pos - 1]))))
                ret = true;
            return ret;
        }
        /// <summary>
        /// Checks if there are no alphanumeric characters directly after the contained word
        /// </summary>
        /// <returns></returns>
        private bool ValidBack(string word, string entry)
        {
            bool ret = false;
            int pos = word.IndexOf(entry) + entry.Length;
            // Testing the end position first keeps word[pos] within range.
            if ((pos == word.Length || (!char.IsLetterOrDigit(word[pos]))))
                ret = true;
            return ret;
        }
        /// <summary>
        /// Trims non-alphanumeric characters from the front of the word
        /// </summary>
        /// <param name="word">Word to trim</param>
        /// <returns>Trimmed word</returns>
        private string TrimFrontPunctuation(string word)
        {
            while(word.Length > 0 && !char.IsLetterOrDigit(word[0])) { word = word.Remove(0, 1); }
            return word;
        }
        /// <summary>
        /// Trims non-alphanumeric characters from the back of the word
        /// </summary>
        /// <param name="word">Word to trim</param>
        /// <returns>Trimmed word</returns>
        private string TrimBackPunctuation(string word)
        {
            while (word.Length > 0 && !char.IsLetterOrDigit(word[word.Length-1])) { word = word.Remove(word.Length-1); }
            return word;
        }
        /// <summary>
        /// Returns the provided file without the leading index data
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string RemoveIndexData(string file)
        {
            // Leading blanks are skipped, so a note may follow empty lines. The first ">>>" ends
            // it.
            file = file.TrimStart(new char[]{ ' ', '\r', '\t', '\n' });
            if (file.IndexOf("<<<") == 0 && file.Contains(">>>"))
            {
                // "<<<abc>>> text" loses 6 + 3 = 9 characters, leaving " text".
                return file.Remove(0, file.IndexOf(">>>") + 3);
            }
            else
                return file;
        }
        /// <summary>
        /// Returns the provided file's leading index data
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private string GetIndexData(string file)
        {
            file = file.TrimStart(new char[] { ' ', '\r', '\t', '\n' });
            if (file.IndexOf("<<<") == 0 && file.Contains(">>>"))
            {
                // "<<<abc>>>" gives Substring(3, 6 - 3) = "abc". The length cannot go negative
                // because the text starts with "<<<".
                return file.Substring(3, file.IndexOf(">>>") - 3);
            }
            else
                return string.Empty;
        }
    }
}
