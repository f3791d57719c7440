/*
 * Loads a dictionary file made of a memo, a metadata section and a word list, delimited by four
 * tags that must appear in that order. The constructor reads the whole file, cuts out the text
 * between consecutive tags, takes the title and variable name from the metadata, and turns each
 * word-list line into a CATDictionaryEntry. Any failed check ends in InvalidDictionaryException,
 * so a constructed instance has Title and VariableName set and no rejected entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CATScanner
{
    public class CATDictionary
    {
        /// <summary>
        /// Only the first occurrence of each tag is used, found with IndexOf.
        /// </summary>
        public const string MemoTag = "#1-MEMO#";

        public const string MetaDataTag = "#2-METADATA#";

        public const string WordListTag = "#3-WORDLIST#";

        /// <summary>
        /// The first "###" in the file must follow the word-list tag; the word list is the text
        /// between them.
        /// </summary>
        public const string EndFileTag = "###";

        /// <summary>
        /// Matched case-sensitively at the start of a trimmed metadata line; lines starting with
        /// neither key are ignored.
        /// </summary>
        public const string TitleKey = "title=";

        public const string VariableNameKey = "variable_name=";

        public string Path { get; set; }

        public string Memo { get; set; }

        public string Title { get; set; }

        public string VariableName { get; set; }

        public IList<CATDictionaryEntry> WordList { get; set; }

        public CATDictionary(string path)
        {
            this.Path = path;

            bool valid = false;

            string file = File.ReadAllText(path);

            // Each *SectionBegins value points just past its tag; a memo tag at index 0 puts the
            // memo start at 8.
            int memoTagPos = file.IndexOf(MemoTag);
            int memoSectionBegins = memoTagPos + MemoTag.Length;

            int metadataTagPos = file.IndexOf(MetaDataTag);
            int metadataSectionBegins = metadataTagPos + MetaDataTag.Length;

            int wordlistTagPos = file.IndexOf(WordListTag);
            int wordlistSectionBegins = wordlistTagPos + WordListTag.Length;

            int endFileTagPos = file.IndexOf(EndFileTag);

            // A missing tag gives -1 and breaks the ordering chain, so parsing is skipped and the
            // exception follows.
            if (-1 < memoTagPos &&
                memoTagPos < metadataTagPos &&
                metadataTagPos < wordlistTagPos &&
                wordlistTagPos < endFileTagPos) //substring containement case
            {

                this.Memo = file.Substring(memoSectionBegins, metadataTagPos - memoSectionBegins).Trim();


                string metadata = file.Substring(metadataSectionBegins, wordlistTagPos - metadataSectionBegins).Trim();
                List<string> metadataList = metadata.Split(new String[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                string wordList = file.Substring(wordlistSectionBegins, endFileTagPos - wordlistSectionBegins).Trim();
                this.WordList = wordList.Split(new String[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).
                                         Select(c => new CATDictionaryEntry(c.ToLower())).ToList();

                // && binds tighter than ||, so an entry is rejected if it is malformed, or if it
                // is both a prefix and a phrase, such as "new york*".
                bool anyMalformed = WordList.Any(c => c.MultipleWords && c.Prefix || c.Malformed);

                bool titleFound = false;
                bool variableNameFound = false;

                foreach (string metaElement in metadataList)
                {
                    string line = metaElement.Trim();
                    if (line.StartsWith(TitleKey))
                    {
                        this.Title = line.Substring(TitleKey.Length).Trim(new char[] { ' ', '\t', '"' });
                        // A second occurrence of a key clears its flag and ends the loop, making
                        // the file invalid even though the property was already overwritten.
                        if (titleFound)
                        {
                            titleFound = false;
                            break;
                        }
                        titleFound = true;
                    }
                    else if (line.StartsWith(VariableNameKey))
                    {
                        this.VariableName = line.Substring(VariableNameKey.Length).Trim(new char[] { ' ', '\t', '"' });
                        if (variableNameFound)
                        {
                            variableNameFound = false;
                            break;
                        }
                        variableNameFound = true;
                    }
                }

                valid = (titleFound && variableNameFound) && !anyMalformed;
            }

            if (!valid)
            {
                throw new InvalidDictionaryException();
            }
            
        }

        /// <summary>
        /// Repeats the constructor's tag-order test on a freshly read file without parsing the
        /// sections.
        /// </summary>
        private bool IsValidDictionary(string dictionaryPath)
        {
            string file = File.ReadAllText(dictionaryPath);

            int memoTagPos = file.IndexOf(MemoTag);

            int metadataTagPos = file.IndexOf(MetaDataTag);

            int wordlistTagPos = file.IndexOf(WordListTag);

            int endFileTagPos = file.IndexOf(EndFileTag);

            return (-1 < memoTagPos &&
                    memoTagPos < metadataTagPos &&
                    metadataTagPos < wordlistTagPos &&
                    wordlistTagPos < endFileTagPos);
        }

        /// <summary>
        /// Parses one lowercased word-list line, which must be wrapped in double quotes: "run*"
        /// gives Target run with Prefix true, "new york" sets MultipleWords, and unquoted run is
        /// Malformed with Target left null.
        /// </summary>
        public class CATDictionaryEntry
        {
            public string Target { get; set; }

            public bool Prefix { get; set; }

            public bool MultipleWords { get; set; }

            public bool Malformed { get; set; }

            public CATDictionaryEntry(string word)
            {
                word = word.Trim();
                // The length check keeps a lone quote from serving as both the opening and the
                // closing quote.
                this.Malformed = word.Length < 2 || !word.StartsWith('\"'.ToString()) || !word.EndsWith('\"'.ToString());

                if (!this.Malformed)
                {
                    this.Target = word.Substring(1, word.Length - 2);
                    this.Prefix = this.Target.EndsWith("*");
                    if (this.Prefix)
                        this.Target = this.Target.Remove(this.Target.Length - 1);
                    this.MultipleWords = this.Target.IndexOf(' ') != -1;
                }
            }
        }
    }

}
