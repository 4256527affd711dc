/*
 * Checks that the Statics settings fall back to defaults while the settings file is absent and
 * read back values once they are written. Also checks that the Nini key-value store overwrites a
 * key in place and throws for a missing one. Each test deletes the file it used.
 */
using System.IO;
using ElroRo;
using RenviLin;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Settings_GiveDefaultsWithoutAFile_AndKeepWhatIsSet()
        {
            // Deleting the file first makes the defaults observable: 10 downloads, chunk 1,
            // timeout 1000, side-loading off.
            File.Delete(Statics.SettingsFile);
            Assert.Equal(10, Statics.GetMaxDownload);
            Assert.Equal(1, Statics.DownloadChunk);
            Assert.Equal(1000, Statics.TimeOut);
            Assert.False(Statics.GetSideLoadStatus);

            Statics.SetMaxDownload = 12;
            Statics.DownloadChunk = 4;
            Statics.TimeOut = 2500;
            // Side-loading is written through Nini under the key SideLoad, and GetSideLoadStatus
            // then reads True back.
            Nini.SaveCFG("SideLoad", "True", Statics.SettingsFile);

            Assert.Equal(12, Statics.GetMaxDownload);
            Assert.Equal(4, Statics.DownloadChunk);
            Assert.Equal(2500, Statics.TimeOut);
            Assert.True(Statics.GetSideLoadStatus);
            File.Delete(Statics.SettingsFile);
        }

        [Fact]
        public void Nini_ThrowsForAMissingKey_AndReplacesAKeysLine()
        {
            string file = Path.GetTempFileName();
            // Saving the same key twice leaves a single line holding the latest value.
            Nini.SaveCFG("run", "false", file);
            Nini.SaveCFG("run", "true", file);
            Assert.Equal("true", Nini.LoadConfig("run", file));
            Assert.Single(File.ReadAllLines(file));
            // A key absent from the file throws KeyNotFoundException rather than returning a
            // default.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Nini.LoadConfig("shortcut", file));
            File.Delete(file);
        }
    }
}
