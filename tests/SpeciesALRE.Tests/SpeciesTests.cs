/*
 * Checks species naming against the four syllable files copied beside the test binary under
 * Content/Libraries. Each file is split into lines and must hold real syllables; then fifty seeded
 * names must each read as the syllables their five indices pick, four from the files and the
 * middle one from SpeciesNameLibrary.specMid.
 */
using System;
using System.IO;
using System.Linq;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    [Collection("Game")]
    public class SpeciesTests
    {
        readonly TestGame game;

        public SpeciesTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        [Fact]
        public void SpeciesNamesAreBuiltFromTheShippedSyllables()
        {
            string[][] shipped = new string[4][];
            for (int i = 0; i < 4; i++)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Libraries", "syllableDictionary" + (i + 1) + ".txt");
                shipped[i] = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
                Assert.True(shipped[i].Length > 10);
                // Splitting on CRLF with StringSplitOptions.None keeps a final empty entry, so a
                // file ending in a line break fails here.
                Assert.True(shipped[i].All(s => s.Trim().Length > 0 && s.Trim() == s), "file " + (i + 1));
            }

            // A fixed seed makes the fifty names the same on every run.
            GameRandom.SetSeed(3);
            for (int n = 0; n < 50; n++)
            {
                SpeciesName name = SpeciesName.GetRandomName();
                Assert.Equal(shipped[0][name.syllable1] + shipped[1][name.syllable2] + " " +
                             shipped[2][name.syllable3] + SpeciesNameLibrary.specMid[name.syllable4] + shipped[3][name.syllable5],
                             name.ToString());
            }
        }
    }
}
