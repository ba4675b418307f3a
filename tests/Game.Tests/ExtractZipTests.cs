/*
 * Runs the game as a separate process with the /extractzip argument and checks where the archive
 * ends up. A real archive, built from a temporary folder with a subfolder, must unpack under Data
 * in the game's storage. A missing file or a non-zip file must leave no Data folder. In both cases
 * the process must still be running afterwards, held open by its message box.
 */
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")] // not beside tests that change this process's environment
    public class ExtractZipTests
    {
        [Fact]
        public void ExtractZipUnpacksIntoTheDataFolder()
        {
            using (var game = new GameProcess())
            {
                string source = Path.Combine(game.Home, "src");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                File.WriteAllText(Path.Combine(source, "sub", "level.txt"), "level data");
                string zip = Path.Combine(game.Home, "x.zip");
                ZipFile.CreateFromDirectory(source, zip);

                game.Start("/extractzip", zip);

                string extracted = Path.Combine(game.StoragePath, "Data", "sub", "level.txt");
                // "level data" is ten characters, written as ten bytes, so the length check waits
                // until the file is completely written, not just created, before its text is read.
                Assert.True(game.WaitFor(() => File.Exists(extracted) && new FileInfo(extracted).Length == 10));
                Assert.Equal("level data", File.ReadAllText(extracted));
                Assert.False(game.HasExited); // the success box waits for OK
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExtractZipOfAMissingOrDamagedFileExtractsNothing(bool exists)
        {
            using (var game = new GameProcess())
            {
                string zip = Path.Combine(game.Home, "bad.zip");
                if (exists) File.WriteAllText(zip, "this is not a zip archive");

                game.Start("/extractzip", zip);

                // The failure case has no file to wait for, so a fixed three seconds gives the
                // game time to act before the test checks that nothing was extracted.
                Thread.Sleep(3000);
                Assert.False(game.HasExited); // the failure box waits for OK
                Assert.False(Directory.Exists(Path.Combine(game.StoragePath, "Data")));
            }
        }
    }
}
