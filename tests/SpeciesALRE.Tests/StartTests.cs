/*
 * Checks that the game the shared fixture started reached the main menu and that its profile and
 * data folders exist beside the content root.
 */
using System.IO;
using Xunit;

namespace SpeciesALRE.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture fixture;
        public StartTests(GameFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void StartsAtTheMainMenuWithItsFilesBesideContent()
        {
            // The folder that holds the content root.
            string root = Path.GetDirectoryName(fixture.Game.Content.RootDirectory);
            Assert.True(fixture.StartedAtMainMenu);
            Assert.True(File.Exists(Path.Combine(root, "Profile.txt")));
            foreach (string folder in new[] { "Saves", "Creatures", "Mods" })
                Assert.True(Directory.Exists(Path.Combine(root, folder)), folder);
        }
    }
}
