/*
 * Runs InductiveWordListForm's generate and save steps on temporary files, then checks which words
 * reach the saved list and how failures are logged.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CATScanner.Tests
{
    public class InductiveWordListTests
    {
        private static string Generate(params string[] texts)
        {
            var folder = Forms.NewFolder();
            var output = Path.Combine(folder, "list.txt");
            using (var form = new InductiveWordListForm())
            {
                var files = texts.Select((text, i) => Path.Combine(folder, i + ".txt")).ToList();
                for (int i = 0; i < texts.Length; i++) File.WriteAllText(files[i], texts[i]);
                Forms.Set(form, "FileNames", files);
                Forms.Call(form, "GenerateUsingSelectedFiles");
                Forms.Call(form, "CreateInductiveWordListFile", output);
            }
            // The saved list holds one lowercase word per line, sorted, with no trailing line
            // break.
            return File.ReadAllText(output);
        }

        [Fact]
        public void SavesSortedWordsThatReachThreeWithinOneFile()
        {
            // zebra is inside the index tag and is ignored; cherry reaches three in one file
            // whatever its case, while pear reaches four only across both files and is left out.
            var list = Generate("<<<zebra zebra zebra>>>\r\nPear Cherry, cherry. CHERRY! pear",
                                "pear pear apple\tapple\napple");
            Assert.Equal("apple\r\ncherry", list);
        }

        [Fact]
        public void KeepsInnerHyphensAndApostrophesAndSplitsOnOtherCharacters()
        {
            // Leading and trailing apostrophes and hyphens are trimmed, so 'tis, tis' and
            // -well-known all count, and digits split x1x x2x into four x.
            var list = Generate("don't don't don't 'tis 'tis tis' well-known well-known- -well-known x1x x2x");
            Assert.Equal("don't\r\ntis\r\nwell-known\r\nx", list);
        }

        [Fact]
        public void ALockedFileOrSavePathIsLoggedAndCounted()
        {
            var folder = Forms.NewFolder();
            var files = new[] { "a.txt", "b.txt" }.Select(name => Path.Combine(folder, name)).ToList();
            File.WriteAllText(files[0], "fig fig fig");
            File.WriteAllText(files[1], "kiwi kiwi kiwi");
            var output = Path.Combine(folder, "list.txt");
            File.WriteAllText(output, "old");
            using (var form = new InductiveWordListForm())
            using (File.Open(files[0], FileMode.Open, FileAccess.Read, FileShare.None))
            using (File.Open(output, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Forms.Set(form, "FileNames", files);
                Forms.Call(form, "GenerateUsingSelectedFiles");
                Forms.Call(form, "CreateInductiveWordListFile", output);
                // The locked text file ends its line with an error while the other file still adds
                // DONE, and the locked output adds a third line, which gives two errors.
                Assert.Equal(new[] { "Generating from a.txt...ERROR - File in use.", "Generating from b.txt... DONE",
                                     "ERROR - Could not write to file. Check that the file is not currently in use." },
                             ((TextBox)Forms.Get(form, "log")).Lines);
                Assert.Equal(2, Forms.Get(form, "ErrorCount"));
            }
        }
    }
}
