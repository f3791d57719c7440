using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CATScanner.Tests
{
    public class FileCleanerTests
    {
        private readonly string folder = Forms.NewFolder();

        private string Write(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static string Clean(FileCleanerForm form, params string[] files)
        {
            Forms.Set(form, "FileNames", files.ToList());
            Forms.Call(form, "Clean");
            return ((TextBox)Forms.Get(form, "log")).Text;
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
                Assert.Equal("hllo\r\n\tworld~", File.ReadAllText(a));
                Assert.Equal("caf  ok", File.ReadAllText(b));
                Assert.All(File.ReadAllBytes(a).Concat(File.ReadAllBytes(b)), c => Assert.InRange(c, 1, 126));
                Assert.Equal(original, File.ReadAllBytes(Path.Combine(folder, "Backup", "a.old.txt")));
                Assert.EndsWith("Clean Complete!", log.TrimEnd());
            }
        }

        [Fact]
        public void StopAfterCleaningRestoresTheOriginalsAndRemovesBackup()
        {
            var a = Write("a.txt", "r\u00e9sum\u00e9");
            var b = Write("b.txt", "na\u00efve");
            var originals = new[] { File.ReadAllBytes(a), File.ReadAllBytes(b) };
            using (var form = new FileCleanerForm())
            {
                Clean(form, a, b);
                Forms.Set(form, "FileNames", new List<string> { a, b });
                Forms.Set(form, "NeedsRestore", true);
                Forms.Call(form, "Stop");
                Assert.Equal(originals, new[] { File.ReadAllBytes(a), File.ReadAllBytes(b) });
                Assert.False(Directory.Exists(Path.Combine(folder, "Backup")));
                Assert.EndsWith("Cleaning Successfully Stopped.", ((TextBox)Forms.Get(form, "log")).Text);
            }
        }

        [Fact]
        public void AFailedBackupAbortsBeforeAnyFileIsCleaned()
        {
            var b = Write("b.txt", "caf\u00e9");
            var original = File.ReadAllBytes(b);
            using (var form = new FileCleanerForm())
            {
                var log = Clean(form, Path.Combine(folder, "missing.txt"), b);
                Assert.Contains("ERROR - File not found.", log);
                Assert.Contains("Clean aborted because not all files could be backed up.", log);
                Assert.Equal(original, File.ReadAllBytes(b));
            }
        }
    }
}
