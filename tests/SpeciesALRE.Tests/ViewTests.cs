/*
 * Drives the game's menus and in-game panels by clicking their buttons, then reads back the game
 * state, the active view, the world options and the files each click should change. Every test
 * shares the one TestGame of the "Game" collection fixture. State left by one test therefore
 * carries into the next: the loaded world, control values, the profile file and exported
 * creatures. For that reason tests restore what they change in finally blocks or in Dispose.
 * Clicks land at points worked out from each control's screen position and size, and whole frames
 * follow so both update and draw see them. The last test checks, for every view, that no two
 * control rectangles intersect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    // The screens as the running game shows them: the mouse goes into Game1.gMouse and whole
    // frames run, so Game1.Update hands it to UIManager.Update (which runs the view's update) and
    // Game1.Draw picks the view from the game state and draws it, where the controls take the mouse.
    [Collection("Game")]
    public class ViewTests : IDisposable
    {
        /// <summary>
        /// The fixture's single game; frames run through it advance the one world every test in the
        /// collection shares.
        /// </summary>
        readonly TestGame game;
        /// <summary>
        /// CurrentInstance is read on each access rather than kept, so every helper sees the
        /// manager current at the moment it is called.
        /// </summary>
        static UIManager UI { get { return UIManager.CurrentInstance; } }

        public ViewTests(GameFixture fixture) { game = fixture.Game; }

        /// <summary>
        /// Runs after each test: it releases the left button so a test that stops mid-click leaves
        /// nothing held for the next one, and it clears quitGame, which the main menu test sets by
        /// clicking Quit.
        /// </summary>
        public void Dispose()
        {
            Game1.gMouse.leftButtonDown = false;
            game.quitGame = false;
        }

        /// <summary>
        /// Looks a control up by its ControlAccess key and casts it, so asking for the wrong
        /// control type throws InvalidCastException.
        /// </summary>
        static T Get<T>(string key) where T : Control { return (T)UI.ControlAccess[key]; }
        static UIManager.UIView View(string name) { return UI.UIViews[name]; }

        /// <summary>
        /// Absolute sizes are already pixels; any other format is taken as a fraction of the
        /// screen, so (0.5, 0.1) on a 1280 by 720 screen gives (640, 72).
        /// </summary>
        static Vector2 Pixels(Vector2 size, Vector2Format format)
        {
            return format == Vector2Format.Absolute ? size : size * new Vector2(Game1.screenWidth, Game1.screenHeight);
        }

        /// <summary>
        /// Half the pixel size is added to the top-left screen position, so a 200 by 40 button at
        /// (100, 300) is clicked at (200, 320); only Button keys can be passed.
        /// </summary>
        static Vector2 Centre(string key)
        {
            Button button = Get<Button>(key);
            return button.ToScreenPosition + Pixels(button.Size, button.SizeFormat) / 2;
        }

        // The mouse goes down in one frame and up in the next, which leaves a button released.
        void ClickAt(Vector2 point)
        {
            // Truncated to whole pixels, as the mouse position fields hold ints.
            Game1.gMouse.mousePositionX = (int)point.X;
            Game1.gMouse.mousePositionY = (int)point.Y;
            Game1.gMouse.leftButtonDown = true;
            // In the down frame the controls see the press; releasing in the following frame
            // completes the click.
            game.Frames(1);
            Game1.gMouse.leftButtonDown = false;
            game.Frames(1);
        }

        // A click on the button, then the frame whose update reads it.
        void Press(string key)
        {
            ClickAt(Centre(key));
            // The extra frame lets a state change made by the click, such as a new GameState, be
            // carried out and its view chosen before the test asserts.
            game.Frames(1);
        }

        void ToMainMenu()
        {
            // Setting GameState does not change the view by itself; the frame that follows lets
            // the draw pick the main menu view from the state.
            game.GameState = GameStateMode.MainMenu;
            game.Frames(1);
        }

        // A running world with live creatures, in the compact view; a world another test left
        // running does, since building one takes seconds.
        void InGame()
        {
            // Reuses any loaded world that still has live creatures and builds one from seed 5
            // only otherwise, so tests must not rely on the exact creatures present.
            if (game.world.terrain == null || game.world.creatureList.liveCreatures == 0)
                game.LoadWorld(5);
            game.GameState = GameStateMode.Game;
            // The compact view is forced because a previous test may have left another in-game
            // view, such as Creature or UltraTime, active.
            UIManager.ActiveUIView = View("Compact");
            game.Frames(1);
        }

        void Pause()
        {
            game.GameState = GameStateMode.Paused;
            game.Frames(1);
            // Fails at once if pausing did not bring up the paused view, so later presses are not
            // aimed at buttons of the wrong screen.
            Assert.Same(View("Paused"), UIManager.ActiveUIView);
        }

        // Every creature's place and genes, in no particular order (a loaded list need not keep it).
        string Creatures()
        {
            // Only X and Z, the ground plane, are recorded; sorting the joined entries makes two
            // lists holding the same creatures compare equal whatever their order.
            return string.Join(";", game.world.creatureList.Select(c => c._position.X + "," + c._position.Z + ":" + string.Join(",", c.GeneticValues)).OrderBy(c => c));
        }

        [Fact]
        public void MainMenuButtonsOpenTheirScreensWhoseBackReturnsAndQuitEndsTheGame()
        {
            ToMainMenu();
            // Each tuple holds the menu button, the GameStateMode it must set, the view that must
            // then be active, and that view's back button.
            foreach (var screen in new[] { Tuple.Create("MainMenuNewWorldButton", GameStateMode.NewWorld, "NewWorld", "NewWorldBackButton"), Tuple.Create("MainMenuLoadWorldButton", GameStateMode.LoadWorld, "LoadWorld", "LoadWorldBackButton"), Tuple.Create("MainMenuOptionsButton", GameStateMode.Options, "Options", "OptionsBackButton") })
            {
                Press(screen.Item1);
                Assert.Equal(screen.Item2, game.GameState);
                Assert.Same(View(screen.Item3), UIManager.ActiveUIView);
                Press(screen.Item4);
                Assert.Equal(GameStateMode.MainMenu, game.GameState);
                Assert.Same(View("MainMenu"), UIManager.ActiveUIView);
            }

            // Game1 would close the window in the same frame, so the update that reads the click
            // runs alone.
            ClickAt(Centre("MainMenuQuitButton"));
            UI.Update(Game1.gMouse, new KeyboardState());
            // quitGame stays set only until Dispose clears it after this test.
            Assert.True(game.quitGame);
        }

        [Fact]
        public void NewWorldInputsReachTheWorldOptionsAndGoBuildsTheWorldFromTheChosenSpecimen()
        {
            // The running world is needed here only to supply a creature to export.
            InGame();
            Creature source = game.world.creatureList.First(c => c.isActive);
            string specimen = UI.saveCreaturesDirectory + "\\ViewTestsSpecimen", engineered = UI.saveCreaturesDirectory + "\\ViewTestsEngineered";
            // The same creature is exported twice, differing only in the last argument; the new
            // world screen must list the first file and hide the second.
            game.world.ExportCreature(specimen, source, 1);
            game.world.ExportCreature(engineered, source, 0);
            ValueSpinner mutation = Get<ValueSpinner>("MutationRateMenu"), count = Get<ValueSpinner>("NewWorldCreatureCountMenu");
            ComboBox reproduction = Get<ComboBox>("ReproductionModeMenu"), food = Get<ComboBox>("DynamicFoodEfficiencyMenu"), creatures = Get<ComboBox>("NewWorldCreaturesMenu");
            // These controls outlive this test and screen (the paused options test reads the same
            // mutation and cap spinners), so their values are captured for the finally block.
            float oldMutation = mutation.Value, oldCount = count.Value;
            int oldReproduction = reproduction.SelectedIndex, oldCap = ProfileOptions.creatureTotalCap, oldCreatures = creatures.SelectedIndex, oldStarting = game.world.startingCreatureCount;
            WorldCreaturesOption oldOption = game.world.creaturesOption;
            string oldFood = food.SelectedItem;
            try
            {
                ToMainMenu();
                Press("MainMenuNewWorldButton");
                // Only specimens are offered to start from.
                ComboBox exports = Get<ComboBox>("NewWorldExportMenu");
                Assert.Contains("ViewTestsSpecimen", exports.OptionList);
                Assert.DoesNotContain("ViewTestsEngineered", exports.OptionList);
                exports.SelectedItem = "ViewTestsSpecimen";
                // The index is taken from the enum's numeric value, so the combo box's option
                // order must match WorldCreaturesOption.
                creatures.SelectedIndex = (int)WorldCreaturesOption.Initialise_From_Export;
                count.Value = 7;
                Get<ValueSpinner>("NewWorldSeedMenu").Value = 4321;
                Get<ValueSpinner>("creatureCapMenu").Value = 321;
                mutation.Value = 2.5f;
                // One minus the old index swaps 0 and 1, so the asserted mode always differs from
                // the starting one as long as the old index is 0 or 1.
                reproduction.SelectedIndex = 1 - oldReproduction;
                // Swaps Yes and No; any other starting text also leads to Yes.
                food.SelectedItem = oldFood == "Yes" ? "No" : "Yes";
                Press("NewWorldGoButton");
                // Go first shows the loading view; one more frame builds the world and switches to
                // the game.
                Assert.Same(View("Loading"), UIManager.ActiveUIView);
                game.Frames(1);

                Assert.Equal(GameStateMode.Game, game.GameState);
                Assert.Same(View("Compact"), UIManager.ActiveUIView);
                Assert.Equal(4321, game.worldSeed);
                // An empty load path shows the world was generated rather than read from a save.
                Assert.Equal("", game.loadGameFilePath);
                Assert.Equal(2.5f, WorldOptions.globalMutationRate);
                Assert.Equal(1 - oldReproduction, WorldOptions.ReproductionMode);
                Assert.Equal(oldFood != "Yes", WorldOptions.DynamicFoodEfficiency);
                Assert.Equal(321, ProfileOptions.creatureTotalCap);
                // The count spinner's 7 sets how many creatures are made, and the first species
                // must carry the exported creature's species name, compared as text.
                Assert.Equal(7, game.world.creatureList.Count());
                Assert.Equal(source.species.Name.ToString(), game.world.speciesList[0].Name.ToString());
            }
            finally
            {
                mutation.Value = oldMutation;
                reproduction.SelectedIndex = oldReproduction;
                food.SelectedItem = oldFood;
                ProfileOptions.creatureTotalCap = oldCap;
                count.Value = oldCount;
                creatures.SelectedIndex = oldCreatures;
                // The shared world keeps the starting count and creature option after this test,
                // so both are put back along with the controls.
                game.world.startingCreatureCount = oldStarting;
                game.world.creaturesOption = oldOption;
                // Removes the text and thumbnail files both exports produced; File.Delete does
                // nothing for a file that is absent.
                foreach (string file in new[] { specimen + ".txt", engineered + ".txt", specimen + "_Thumb.png", engineered + "_Thumb.png" })
                    File.Delete(file);
            }
        }

        [Fact]
        public void OptionsSaveWritesTheChangedSettingToTheProfileAndBackDropsIt()
        {
            // The whole profile text is kept so the finally block can write it back unchanged.
            string path = game.gameOptionsFilepath, profile = File.ReadAllText(path);
            int trees = ProfileOptions.MaximumNumberOfTrees;
            ValueSpinner spinner = Get<ValueSpinner>("OptionsMaxNumTrees");
            try
            {
                ToMainMenu();
                Press("MainMenuOptionsButton");
                // A change well away from the current value (plus 1000) makes a discarded or saved
                // edit easy to tell apart.
                spinner.Value = trees + 1000;
                Press("OptionsBackButton");
                // Back must throw the unsaved edit away, returning the spinner to the profile
                // value and leaving the file as it was.
                Assert.Equal(trees, (int)spinner.Value);
                Assert.Equal(profile, File.ReadAllText(path));

                Press("MainMenuOptionsButton");
                spinner.Value = trees + 1000;
                Press("OptionsSaveButton");
                Assert.Equal(GameStateMode.MainMenu, game.GameState);
                Assert.Equal(trees + 1000, ProfileOptions.MaximumNumberOfTrees);
                // The saved tree maximum is expected as a plain number on the file's fifteenth
                // line, index 14.
                Assert.Equal((trees + 1000).ToString(), File.ReadAllLines(path)[14]);
            }
            finally
            {
                // Rewrites the original file, reloads it into ProfileOptions, then pushes the
                // values into the option controls, so the spinner and the setting match the file
                // again; the out value is not checked.
                File.WriteAllText(path, profile);
                IControlBoundSetting bad;
                ProfileOptions.LoadSettingsFromFile(path, out bad);
                ProfileOptions.PushSettingsToControls();
            }
        }

        [Fact]
        public void AnOptionsDropDownPickOpensNoDropDownUnderItAndTheNextClickChangesOnlyWhatItIsOn()
        {
            ComboBox resolution = Get<ComboBox>("OptionsResolution"), vSync = Get<ComboBox>("OptionsVSync");
            ValueSpinner terrain = Get<ValueSpinner>("OptionsTerrainLODLevel");
            // Used here as the pixel height of one list row; four of them reach the fourth entry
            // below the closed box.
            int line = TestGame.Line;
            try
            {
                ToMainMenu();
                Press("MainMenuOptionsButton");
                // The later assertion expects index 0 for this entry, so a stray click that
                // changed VSync would show there.
                vSync.SelectedItem = "Yes";
                float detail = terrain.Value;

                // The fourth row of the open list lies over VSync's box.
                Vector2 box = resolution.ToScreenPosition + new Vector2(10, line / 2);
                ClickAt(box);
                // Four rows below the first click is the list's fourth entry, index 3; this click
                // must pick it rather than reach VSync's box beneath.
                ClickAt(box + new Vector2(0, line * 4));
                // One further frame so both lists have had an update with the mouse released
                // before their state is read.
                game.Frames(1);
                Assert.Equal(3, resolution.SelectedIndex);
                Assert.False(resolution.CurrentlySelectingSomething || vSync.CurrentlySelectingSomething);

                // Terrain Detail's up arrow, under where VSync's list would be.
                Vector2 arrow = terrain.ToScreenPosition + new Vector2((int)(terrain.width * Game1.screenWidth) + line / 4, line / 4);
                ClickAt(arrow);
                // One press on the arrow adds 0.5, and VSync must still show its first entry,
                // since its closed box did not take the click.
                Assert.Equal(detail + 0.5f, terrain.Value);
                Assert.Equal(0, vSync.SelectedIndex);

                // A text that is not an option leaves the pick.
                resolution.SelectedItem = "1 x 1";
                Assert.Equal(3, resolution.SelectedIndex);
            }
            finally
            {
                // Runs whether or not the asserts passed, so the options screen is always left for
                // the main menu.
                Press("OptionsBackButton");
            }
        }

        [Fact]
        public void PausedButtonsResumeOpenTheirViewsAndQuitToTheMenu()
        {
            InGame();
            Pause();
            Press("PausedResumeButton");
            Assert.Equal(GameStateMode.Game, game.GameState);
            Assert.Same(View("Compact"), UIManager.ActiveUIView);

            Pause();
            // Each tuple holds the paused button, the view it opens and the button that returns;
            // the paused options view is left with the NewWorldBackButton key.
            foreach (var view in new[] { Tuple.Create("PausedSaveWorldButton", "SaveWorld", "SaveWorldBackButton"), Tuple.Create("PausedLoadWorldButton", "PLoadWorld", "LoadWorldBackButton"), Tuple.Create("PausedOptionsButton", "PausedOptions", "NewWorldBackButton") })
            {
                Press(view.Item1);
                // These screens keep GameState at Paused; only the active view changes.
                Assert.Equal(GameStateMode.Paused, game.GameState);
                Assert.Same(View(view.Item2), UIManager.ActiveUIView);
                Press(view.Item3);
                Assert.Same(View("Paused"), UIManager.ActiveUIView);
            }
            // Import is not left through a back button here, so the paused view is restored
            // directly before quitting.
            Press("PausedImportButton");
            Assert.Same(View("Import"), UIManager.ActiveUIView);

            UIManager.ActiveUIView = View("Paused");
            Press("PausedQuitButton");
            Assert.Equal(GameStateMode.MainMenu, game.GameState);
            Assert.Same(View("MainMenu"), UIManager.ActiveUIView);
        }

        [Fact]
        public void PausedOptionsShowTheRunningWorldsOptionsAndAdjustAllButTheWorldsOwn()
        {
            ValueSpinner mutation = Get<ValueSpinner>("MutationRateMenu"), cap = Get<ValueSpinner>("creatureCapMenu");
            float oldMutation = mutation.Value, oldRate = WorldOptions.globalMutationRate, oldCapInput = cap.Value;
            int oldCap = ProfileOptions.creatureTotalCap;
            try
            {
                InGame();
                // Set before pausing, so the paused options must read the running world's rate
                // into the spinner rather than show a stale control value.
                WorldOptions.globalMutationRate = 1.75f;
                Pause();
                Press("PausedOptionsButton");
                Assert.Equal(1.75f, mutation.Value);
                mutation.Value = 3.25f;
                // The cap edit must not reach ProfileOptions from the paused screen, while the
                // mutation rate must.
                cap.Value = oldCap + 7;
                // From the paused options, Go puts the game back in the Game state with the new
                // rate applied.
                Press("NewWorldGoButton");
                Assert.Equal(GameStateMode.Game, game.GameState);
                Assert.Equal(3.25f, WorldOptions.globalMutationRate);
                Assert.Equal(oldCap, ProfileOptions.creatureTotalCap);
            }
            finally
            {
                mutation.Value = oldMutation;
                cap.Value = oldCapInput;
                WorldOptions.globalMutationRate = oldRate;
                ProfileOptions.creatureTotalCap = oldCap;
            }
        }

        [Fact]
        public void SaveWorldWritesTheNamedSaveWhichLoadWorldLoadsFromPauseAndFromTheMenu()
        {
            // The file the save screen is expected to write for the name typed below.
            string path = UI.saveGameDirectory + "\\ViewTests.sav";
            try
            {
                InGame();
                Pause();
                Press("PausedSaveWorldButton");
                Get<TextBox>("SaveWorldInputText").Text = "ViewTests";
                Press("SaveWorldSaveButton");
                Assert.True(File.Exists(path));
                Assert.Same(View("Paused"), UIManager.ActiveUIView);
                // Snapshot taken after saving; the first creature is then moved 50 units on X and
                // Z, so only a real load can make the snapshot match again.
                string saved = Creatures();
                game.world.creatureList.First()._position += new Vector3(50, 0, 50);

                // Both load routes read the same save: first from the main menu, then from pause
                // after returning to the game.
                foreach (bool fromMenu in new[] { true, false })
                {
                    if (fromMenu)
                    {
                        ToMainMenu();
                        Press("MainMenuLoadWorldButton");
                    }
                    else
                    {
                        InGame();
                        Pause();
                        Press("PausedLoadWorldButton");
                    }
                    // The save is chosen by clicking its row.
                    FileExplorer saves = Get<FileExplorer>("LoadWorldFileExplorer");
                    // Backslashes become forward slashes before the name is taken, so the file
                    // name is found whichever separator the path uses.
                    int row = saves.FilePaths.FindIndex(p => Path.GetFileNameWithoutExtension(p.Replace('\\', '/')) == "ViewTests");
                    // Four pixels in and 1.2% of the screen height down from the row's top-left
                    // corner, which lies inside the row.
                    ClickAt(saves.Controls[row].ToScreenPosition + new Vector2(4, 0.012f * Game1.screenHeight));
                    Assert.Equal(row, saves.SelectedIndex);
                    Press("LoadWorldLoadButton");
                    // Load only sets LoadingGame and records the chosen path; the world itself is
                    // loaded by a later frame.
                    Assert.Equal(GameStateMode.LoadingGame, game.GameState);
                    Assert.Equal(saves.FilePaths[row], game.loadGameFilePath);
                }
                // The last one is loaded.
                game.Frames(1);
                Assert.Equal(GameStateMode.Game, game.GameState);
                // Matching the snapshot shows the moved creature is back where it was saved.
                Assert.Equal(saved, Creatures());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CreatureAndSpeciesPanelsShowTheSelectionAndClose()
        {
            InGame();
            Creature creature = game.world.creatureList.First(c => c.isActive);
            game.SelectionMode = SelectionMode.Creature;
            game.selectedEntity = creature;
            UIManager.ActiveUIView = View("Creature");
            // Two frames let the view's update fill its labels and picture from the selected
            // creature before they are read.
            game.Frames(2);
            Assert.Equal(creature.species.Name + " (generation " + creature.generation + ")", Get<Label>("CreatureNameLabel").Text);
            Assert.StartsWith(creature.FiniteStateMachine.ToString(), Get<Label>("CreatureInfoLabel").Text);
            Assert.NotNull(Get<PictureBox>("CreatureEnergyGraphPictureBox").Image);
            // No extra frame is needed: the close click's own two frames switch back to the
            // compact view.
            ClickAt(Centre("CreatureCloseButton"));
            Assert.Same(View("Compact"), UIManager.ActiveUIView);

            Species species = creature.species;
            game.SelectionMode = SelectionMode.Species;
            game.selectedSpecies = species;
            UIManager.ActiveUIView = View("Species");
            game.Frames(2);
            Assert.Equal(species.Name.ToString(), Get<Label>("SpeciesNameLabel").Text);
            Assert.StartsWith("Population: " + species.creatures.Count, Get<Label>("SpeciesInfoLabel").Text);
            Assert.NotNull(Get<PictureBox>("SpeciesHistoryPictureBox").Image);
            ClickAt(Centre("SpeciesCloseButton"));
            Assert.Same(View("Compact"), UIManager.ActiveUIView);
            // Selection mode is put back to Creature, the mode set at the start of this test.
            game.SelectionMode = SelectionMode.Creature;
        }

        [Fact]
        public void UltraTimeButtonEntersAndLeavesUltraTime()
        {
            InGame();
            // The same button toggles: the first press turns ultra time on with its own view, and
            // the second returns to the compact view.
            Press("UltraTimeButton");
            Assert.True(game.ultraTime);
            Assert.Same(View("UltraTime"), UIManager.ActiveUIView);
            Press("UltraTimeButton");
            Assert.False(game.ultraTime);
            Assert.Same(View("Compact"), UIManager.ActiveUIView);
        }

        // A control's area on screen, hidden or not, for the controls the views place themselves;
        // null for the backgrounds (pictures straight in a view) and for controls placed by their
        // containers.
        static Rectangle? Area(Control control)
        {
            Vector2 size;
            // One line of the generic font; spinners and closed combo boxes are taken to be this
            // tall.
            int line = (int)UIManager.genericSpriteFont.MeasureString("A").Y;
            if (control is Button)
                size = Pixels(((Button)control).Size, ((Button)control).SizeFormat);
            else if (control is Label)
                size = ((Label)control).Font.MeasureString(((Label)control).Text);
            else if (control is ValueSpinner)
                size = new Vector2(((ValueSpinner)control).width * Game1.screenWidth + line / 2, line);
            else if (control is ComboBox)
                size = new Vector2(((ComboBox)control).Size.X * Game1.screenWidth, line);
            else if (control is GroupBox)
                size = Pixels(((GroupBox)control).Size, ((GroupBox)control).SizeFormat);
            else if (control is PictureBox && control.Parent != null)
                size = Pixels(((PictureBox)control).Size, ((PictureBox)control).SizeFormat);
            else
                return null;
            // A zero or negative size, such as an empty label's, takes no area and so cannot
            // overlap anything.
            if (size.X <= 0 || size.Y <= 0)
                return null;
            // Position and size are truncated to whole pixels.
            return new Rectangle((int)control.ToScreenPosition.X, (int)control.ToScreenPosition.Y, (int)size.X, (int)size.Y);
        }

        static void CheckNoOverlap(string where, IList<Control> controls, List<string> overlaps)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                Rectangle? a = Area(controls[i]);
                // Each pair is compared once, with j starting after i; a control without an area
                // skips its inner loop.
                for (int j = i + 1; j < controls.Count && a != null; j++)
                {
                    Rectangle? b = Area(controls[j]);
                    // Strict comparisons on both axes, so rectangles that only share an edge do
                    // not count: (0,0,10,10) and (10,0,10,10) pass.
                    if (b != null && a.Value.X < b.Value.X + b.Value.Width && b.Value.X < a.Value.X + a.Value.Width && a.Value.Y < b.Value.Y + b.Value.Height && b.Value.Y < a.Value.Y + a.Value.Height)
                        overlaps.Add(where + ": " + Name(controls[i]) + " / " + Name(controls[j]));
                }
                // An exact type match, so only plain GroupBoxes are descended into; their children
                // are compared among themselves, not with the group's siblings.
                if (controls[i].GetType() == typeof(GroupBox))
                    CheckNoOverlap(where, ((GroupBox)controls[i]).Controls, overlaps);
            }
        }

        static string Name(Control control)
        {
            // Reverse lookup by reference; a control without a key is named by its type and, for a
            // label, its text.
            string key = UI.ControlAccess.Where(pair => pair.Value == control).Select(pair => pair.Key).FirstOrDefault();
            return key ?? control.GetType().Name + " '" + (control is Label ? ((Label)control).Text : "") + "'";
        }

        [Fact]
        public void EveryViewIsBuiltAndNoTwoOfItsControlsOverlap()
        {
            // The number of views built is checked before any layout.
            Assert.Equal(23, UI.UIViews.Count);
            List<string> overlaps = new List<string>();
            // The in-game views are drawn over the HUD.
            string[] inGame = { "Compact", "Creature", "Species", "Ecosystem", "HighlightFilter", "Devices", "Rovers", "Nursery", "UltraTime" };
            foreach (var view in UI.UIViews)
                CheckNoOverlap(view.Key, (inGame.Contains(view.Key) ? UIManager.SharedGameUIView.Controls : new List<Control>()).Concat(view.Value.Controls).ToList(), overlaps);
            // All overlaps are collected before this single assert, so one failure lists every
            // clashing pair.
            Assert.Empty(overlaps);
        }
    }
}
