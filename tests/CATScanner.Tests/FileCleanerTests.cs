/*
 * Drives FileCleanerForm's private Clean on real temporary files and checks the cleaned bytes, the
 * Backup folder and the log. The Clean helper can watch the log and act partway through a run once
 * a given line appears, by clicking Stop or by locking a file. The tests use this to show that a
 * stop rolls the files back, and that a file error during backup or cleaning is logged and
 * counted.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CATScanner.Tests
{
    public class FileCleanerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own folder.
        /// </summary>
        private readonly string folder = Forms.NewFolder();

        private string Write(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static string Clean(FileCleanerForm form, params string[] files)
        {
            return Clean(form, null, null, files);
        }

        /// <summary>
        /// Cleans the files, running the action once when the log reaches the line, as a click or another program would then.
        /// </summary>
        private static string Clean(FileCleanerForm form, string line, Action action, params string[] files)
        {
            var log = (TextBox)Forms.Get(form, "log");
            EventHandler reached = null;
            reached = (sender, e) =>
            {
                // The handler unsubscribes before it runs the action, so it fires only once even
                // when the action writes more to the log.
                if (!log.Text.EndsWith(line)) return;
                log.TextChanged -= reached;
                action();
            };
            // The handler is only hooked when a line is given, because EndsWith would throw on
            // null.
            if (line != null) log.TextChanged += reached;
            Forms.Set(form, "FileNames", files.ToList());
            Forms.Call(form, "Clean");
            // Clean has finished when the call returns, so Running must be false again.
            Assert.False((bool)Forms.Get(form, "Running"));
            return log.Text;
        }

        [Fact]
        public void CleanKeepsCharactersOneTo126AndBacksUpTheOriginals()
        {
            var a = Write("a.txt", "h\u00e9llo\0\r\n\tw\u007forld~");
            var b = Write("b.txt", "caf\u00e9 \u2013 ok");
            var original = File.ReadAllBytes(a);
            using (var form = new FileCleanerForm())
            {
                var log = Clean(form, a, b);
                // The é, which WriteAllText stores as two UTF-8 bytes above 126, is dropped, as
                // are NUL and DEL (127), while CR, LF, tab and ~ (126) stay; in b the dash goes
                // too, which leaves two spaces.
                Assert.Equal("hllo\r\n\tworld~", File.ReadAllText(a));
                Assert.Equal("caf  ok", File.ReadAllText(b));
                Assert.All(File.ReadAllBytes(a).Concat(File.ReadAllBytes(b)), c => Assert.InRange(c, 1, 126));
                Assert.Equal(original, File.ReadAllBytes(Path.Combine(folder, "Backup", "a.old.txt")));
                Assert.EndsWith("Clean Complete!", log.TrimEnd());
            }
        }

        [Theory]
        [InlineData("Cleaning a.txt...")]
        [InlineData("Cleaning b.txt...")]
        public void StopDuringCleaningRestoresTheOriginalsAndRemovesBackup(string line)
        {
            var a = Write("a.txt", "r\u00e9sum\u00e9");
            var b = Write("b.txt", "na\u00efve");
            var originals = new[] { File.ReadAllBytes(a), File.ReadAllBytes(b) };
            using (var form = new FileCleanerForm())
            {
                // The action clicks Stop and answers Yes in the confirm box; stopping at b.txt
                // also shows that the already cleaned a.txt is restored from its backup.
                var log = Clean(form, line, () => Forms.Answer(() => Forms.Call(form, "stopButton_Click", null, EventArgs.Empty), "Yes"), a, b);
                Assert.Equal(originals, new[] { File.ReadAllBytes(a), File.ReadAllBytes(b) });
                Assert.False(Directory.Exists(Path.Combine(folder, "Backup")));
                Assert.EndsWith("Cleaning Successfully Stopped.", log);
            }
        }

        [Fact]
        public void AFailedBackupAbortsBeforeAnyFileIsCleaned()
        {
            var b = Write("b.txt", "caf\u00e9");
            var original = File.ReadAllBytes(b);
            using (var form = new FileCleanerForm())
            {
                // The missing file comes first, so b.txt is left untouched even though its own
                // backup could succeed.
                var log = Clean(form, Path.Combine(folder, "missing.txt"), b);
                Assert.Contains("ERROR - File not found.", log);
                Assert.Contains("Clean aborted because not all files could be backed up.", log);
                Assert.Equal(original, File.ReadAllBytes(b));
            }
        }

        [Theory]
        [InlineData("Backing Up b.txt...", "caf\u00e9", "Clean aborted because not all files could be backed up.")]
        [InlineData("Cleaning b.txt...", "caf", "Clean finshed, but experienced 1 errors. See log for details.")]
        public void AFileLockedByAnotherProgramIsLoggedAndCounted(string line, string cleanedA, string end)
        {
            var a = Write("a.txt", "caf\u00e9");
            var b = Write("b.txt", "na\u00efve");
            var original = File.ReadAllBytes(b);
            FileStream locked = null;
            using (var form = new FileCleanerForm())
            {
                // Locking b.txt during its backup aborts the whole run, so a.txt keeps its é;
                // locking it during cleaning lets a.txt be cleaned and counts one error.
                var log = Clean(form, line, () => locked = File.Open(b, FileMode.Open, FileAccess.Read, FileShare.None), a, b);
                locked.Dispose();
                Assert.Contains(line + "ERROR - File in use.", log);
                Assert.EndsWith(end, log.TrimEnd());
                Assert.Equal(cleanedA, File.ReadAllText(a));
                Assert.Equal(original, File.ReadAllBytes(b));
            }
        }
    }
}
