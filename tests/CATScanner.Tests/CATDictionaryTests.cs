/*
 * Checks that CATDictionary reads a memo, metadata and word-list file into its properties, and
 * that it rejects malformed files with InvalidDictionaryException. Write and Dictionary build such
 * files, and CATOutputLineTests uses them too.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CATScanner.Tests
{
    public class CATDictionaryTests
    {
        public static string Write(string text)
        {
            // Each call gets its own new temporary folder, so files from different tests never
            // collide.
            var path = Path.Combine(Forms.NewFolder(), "test.dict");
            File.WriteAllText(path, text);
            return path;
        }

        public static string Dictionary(string metadata, params string[] entries)
        {
            // Puts the three tags in the order 1, 2, 3 with CRLF line ends and closes with ###,
            // the layout that each rejection case below breaks in one way.
            return "#1-MEMO#\r\nA memo.\r\n#2-METADATA#\r\n" + metadata + "\r\n#3-WORDLIST#\r\n" + string.Join("\r\n", entries) + "\r\n###";
        }

        [Fact]
        public void ParsesTheSectionsAndEntries()
        {
            var dictionary = new CATDictionary(Write(Dictionary("title=\"My Title\"\r\n variable_name=Var", "\"Word\"", " \"happ*\" ", "", "\"thank you\"")));
            Assert.Equal("A memo.", dictionary.Memo);
            Assert.Equal("My Title", dictionary.Title);
            Assert.Equal("Var", dictionary.VariableName);
            // Entries are lowercased, their padding is trimmed and empty lines are dropped; a
            // trailing * sets Prefix and is removed, and a space inside the quotes sets
            // MultipleWords.
            Assert.Equal(new[] { "word/False/False", "happ/True/False", "thank you/False/True" },
                         dictionary.WordList.Select(e => e.Target + "/" + e.Prefix + "/" + e.MultipleWords));
        }

        /// <summary>
        /// The cases in order are: memo after metadata, no closing ###, a repeated title, a key in
        /// the wrong case, an unquoted entry, and a prefix star on a multi-word entry.
        /// </summary>
        [Theory]
        [InlineData("#2-METADATA#\r\ntitle=t\r\nvariable_name=v\r\n#1-MEMO#\r\n#3-WORDLIST#\r\n\"x\"\r\n###")]
        [InlineData("#1-MEMO#\r\n#2-METADATA#\r\ntitle=t\r\nvariable_name=v\r\n#3-WORDLIST#\r\n\"x\"")]
        [InlineData("#1-MEMO#\r\n#2-METADATA#\r\ntitle=t\r\nvariable_name=v\r\ntitle=u\r\n#3-WORDLIST#\r\n\"x\"\r\n###")]
        [InlineData("#1-MEMO#\r\n#2-METADATA#\r\ntitle=t\r\nVariable_Name=v\r\n#3-WORDLIST#\r\n\"x\"\r\n###")]
        [InlineData("#1-MEMO#\r\n#2-METADATA#\r\ntitle=t\r\nvariable_name=v\r\n#3-WORDLIST#\r\n\"x\"\r\ny\r\n###")]
        [InlineData("#1-MEMO#\r\n#2-METADATA#\r\ntitle=t\r\nvariable_name=v\r\n#3-WORDLIST#\r\n\"thank you*\"\r\n###")]
        public void RejectsABadTagOrderMetadataOrEntry(string text)
        {
            Assert.Throws<InvalidDictionaryException>(() => new CATDictionary(Write(text)));
        }
    }
}
