/*
 * Exercises the profile checks run at start-up on throwaway files. A missing profile is written
 * out as the default text, and a profile with one unparsable line is reported at that setting,
 * then repaired so that only that line returns to its default.
 */
using System;
using System.IO;
using SpeciesALRE.UI;
using Xunit;

namespace SpeciesALRE.Tests
{
    [Collection("Game")]
    public class StartUpChecksTests
    {
        readonly TestGame game;
        public StartUpChecksTests(GameFixture fixture) { game = fixture.Game; }

        [Fact]
        public void MissingProfileIsWrittenFromTheDefaults()
        {
            string path = Path.GetTempFileName();
            // GetTempFileName creates the file; deleting it leaves a unique path that does not
            // exist.
            File.Delete(path);
            Assert.True(ExceptionHandler.ProfileFileExists(game, path));
            Assert.Equal(Profile.DefaultProfile, File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void BadProfileLineIsRepairedToItsDefault()
        {
            string path = Path.GetTempFileName();
            string[] lines = Profile.DefaultProfile.Split(new[] { "\r\n" }, StringSplitOptions.None);
            // Each setting sits on the line numbered by its enum value; the second change is a
            // valid value that the repair must keep.
            lines[(int)ProfileOptionsEnum.CreatureDrawCap] = "lots";
            lines[(int)ProfileOptionsEnum.MusicVolume] = "0.5";
            File.WriteAllText(path, string.Join("\r\n", lines));
            try
            {
                IControlBoundSetting invalid;
                // A failed load reports the setting that could not be read.
                Assert.False(ProfileOptions.LoadSettingsFromFile(path, out invalid));
                Assert.Equal(ProfileOptionsEnum.CreatureDrawCap, invalid.Name);

                ExceptionHandler.RepairProfileFile(game, path, invalid);
                string[] repaired = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.Equal("150", repaired[(int)ProfileOptionsEnum.CreatureDrawCap]);
                Assert.Equal("0.5", repaired[(int)ProfileOptionsEnum.MusicVolume]);
                Assert.True(ProfileOptions.LoadSettingsFromFile(path, out invalid));
            }
            finally
            {
                File.Delete(path);
                IControlBoundSetting ignored;
                // Loading the temporary file changed the static options, so the game's own profile
                // is read back for the tests that share the fixture.
                ProfileOptions.LoadSettingsFromFile(game.gameOptionsFilepath, out ignored);
            }
        }
    }
}
