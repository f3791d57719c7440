/*
 * Checks how CATOutputLine counts a text file's words, characters and dictionary matches, using a
 * one-dictionary list whose variable name V keys the counts.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace CATScanner.Tests
{
    public class CATOutputLineTests
    {
        private static CATOutputLine Line(string text, params string[] entries)
        {
            var dictionary = new CATDictionary(CATDictionaryTests.Write(CATDictionaryTests.Dictionary("title=T\r\nvariable_name=V", entries)));
            var path = Path.Combine(Forms.NewFolder(), "text.txt");
            File.WriteAllText(path, text);
            return new CATOutputLine(path, new List<CATDictionary> { dictionary });
        }

        /// <summary>
        /// With both "good" and "goo*", good matches both entries but adds only one, and goodness
        /// matches only the prefix, giving 2; rerun shows that a prefix entry must start the word,
        /// and cats shows that an exact entry must match the whole word.
        /// </summary>
        [Theory]
        [InlineData("cat, cat's (Cat) cats bobcat", "\"cat\"", 3)]
        [InlineData("running Run. runs rerun", "\"run*\"", 3)]
        [InlineData("Thank you! thank me, \"thank you\" nothank youth thank", "\"thank you\"", 3)]
        [InlineData("good goodness", "\"good\"", 1)]
        [InlineData("good goodness", "\"good\"\r\n\"goo*\"", 2)]
        public void CountsWordsThatMatchAnEntryOnceEach(string text, string entries, int count)
        {
            Assert.Equal(count, Line(text, entries).WordsPerDictionary["V"]);
        }

        [Fact]
        public void ReadsAndRemovesTheIndexTextBeforeCounting()
        {
            var line = Line(" \r\n<<<id 7>>>Hi,  you\tgood", "\"good\"");
            Assert.Equal("id 7", line.IndexText);
            Assert.Equal(3, line.NumberOfWords);
            // Ten is the characters of "Hi,", "you" and "good", so spaces, the tab, the leading
            // blank line and the tag are not counted.
            Assert.Equal(10, line.NumberOfCharacters);
            Assert.Equal(1, line.WordsPerDictionary["V"]);
        }
    }
}
