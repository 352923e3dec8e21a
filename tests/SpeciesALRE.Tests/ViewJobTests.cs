using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using Xunit;

namespace SpeciesALRE.Tests
{
    // The Rovers, Nursery, Import and Creature Editor views, as the running game runs them: the
    // mouse goes into Game1.gMouse and whole frames run, so the views' updates handle the clicks.
    [Collection("Game")]
    public class ViewJobTests : IDisposable
    {
        readonly TestGame game;
        readonly string creatures;
        static UIManager UI { get { return UIManager.CurrentInstance; } }

        public ViewJobTests(GameFixture fixture)
        {
            game = fixture.Game;
            creatures = UI.saveCreaturesDirectory;
        }

        public void Dispose()
        {
            Game1.gMouse.leftButtonDown = false;
            UI.saveCreaturesDirectory = creatures;
            foreach (string file in Directory.GetFiles(creatures, "ViewJobTests*"))
                File.Delete(file);
        }

        static T Get<T>(string key) where T : Control { return (T)UI.ControlAccess[key]; }

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Row i's control from one of the rover list's per-row lists.
        static T Row<T>(string list, int i) { return ((List<T>)Field(Get<RoverButtonList>("RoverButtonList"), list))[i]; }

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
        void Press(Button button)
        {
            Vector2 size = button.SizeFormat == Vector2Format.Absolute ? button.Size : button.Size * new Vector2(Game1.screenWidth, Game1.screenHeight);
            ClickAt(button.ToScreenPosition + size / 2);
            game.Frames(1);
        }

        void Press(string key) { Press(Get<Button>(key)); }

        void NewWorld(int seed)
        {
            game.LoadWorld(seed, WorldCreaturesOption.Initialise_Random, 6);
            UIManager.ActiveUIView = UI.UIViews["Compact"];
            game.SelectionMode = SelectionMode.Creature;
        }

        // The creature exported as a specimen with the Export button.
        void Export(Creature creature, string name)
        {
            game.selectedEntity = creature;
            game.Frames(1);
            Press("ExportCreatureButton");
            Get<TextBox>("ExportInputText").Text = name;
            Press("ExportNewSaveButton");
        }

        // A target chosen with the button: the file's row clicked in the import view, then IMPORT.
        // IMPORT is shown even after a synthetic genome in the paused import hid it (it used to
        // stay hidden).
        void ChooseTarget(string button, string name)
        {
            Get<Button>("ImportLoadButton").Visible = false;
            Press(button);
            Assert.Same(UI.UIViews["Import"], UIManager.ActiveUIView);
            Assert.True(Get<Button>("ImportLoadButton").Visible);
            FileExplorer files = Get<FileExplorer>("ImportFileExplorer");
            int row = files.FilePaths.FindIndex(p => Path.GetFileNameWithoutExtension(p.Replace('\\', '/')) == name);
            ClickAt(files.Controls[row].ToScreenPosition + new Vector2(4, 0.012f * Game1.screenHeight));
            Press("ImportLoadButton");
        }

        static string Genes(IEnumerable<float> genes) { return string.Join(" ", genes.Select(g => g.ToString(CultureInfo.InvariantCulture))); }

