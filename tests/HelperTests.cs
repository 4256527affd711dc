/*
 * xUnit tests for the Checker helpers, IO.GetHashSha256, IO.RenameFile, IO.CreateShortcut and
 * Nlogging.CreateExceptionString. They check results on real files in a temporary folder. xUnit
 * creates a new instance for each test, so every test gets its own folder under dir, and Dispose
 * removes that folder afterwards.
 */
using System;
using System.IO;
using System.Text;
using RenviLin;
using RenviLin.Nlog;
using Xunit;

namespace Tests
{
    public class HelperTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder name unique, so tests never see each other's files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "elroro-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
            {
                // Clears read-only flags first, as SetMapFilesAttributes_ClearsReadOnly verifies,
                // so files a test made read-only don't stop the recursive delete.
                Checker.SetMapFilesAttributes(dir);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A larger unit is picked only when the value in it is above one: 1024 bytes is exactly 1
        /// KB and stays "1024B", while 1536 bytes is 1.5 KB and becomes "1.5KB".
        /// </summary>
        [Theory]
        [InlineData(512, "512B")]
        [InlineData(1024, "1024B")]
        [InlineData(1536, "1.5KB")]
        [InlineData(3 * 1024 * 1024, "3MB")]
        [InlineData(2.5 * 1024 * 1024 * 1024, "2.5GB")]
        [InlineData(2.0 * 1024 * 1024 * 1024 * 1024, "2TB")]
        public void CalcMemoryMensurableUnit_PicksTheLargestUnitAboveOne(double bytes, string expected)
        {
            Assert.Equal(expected, Checker.CalcMemoryMensurableUnit(bytes));
        }

        [Fact]
        public void CheckDirAndCheckFile_MakeOnlyWhatIsMissing()
        {
            string nested = Path.Combine(dir, "a", "b");
            // CheckDir must return the path it was given and create both missing levels.
            Assert.Equal(nested, Checker.CheckDir(nested));
            Assert.True(Directory.Exists(nested));

            string file = Path.Combine(nested, "f.txt");
            Checker.CheckFile(file);
            Assert.True(File.Exists(file));
            File.WriteAllText(file, "kept");
            // These repeated calls on paths that already exist must leave the file's contents as
            // they were.
            Checker.CheckFile(file);
            Checker.CheckDir(nested);
            Assert.Equal("kept", File.ReadAllText(file));
        }

        [Fact]
        public void SetMapFilesAttributes_ClearsReadOnly()
        {
            string file = Path.Combine(Checker.CheckDir(dir), "ro.txt");
            File.WriteAllText(file, "x");
            File.SetAttributes(file, FileAttributes.ReadOnly);

            Checker.SetMapFilesAttributes(dir);

            Assert.False(File.GetAttributes(file).HasFlag(FileAttributes.ReadOnly));
        }

        [Fact]
        public void CheckInternet_AnswersForLoopback_AndNotForAnUnknownName()
        {
            // The .invalid top-level domain is reserved and never resolves, so the second check
            // must fail whatever the network is.
            Assert.True(Checker.CheckInternet("127.0.0.1"));
            Assert.False(Checker.CheckInternet("no-such-host.invalid"));
        }

        [Fact]
        public void GetHashSha256_GivesTheLowercaseHexDigest()
        {
            string file = Path.Combine(Checker.CheckDir(dir), "abc.txt");
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("abc"));
            // The expected value is the SHA-256 digest of the three bytes "abc", written as
            // lowercase hex without separators.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", IO.GetHashSha256(file));
        }

        [Fact]
        public void RenameFile_ReplacesAnExistingTarget()
        {
            string from = Path.Combine(Checker.CheckDir(dir), "from.txt");
            string to = Path.Combine(dir, "to.txt");
            File.WriteAllText(from, "new");
            File.WriteAllText(to, "old");

            // The call must succeed even though the target exists: afterwards the source is gone
            // and the target holds the new text.
            IO.RenameFile(from, to);

            Assert.False(File.Exists(from));
            Assert.Equal("new", File.ReadAllText(to));
        }

        [Fact]
        public void CreateShortcut_WritesTheShortcutWithItsTarget()
        {
            Checker.CheckDir(dir);
            IO.CreateShortcut("Telvovex 3", @"C:\Apps\Telvovex\Telvovex.exe", dir, "Telvovex");

            // The test reads the shortcut as text, so it relies on a shortcut file that holds its
            // target as plain text.
            string shortcut = File.ReadAllText(Path.Combine(dir, "Telvovex 3.lnk"));
            Assert.Contains(@"C:\Apps\Telvovex\Telvovex.exe", shortcut);
            Assert.Contains("Telvovex", shortcut);
        }

        [Fact]
        public void CreateExceptionString_AppendsTheExceptionToTheFile()
        {
            string log = Path.Combine(Checker.CheckDir(dir), "Launcher.logs");
            Exception thrown;
            // The exception is thrown rather than only constructed so that its StackTrace is
            // filled in. An exception that was never thrown has a null stack trace.
            try { throw new InvalidOperationException("render failed"); }
            catch (Exception e) { thrown = e; }

            Nlogging.CreateExceptionString(thrown, log, false);
            Nlogging.CreateExceptionString(thrown, log, false);

            string text = File.ReadAllText(log);
            Assert.Contains("System.InvalidOperationException: render failed", text);
            // The stack trace names the method that threw, which is this test.
            Assert.Contains(nameof(CreateExceptionString_AppendsTheExceptionToTheFile), text);
            // Splitting on the message gives one more piece than there are occurrences. Two calls
            // must give two entries, which shows that the file is appended to, not overwritten.
            Assert.Equal(2, text.Split(new[] { "render failed" }, StringSplitOptions.None).Length - 1);
        }
    }
}
