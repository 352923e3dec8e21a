using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using Microsoft.Xna.Framework;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    // Saved worlds, exported creatures and mods, written and read as the running game does: the
    // mouse goes into Game1.gMouse and whole frames run, so the views' updates handle the clicks.
    [Collection("Game")]
    public class PersistenceTests : IDisposable
    {
        readonly TestGame game;
        readonly int oldX = Game1.gMouse.mousePositionX, oldY = Game1.gMouse.mousePositionY;
        static UIManager UI { get { return UIManager.CurrentInstance; } }

        public PersistenceTests(GameFixture fixture) { game = fixture.Game; }

        // The game is left with the mouse and the tool it had.
        public void Dispose()
        {
            Game1.gMouse.leftButtonDown = false;
            Game1.gMouse.mousePositionX = oldX;
            Game1.gMouse.mousePositionY = oldY;
            game.CurrentInteractionTool = InteractionTool.None;
            Get<SideBarButton>("PlayerInteractionCursorButton").Press();
            Get<ValueSpinner>("importSpinner").Value = 1;
            foreach (string file in Directory.GetFiles(UI.saveCreaturesDirectory, "PersistenceTests*"))
                File.Delete(file);
        }

        static T Get<T>(string key) where T : Control { return (T)UI.ControlAccess[key]; }

        // The mouse moves over the point (a control under it takes the focus, so the world leaves
        // the click alone), goes down in the next frame and up in the one after.
        void ClickAt(Vector2 point)
        {
            Game1.gMouse.mousePositionX = (int)point.X;
            Game1.gMouse.mousePositionY = (int)point.Y;
            game.Frames(1);
            Game1.gMouse.leftButtonDown = true;
            game.Frames(1);
            Game1.gMouse.leftButtonDown = false;
            game.Frames(1);
        }

        // A click on the button, then the frame whose update reads it.
        void Press(string key)
        {
            Button button = Get<Button>(key);
            Vector2 size = button.SizeFormat == Vector2Format.Absolute ? button.Size : button.Size * new Vector2(Game1.screenWidth, Game1.screenHeight);
            ClickAt(button.ToScreenPosition + size / 2);
            game.Frames(1);
        }

        void NewWorld(int seed)
        {
            game.LoadWorld(seed, WorldCreaturesOption.Initialise_Random, 6);
            UIManager.ActiveUIView = UI.UIViews["Compact"];
            game.SelectionMode = SelectionMode.Creature;
        }

        // The selected creature exported under the name from the view its button opens: the
        // Export button for a specimen, the Creature Editor's Create for an engineered genome.
        void Export(Creature creature, string name, bool engineered)
        {
            game.selectedEntity = creature;
            game.Frames(1);
            if (engineered)
            {
                Press("CreatureEditorButton");
                Press("EditorCreateButton");
            }
            else
                Press("ExportCreatureButton");
            Assert.Same(UI.UIViews["Export"], UIManager.ActiveUIView);
            Get<TextBox>("ExportInputText").Text = name;
            Press("ExportNewSaveButton");
        }

        // Pause, Import Creature, and the file's row clicked; the stat label is returned.
        string ChooseImport(string name)
        {
            game.GameState = GameStateMode.Paused;
            game.Frames(1);
            Press("PausedImportButton");
            FileExplorer files = Get<FileExplorer>("ImportFileExplorer");
            int row = files.FilePaths.FindIndex(p => Path.GetFileNameWithoutExtension(p.Replace('\\', '/')) == name);
            ClickAt(files.Controls[row].ToScreenPosition + new Vector2(4, 0.012f * Game1.screenHeight));
            Assert.Equal(row, files.SelectedIndex);
            return Get<Label>("importStatLabel").Text;
        }

        [Fact]
        public void AWorldSavedLoadedAndSavedAgainIsTheSameWorld()
        {
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            try
            {
                NewWorld(11);
                World.World world = game.world;
                world.fenceList.AddFence(game.GraphicsDevice, world.terrain, FenceType.BarbedWire, new Vector3(4000, 0, 4000), new Vector3(4300, 0, 4200), false, false);
                world.roverList.Add(new Rover(Rover.DefaultChassis, Rover.DefaultWheel, Rover.DefaultSuspension, new Vector3(5500, 40, 5500)));
                world.deviceList.BuildDevice(ClimateDeviceType.Temperature, 0.5f);
                GameMouse click = new GameMouse();
                click.leftButtonDown = true;
                world.deviceList.Update(world.climate, game.GraphicsDevice, new KeyboardListener(), click, new Ray(new Vector3(6000, 1000, 6000), Vector3.Down), world.terrain, world.cCamera, world, 1);
                game.Frames(60);
                world.SaveGame(first);
                Func<Vector3, string> v = p => p.X + "," + p.Y + "," + p.Z;
                Func<string> summary = () => string.Join(";", world.creatureList.Select(c => v(c._position) + c.FiniteStateMachine + c.species.Name))
                    + "|" + string.Join(",", world.speciesList.Select(s => s.Name + ":" + s.creatures.Count)) + "/" + world.speciesList.Extinct.Count
                    + "|" + world.vegeGrid.allTrees.Count(t => t.isActive) + "|" + world.totalSimulationTime
                    + "|" + string.Join(",", world.fenceList.Fences.Select(f => f.Type + v(f._position) + v(f.direction)))
                    + "|" + string.Join(",", world.roverList.Select(r => v(r.Chassis.position))) + "|" + string.Join(",", world.deviceList.Select(d => v(d._position)));
                string before = summary();

                // Loaded as Game1's loading state loads it (a frame drawn after it would move the
                // climate on); the world is cleared first.
                string path = first;
                world.BuildWorld(game.GraphicsDevice, ref path, 0);
                Assert.Equal("", path);
                world.SaveGame(second);

                Assert.Equal(before, summary());
                Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
                Assert.Single(world.fenceList.Fences, f => f.Type == FenceType.BarbedWire);
                Assert.Single(world.roverList);
                Assert.Single(world.deviceList);

                // The rover list takes the loaded rover's "population when higher than", as a
                // rover starts (it used to write its own "lower than" back into it).
                Press("RoverButton");
                game.Frames(1);
                Assert.Equal(TargetMode.High, world.roverList[0].AI.Prioritiser.HighLowTargetMode);
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }

        [Fact]
        public void AnExportedCreatureImportedThreeTimesPutsThreeOfItIntoTheWorld()
        {
            NewWorld(13);
            // Just after a check of the species list (every 2 s), so that none splits the imported
            // species before it is counted below.
            for (int i = 0; i < 130 && !((game.totalRealSeconds + 0.5f) / 2f % 1f > 0.1f && (game.totalRealSeconds + 0.5f) / 2f % 1f < 0.2f); i++)
                game.Frames(1);
            Creature source = game.world.creatureList.First(c => c.isActive);
            Export(source, "PersistenceTestsSpecimen", false);
            string path = UI.saveCreaturesDirectory + "\\PersistenceTestsSpecimen";
            Assert.True(File.Exists(path + ".txt") && File.Exists(path + "_Thumb.png"));

            // A creature file without its picture (copied into the folder by hand), chosen in the
            // export list, is offered for overwriting (it used to throw), and gets a picture.
            File.Copy(path + ".txt", path + "NoPicture.txt", true);
            File.Delete(path + "NoPicture_Thumb.png");
            Press("ExportCreatureButton");
            FileExplorer saves = Get<FileExplorer>("ExportFileExplorer");
            ClickAt(saves.Controls[saves.FilePaths.FindIndex(p => p.EndsWith("NoPicture.txt"))].ToScreenPosition + new Vector2(4, 0.012f * Game1.screenHeight));
            Assert.Equal("OVERWRITE", Get<Button>("ExportNewSaveButton").Text);
            Press("ExportNewSaveButton");
            Assert.True(File.Exists(path + "NoPicture_Thumb.png"));

            Assert.Equal("Specimens Available", ChooseImport("PersistenceTestsSpecimen"));
            Get<ValueSpinner>("importSpinner").Value = 3;
            Press("ImportLoadButton");
            Assert.Equal(GameStateMode.Game, game.GameState);
            // The carried specimen is set down with a click on the ground; two copies join it.
            ClickAt(new Vector2(Game1.screenWidth / 2, Game1.screenHeight / 2));
            Assert.False(game.currentlyImporting);

            Species imported = game.world.speciesList.Last();
            Assert.Equal(source.species.Name.ToString(), imported.Name.ToString());
            Assert.Equal(3, imported.creatures.Count);
            // Genes are written to seven figures.
            Func<Creature, string> genes = c => string.Join(" ", c.GeneticValues.Select(g => g.ToString(CultureInfo.InvariantCulture)));
            Assert.Equal(genes(source), genes(imported.creatures.Single(c => c.generation == 0)));
        }

        [Fact]
        public void AnEngineeredGenomesExportIsRefusedOnImport()
        {
            NewWorld(13);
            Export(game.world.creatureList.First(c => c.isActive), "PersistenceTestsEngineered", true);
            int creatures = game.world.creatureList.Count;

            Assert.Equal("Synthetic Genome \r\n\r\nCannot be imported", ChooseImport("PersistenceTestsEngineered"));
            Assert.False(Get<Button>("ImportLoadButton").Visible);
            Press("ImportLoadButton");
            Assert.Equal(GameStateMode.Paused, game.GameState);
            Assert.Equal(creatures, game.world.creatureList.Count);
        }

        [Fact]
        public void ModZipsAreUnpackedIntoContentExceptEntriesOutsideIt()
        {
            string content = game.Content.RootDirectory, root = Path.GetDirectoryName(content);
            string zip = root + "\\Mods\\PersistenceTests.zip", target = content + "\\Libraries\\RoverNames.txt";
            string stock = File.ReadAllText(target);
            try
            {
                // Stock content older than the mod, as after an install.
                File.SetLastWriteTimeUtc(target, DateTime.UtcNow.AddMinutes(-5));
                using (ZipFile mod = new ZipFile())
                {
                    mod.AddEntry("Libraries/RoverNames.txt", "Modded Rover\r\n");
                    mod.AddEntry("../PersistenceTestsOutside.txt", "outside");
                    mod.AddEntry("../ContentX/PersistenceTestsSibling.txt", "sibling");
                    mod.Save(zip);
                }
                InstallMods();
                Assert.Equal("Modded Rover\r\n", File.ReadAllText(target));
                // Skipped, neither written beside Content nor (as DotNetZip would put them) inside it.
                foreach (string folder in new[] { root, content })
                    Assert.False(File.Exists(folder + "\\PersistenceTestsOutside.txt") || Directory.Exists(folder + "\\ContentX"), folder);

                // A content file newer than the mod is kept.
                File.WriteAllText(target, "Edited\r\n");
                File.SetLastWriteTimeUtc(target, DateTime.UtcNow.AddMinutes(5));
                InstallMods();
                Assert.Equal("Edited\r\n", File.ReadAllText(target));
            }
            finally
            {
                File.Delete(zip);
                File.WriteAllText(target, stock);
            }
        }

        // LoadContent runs it once at start-up, before any content is loaded; a second start-up
        // would replace the shared game's UI, so the private method is called directly.
        void InstallMods()
        {
            typeof(Game1).GetMethod("InstallMods", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
        }
    }
}