        [Fact]
        public void RoversAddedInTheirViewTakeTheirRowsAIKillTheChosenCreatureAreDrivenAndDeleted()
        {
            NewWorld(21);
            World.World world = game.world;
            GameCamera camera = world.cCamera;
            Creature chosen = world.creatureList.First(c => c.isActive);
            Export(chosen, "ViewJobTestsRover");
            string exportedSpecies = chosen.species.Name.ToString();

            // The first row set to "kill creatures with a low genetic distance to the target"
            // before Add, so the rover starts with it.
            Press("RoverButton");
            Assert.Same(UI.UIViews["Rovers"], UIManager.ActiveUIView);
            Row<ComboBox>("targetTypeDropDowns", 0).SelectedIndex = 0;
            Row<ComboBox>("creatureActionDropDowns", 0).SelectedIndex = 1;
            Row<ComboBox>("highLowDropdowns", 0).SelectedIndex = 1;
            Row<ComboBox>("FilterCategoryDropdowns", 0).SelectedIndex = 1;
            Button add = (Button)Field(Get<RoverButtonList>("RoverButtonList"), "AddRoverButton");
            Press(add);
            Rover first = Assert.Single(world.roverList);
            Assert.Same(first.AI.TargetPrioritiser, first.AI.Prioritiser);
            Assert.Equal(TargetMode.Low, first.AI.Prioritiser.HighLowTargetMode);
            Assert.Equal(RoverTaskType.Kill, first.AI.ArtificialSelectionMode);

            ChooseTarget("roverTargetButton0", "ViewJobTestsRover");
            Assert.Same(UI.UIViews["Rovers"], UIManager.ActiveUIView);
            Assert.Equal(Genes(chosen.GeneticValues), Genes(first.AI.TargetPrioritiser.TargetGenome.GeneticValues));
            Assert.Equal(exportedSpecies, Get<Button>("roverTargetButton0").Text);

            // Set down where the rover lands, the creature nearest the target (itself) is killed,
            // and no other.
            chosen._position = new Vector3(5500, 0, 5450);
            chosen.beingLifted = 1;
            for (int i = 0; i < 300 && chosen.FiniteStateMachine != CreatureFSM.Dead; i++)
                game.Frames(1);
            Assert.Equal(CreatureFSM.Dead, chosen.FiniteStateMachine);
            Assert.Equal(1, world.creatureList.Count(c => c.FiniteStateMachine == CreatureFSM.Dead));

            // A second rover set to "kill when the population is higher than 500", then "kill
            // creatures with high mass"; the first row turns to trees.
            Row<ComboBox>("targetTypeDropDowns", 1).SelectedIndex = 2;
            Row<ComboBox>("creatureActionDropDowns", 1).SelectedIndex = 1;
            Row<ComboBox>("higherLowerDropdowns", 1).SelectedIndex = 0;
            Row<ValueSpinner>("totalCreatureCountSpinners", 1).Value = 500;
            Press(add);
            Rover second = world.roverList[1];
            Assert.Same(second.AI.PopulationControlPrioritiser, second.AI.Prioritiser);
            Assert.Equal(500, second.AI.PopulationControlPrioritiser.TargetPopulation);
            Assert.Equal(TargetMode.High, second.AI.Prioritiser.HighLowTargetMode);
            Row<ComboBox>("targetTypeDropDowns", 1).SelectedIndex = 0;
            Row<ComboBox>("FilterCategoryDropdowns", 1).SelectedIndex = 0;
            Row<ComboBox>("FilterStatisticDropdowns", 1).SelectedItem = "mass";
            Row<ComboBox>("targetTypeDropDowns", 0).SelectedIndex = 1;
            Row<ComboBox>("FilterTreeStatisticDropdowns", 0).SelectedIndex = 1;
            game.Frames(1);
            Assert.Same(second.AI.StatPrioritiser, second.AI.Prioritiser);
            Assert.Equal("mass", second.AI.StatPrioritiser.TargetStatistic);
            Assert.Equal(RoverTaskType.Kill, second.AI.ArtificialSelectionMode);
            Assert.Same(first.AI.TreeStatPrioritiser, first.AI.Prioritiser);
            Assert.Equal((TreeStat)1, first.AI.TreeStatPrioritiser.TreeStat);

            // The second row's Drive chases the second rover (it used to chase the first).
            Press(Row<Button>("DriveButtons", 1));
            Assert.Equal(CameraType.RoverChase, camera.cameraType);
            Assert.Equal(1, game.selectedRoverIndex);
            Vector3 chased = second.Chassis.position;
            Assert.NotEqual(first.Chassis.position, chased);
            game.Frames(1);
            Assert.Equal(chased + Vector3.Up * 55, camera.orbitTarget);

            // The other rover deleted: the second moves up to the first row, which takes its
            // settings, and is still the one chased (the row used to write the deleted rover's
            // settings into it, and the chase to go past the list's end).
            Press(Row<Button>("DeleteButtons", 0));
            Assert.Same(second, Assert.Single(world.roverList));
            game.Frames(2);
            Assert.Equal(CameraType.RoverChase, camera.cameraType);
            Assert.Equal(0, game.selectedRoverIndex);
            Assert.Same(second.AI.StatPrioritiser, second.AI.Prioritiser);
            Assert.Equal("mass", second.AI.StatPrioritiser.TargetStatistic);
            Press(Row<Button>("DeleteButtons", 0));
            Assert.Empty(world.roverList);
            game.Frames(1);
            Assert.Equal(CameraType.RTS, camera.cameraType);

            // With a rover for every row, Add adds one more, which has no row (it used to index
            // past the rows).
            int rows = ((List<Button>)Field(Get<RoverButtonList>("RoverButtonList"), "buttons")).Count;
            for (int i = 0; i <= rows; i++)
                Press(add);
            Assert.Equal(rows + 1, world.roverList.Count);
        }

