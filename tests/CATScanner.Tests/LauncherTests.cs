/*
 * Clicks each launcher button and checks that the tool form held in the matching launcher field is
 * shown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CATScanner.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void EachButtonShowsItsTool()
        {
            // Text Analysis prompts on Load unless its default folder exists and the defaults were offered.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "CATScanner", "Dictionaries"));
            Forms.Set(Forms.Settings, "DictionariesInstalled", true);
            using (var launcher = new CATScannerForm())
            {
                launcher.Show();
                foreach (var (button, tool) in new[] { ("fileCleanerButton", "fileCleaner"), ("inductiveButton", "inductiveWordList"), ("textAnalysisButton", "textAnalysis") })
                {
                    var form = (Form)Forms.Get(launcher, tool);
                    var shown = false;
                    // The tool is closed as soon as it is shown, so the click returns and the next
                    // button can be tried.
                    EventHandler close = (sender, e) => { shown = true; form.Close(); };
                    form.Shown += close;
                    ((Button)Forms.Get(launcher, button)).PerformClick();
                    // The handler is removed again so that a later showing of the same form does
                    // not run it.
                    form.Shown -= close;
                    Assert.True(shown, tool);
                }
            }
        }
    }
}
