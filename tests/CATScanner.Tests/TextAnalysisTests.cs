/*
 * Exercises TextAnalysisForm against a temporary dictionary folder: installing and loading the
 * default dictionaries, writing the template, handling a missing folder, and writing the CSV
 * analysis of text files. Each test gets a new form and folder, and the constructor points
 * DictionaryDirectory at that folder so the user's own dictionaries are never read or written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CATScanner.Tests
{
    public class TextAnalysisTests
    {
        private readonly string folder = Forms.NewFolder();

        private readonly TextAnalysisForm form = new TextAnalysisForm();

        public TextAnalysisTests()
        {
            Forms.Set(form, "DictionaryDirectory", folder);
        }

        private CheckedListBox Dictionaries
        {
            get { return (CheckedListBox)Forms.Get(form, "dictionarySelectionBox"); }
        }

        private string[] Titles()
        {
            // Titles are sorted so the checks do not depend on the order in which the dictionaries
            // were loaded.
            return Dictionaries.Items.Cast<CATDictionary>().Select(d => d.Title).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void InstalledDefaultsAreListedByTitleWithoutTheTemplate()
        {
            Assert.True((bool)Forms.Call(form, "MissingDictionaries", folder));
            Forms.Call(form, "InstallDefaultDictionaries", folder);
            Assert.False((bool)Forms.Call(form, "MissingDictionaries", folder));
            Forms.Call(form, "LoadDictionaries");
            Assert.Equal(new[] { "Negative Emotion", "Positive Emotion" }, Titles());
            // Installing the defaults does not write the template file.
            Assert.False(File.Exists(Path.Combine(folder, TextAnalysisForm.TemplateDictionary)));
        }

        [Fact]
        public void GenerateTemplateDictionaryWritesAndListsTheTemplate()
        {
            Forms.Call(form, "GenerateTemplateDictionary", null, EventArgs.Empty);
            Assert.True(File.Exists(Path.Combine(folder, TextAnalysisForm.TemplateDictionary)));
            // Only the template is listed, so generating it also reloads the list from the folder.
            Assert.Equal(new[] { "Template Dictionary" }, Titles());
        }

        [Fact]
        public void AMissingFolderThatTheUserWillNotCreateGetsNoDictionaries()
        {
            var missing = Path.Combine(folder, "missing");
            Forms.Set(form, "DictionaryDirectory", missing);
            Forms.Set(Forms.Settings, "DictionariesInstalled", false);
            // Only one box opens and it is answered No, so the Yes is never used; the template
            // step then shows one box of its own, and the folder is still not created.
            Assert.Equal(1, Forms.Answer(() => Forms.Call(form, "CheckDictionaryDirectory"), "No", "Yes"));
            Assert.Equal(1, Forms.Answer(() => Forms.Call(form, "GenerateTemplateDictionary", null, EventArgs.Empty), "OK"));
            Assert.False(Directory.Exists(missing));
        }

        [Fact]
        public void AnalysisWritesTheHeaderAndOneRowAFile()
        {
            Forms.Call(form, "InstallDefaultDictionaries", folder);
            Forms.Call(form, "LoadDictionaries");
            for (int i = 0; i < Dictionaries.Items.Count; i++) Dictionaries.SetItemChecked(i, true);
            var texts = Forms.NewFolder();
            var a = Path.Combine(texts, "a.txt");
            var b = Path.Combine(texts, "b.txt");
            File.WriteAllText(a, "<<<doc one>>>\r\nI am so happy, good day. Thank you!");
            File.WriteAllText(b, "This was bad, awful and sad.");
            Forms.Set(form, "FileNames", new List<string> { a, b });
            var csv = Path.Combine(texts, "out.csv");
            Forms.Call(form, "WriteCSVAnalysisFile", csv, Forms.Call(form, "AnalyzeUsingSelectedFiles"));

            // Fields are split on commas and stripped of quotes, which works only while no value
            // contains a comma.
            var lines = File.ReadAllLines(csv).Select(l => l.Split(',').Select(f => f.Trim('"')).ToArray()).ToArray();
            var header = lines[0];
            Assert.Equal(new[] { "Filename", "Index_Text", "Total_Words", "Total_Characters" }, header.Take(4));
            // The dictionary columns are named by variable name and their order is not fixed, so
            // they are compared sorted.
            Assert.Equal(new[] { "Negative", "Positive" }, header.Skip(4).OrderBy(h => h));
            Assert.Equal(3, lines.Length);
            var rows = lines.Skip(1).Select(l => header.Zip(l, (h, v) => new { h, v }).ToDictionary(p => p.h, p => p.v)).ToArray();
            var columns = new[] { "Index_Text", "Total_Words", "Total_Characters", "Positive", "Negative" };
            Assert.EndsWith("a.txt", rows[0]["Filename"]);
            // The 8 words and 28 characters are counted from the text after the tag with
            // whitespace left out; for example, "happy," counts as 6 characters.
            Assert.Equal(new[] { "doc one", "8", "28", "3", "0" }, columns.Select(h => rows[0][h]));
            Assert.EndsWith("b.txt", rows[1]["Filename"]);
            // A file without a tag gets an empty Index_Text; the text has 6 words and 23
            // non-whitespace characters.
            Assert.Equal(new[] { "", "6", "23", "0", "3" }, columns.Select(h => rows[1][h]));
        }

        [Fact]
        public void ALockedTextFileIsLoggedAndLeftOut()
        {
            var a = Path.Combine(folder, "a.txt");
            var b = Path.Combine(folder, "b.txt");
            File.WriteAllText(a, "one");
            File.WriteAllText(b, "two words");
            Forms.Set(form, "FileNames", new List<string> { a, b });
            using (File.Open(a, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                var rows = (List<CATOutputLine>)Forms.Call(form, "AnalyzeUsingSelectedFiles");
                Assert.Equal(2, rows.Single().NumberOfWords);
            }
            // Here the error goes on the line after the file's name, unlike in the cleaner and
            // word-list logs.
            Assert.Contains("Analyzing a.txt...\r\nERROR - File in use.", ((TextBox)Forms.Get(form, "log")).Text);
            Assert.Equal(1, Forms.Get(form, "ErrorCount"));
        }
    }
}