        [Fact]
        public void TheNurseryKeepsItsRadiationTakesAnImportedOrEditedTargetAndMeasuresItsCreatures()
        {
            NewWorld(23);
            World.World world = game.world;
            Nursery nursery = world.Nursery;
            Creature chosen = world.creatureList.First(c => c.isActive);
            Export(chosen, "ViewJobTestsNursery");

            // Opening the view leaves the radiation at the background rate (the spinner, which
            // started at 0, used to be copied into the nursery).
            Press("NurseryButton");
            Assert.Equal(WorldOptions.globalMutationRate, nursery.AppliedRadiation);
            Get<ValueSpinner>("NurseryRadiationSpinner").Value = 3 * WorldOptions.globalMutationRate;
            game.Frames(1);
            Assert.Equal(3 * WorldOptions.globalMutationRate, nursery.AppliedRadiation);
            Assert.Equal("(3x background)", Get<Label>("NurseryRadiationLabel").Text);

            // An imported target; the frames after it used to throw in the nurse bots' task queue.
            ChooseTarget("NurserySelectTargetButton", "ViewJobTestsNursery");
            game.Frames(2);
            Assert.Equal(GameStateMode.Game, game.GameState);
            Assert.Equal(Genes(chosen.GeneticValues), Genes(nursery.TargetGenome.GeneticValues));
            Assert.True(nursery.TargetCreatureIsActive);

            // Creatures carried in are counted, and the bar has the target's own creature nearest.
            List<Creature> three = world.creatureList.Where(c => c.isActive && c != chosen).Take(2).ToList();
            three.Add(chosen);
            for (int i = 0; i < 3; i++)
            {
                three[i]._position = nursery._position + new Vector3(100 * i - 100, 0, 0);
                three[i].beingLifted = 1;
                nursery.AddCreature(three[i], null);
            }
            Press("NurseryButton");
            Assert.Equal("3 creatures in Nursery.", Get<Label>("NurseryCountLabel").Text);
            Assert.False(Get<Label>("NurseryTutorialLabel").Visible);
            List<float> distances = (List<float>)Field(Get<NurseryGeneticDistanceBar>("NurseryGeneticDistanceBar"), "currentDistances");
            Assert.Equal(3, distances.Count);
            Assert.Equal(distances.Min(), distances[nursery.Creatures.IndexOf(chosen)]);
            Assert.True(distances.Max() > distances.Min());

            // Edit Target: the editor shows the gene pressures; one unticked, CREATE gives the
            // bots the edited target and the pressures.
            Press("NurseryEditTargetButton");
            Assert.Same(UI.UIViews["Editor"], UIManager.ActiveUIView);
            game.Frames(1);
            Assert.Equal(Genes(nursery.TargetGenome.GeneticValues), Genes(game.creatureEditorGenome.GeneticValues));
            Assert.All(UI.CreatureEditorGeneLabels, g => Assert.True(g.CheckboxVisible));
            UI.CreatureEditorGeneLabels[0].Checked = false;
            Press("EditorCreateButton");
            Assert.Same(game.creatureEditorGenome, nursery.TargetGenome);
            Assert.False(UI.ActiveGenePressures[0]);
            Assert.True(UI.ActiveGenePressures[1]);
            Assert.All(nursery.NurseBots, bot => Assert.Same(UI.ActiveGenePressures, bot.AI.ActiveGenePressures));
        }

        [Fact]
        public void TheEditorRebuildsTheFeatureGenesAsTheirNumberChangesAndCreatesAndExportsTheCreature()
        {
            NewWorld(24);
            Creature chosen = game.world.creatureList.First(c => c.isActive);
            game.selectedEntity = chosen;
            game.Frames(1);
            Press("CreatureEditorButton");
            Assert.Same(UI.UIViews["Editor"], UIManager.ActiveUIView);
            game.Frames(1);
            Assert.Equal(Genes(chosen.GeneticValues), Genes(game.creatureEditorGenome.GeneticValues));

            // The spinner for the number of facial features, in its list opened with a click (the
            // others folded, so it is in view).
            int gene = game.blankCreature.Genome.NumberOfFeatures.GetGeneticValues()[0].GeneIndex;
            GeneValueSpinner features = UI.CreatureEditorGeneLabels.First(g => g.GeneIndex == gene);
            foreach (Control list in Get<CollapsableLabelListCollection>("EditorGeneCollection").Controls)
                if (list is CollapsableGroupBox) ((CollapsableGroupBox)list).Collapsed = true;
            game.Frames(1);
            ClickAt(features.Parent.ToScreenPosition + new Vector2(10, 5));
            Control featureList = UI.ControlAccess["FacialFeatureList"];
            int line = TestGame.Line;
            Func<int> count = () => game.editableCreature.Genome.NumberOfFeatures.NumberOfFeatures;

            // Its arrows, up to the most features and down to none: the preview follows each step,
            // and each rebuild replaces the feature genes' spinners (they used to pile up).
            Action<int> step = direction =>
            {
                int before = count();
                ClickAt(features.ToScreenPosition + new Vector2(line + 5 + (int)(0.045f * Game1.screenWidth), direction > 0 ? 3 : line - 3));
                game.Frames(1);
                Assert.Equal(before + direction, count());
                Assert.Equal(4 * count(), UI.CreatureEditorGeneLabels.Count(g => g.Parent == featureList));
            };
            while (count() < 4)
                step(1);
            while (count() > 0)
                step(-1);
            step(1);
            Assert.True(UI.CreatureEditorGeneLabels.Count <= UI.ActiveGenePressures.Length);

            // CREATE exports the edited genome as an engineered one.
            Press("EditorCreateButton");
            Assert.Same(UI.UIViews["Export"], UIManager.ActiveUIView);
            Get<TextBox>("ExportInputText").Text = "ViewJobTestsEdited";
            Press("ExportNewSaveButton");
            string path = UI.saveCreaturesDirectory + "\\ViewJobTestsEdited.txt";
            Assert.Equal(0, UI.ExtractExportedCreatureStatsFromFile(path));
            Assert.Equal(Genes(game.creatureEditorGenome.GeneticValues), Genes(game.world.ImportCreature(path).GeneticValues));

            // The nursery's Edit Target after those rebuilds (it used to index past the pressures).
            Press("NurseryButton");
            Press("NurseryEditTargetButton");
            Assert.Same(UI.UIViews["Editor"], UIManager.ActiveUIView);
            game.Frames(1);
        }

        [Fact]
        public void TheImportViewFromTheNurseryOrARoverWithNoFileOrAfterDeletingTheLastDoesNothing()
        {
            NewWorld(25);
            World.World world = game.world;
            string empty = Path.Combine(Path.GetTempPath(), "ViewJobTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(empty);
            try
            {
                UI.saveCreaturesDirectory = empty;
                List<float> target = world.Nursery.TargetGenome.GeneticValues.ToList();
                Press("NurseryButton");
                Press("NurserySelectTargetButton");
                // Shown, as a genome listed before leaves it.
                Get<Button>("ImportLoadButton").Visible = true;
                Press("ImportLoadButton");
                Press("ImportDeleteFileButton");
                Assert.Same(UI.UIViews["Import"], UIManager.ActiveUIView);
                Assert.Equal(Genes(target), Genes(world.Nursery.TargetGenome.GeneticValues));

                // The only file deleted; a file exported later is listed and chosen as usual.
                Creature chosen = world.creatureList.First(c => c.isActive);
                world.ExportCreature(empty + "\\One", chosen, 1);
                Press("ImportBackButton");
                Press("NurseryButton");
                Press("NurserySelectTargetButton");
                Press("ImportDeleteFileButton");
                Assert.Empty(Directory.GetFiles(empty));
                world.ExportCreature(empty + "\\Two", chosen, 1);
                Press("ImportBackButton");
                Press("NurseryButton");
                Press("NurserySelectTargetButton");
                Press("ImportLoadButton");
                Assert.Equal(Genes(chosen.GeneticValues), Genes(world.Nursery.TargetGenome.GeneticValues));
                File.Delete(empty + "\\Two.txt");

                // The later of two files chosen, then the other deleted outside the game: the list
                // opens again on the file left, and DELETE removes it (both used to index past the
                // list).
                world.ExportCreature(empty + "\\Three", chosen, 1);
                world.ExportCreature(empty + "\\Four", chosen, 1);
                Press("NurseryButton");
                Press("NurserySelectTargetButton");
                FileExplorer files = Get<FileExplorer>("ImportFileExplorer");
                ClickAt(files.Controls[1].ToScreenPosition + new Vector2(4, 0.012f * Game1.screenHeight));
                Press("ImportBackButton");
                File.Delete(files.FilePaths[0]);
                Press("NurseryButton");
                Press("NurserySelectTargetButton");
                Press("ImportDeleteFileButton");
                Assert.Empty(Directory.GetFiles(empty, "*.txt"));
                Press("ImportBackButton");

                // A rover's target chosen from an empty list.
                Press("RoverButton");
                Press((Button)Field(Get<RoverButtonList>("RoverButtonList"), "AddRoverButton"));
                Row<ComboBox>("targetTypeDropDowns", 0).SelectedIndex = 0;
                Row<ComboBox>("FilterCategoryDropdowns", 0).SelectedIndex = 1;
                game.Frames(1);
                Press("roverTargetButton0");
                Get<Button>("ImportLoadButton").Visible = true;
                Press("ImportLoadButton");
                Press("ImportDeleteFileButton");
                Assert.Same(UI.UIViews["Import"], UIManager.ActiveUIView);
                Assert.Null(world.roverList[0].AI.TargetPrioritiser.TargetGenome);
                Press("ImportBackButton");
                Assert.Same(UI.UIViews["Rovers"], UIManager.ActiveUIView);
            }
            finally
            {
                Directory.Delete(empty, true);
            }
        }
    }
}
