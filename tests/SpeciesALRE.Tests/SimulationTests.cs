using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.UI;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;
using GameWorld = SpeciesALRE.World.World;

namespace SpeciesALRE.Tests
{
    // The simulation and its clock as the running game drives them: whole frames of Game1.Update
    // and Draw, the mouse in Game1.gMouse and the keys in Game1's keyboard listener.
    [Collection("Game")]
    public class SimulationTests : IDisposable
    {
        readonly TestGame game;
        readonly bool oldRestart = ProfileOptions.RestartOnMassExtinction;

        static UIManager UI { get { return UIManager.CurrentInstance; } }

        // As the options screen sets it: its menu, then the setting takes the menu's choice.
        static void SetRestart(bool restart)
        {
            ((ComboBox)UI.ControlAccess["OptionsRestartOnMassExtinction"]).SelectedItem = ProfileOptions.YesNoFomBool(restart);
            ProfileOptions.AllSettings[ProfileOptionsEnum.RestartOnMassExtinction].PullFromControl();
        }

        public SimulationTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        public void Dispose()
        {
            SetRestart(oldRestart);
            game.Keyboard.Update(new KeyboardState());
            game.Keyboard.Update(new KeyboardState());
            game.ultraTime = false;
            Game1.gMouse.leftButtonDown = false;
        }

        // The mouse goes down over the control for one frame (Draw lets it go again) and rests
        // there for two more, so a button reads Down and then is released.
        void Click(string key)
        {
            Button button = (Button)UI.ControlAccess[key];
            Game1.gMouse.mousePositionX = (int)button.ToScreenPosition.X + 16;
            Game1.gMouse.mousePositionY = (int)button.ToScreenPosition.Y + 16;
            Game1.gMouse.leftButtonDown = true;
            game.Frames(1);
            game.Frames(2);
        }

        // Frames until the test holds, at most the given number.
        void RunUntil(Func<bool> done, int most)
        {
            for (int i = 0; i < most && !done(); i++)
                game.Frames(1);
        }

        // How far the simulation clock moves in six frames (a tenth of a second of game time).
        float ClockOverSixFrames(GameWorld world)
        {
            float start = world.totalSimulationTime;
            game.Frames(6);
            return world.totalSimulationTime - start;
        }

        // Past its lifespan, where the metabolism of age drains its health; the older, the faster,
        // and what it drains beyond the health comes off the body left behind.
        static void MakeOld(Creature creature, float lifespans)
        {
            creature.Specimen.age.Initialise(creature.Phenotype.LifeSpan * lifespans);
        }

        // The species list is checked (speciation, fossils, extinction) in 0.2 s of every 2 s.
        const int SpeciesCheckFrames = 130;

        // Runs on until a check has just ended, so the next one is almost 2 s away.
        void AfterSpeciesCheck()
        {
            RunUntil(() => (game.totalRealSeconds + 0.5f) / 2f % 1f > 0.1f && (game.totalRealSeconds + 0.5f) / 2f % 1f < 0.2f, SpeciesCheckFrames);
        }

        [Fact]
        public void SpeedButtonsKeysAndUltraTimeRunTheClockAndANewWorldStartsAtNormalSpeed()
        {
            GameWorld world = game.LoadWorld(3, WorldCreaturesOption.Initialise_Random, 3);
            Assert.Equal(1f, world.gameSpeedMultiplier);
            Label label = (Label)UI.ControlAccess["TimeAccelLabel"];

            string[] buttons = { "TimeAccelWarpButton", "TimeAccelPauseButton", "TimeAccelFFWButton", "TimeAccelPlayButton" };
            float[] buttonSpeeds = { 10, 0, 3, 1 };
            for (int i = 0; i < buttons.Length; i++)
            {
                Click(buttons[i]);
                Assert.Equal(buttonSpeeds[i], world.gameSpeedMultiplier);
                Assert.Equal("x" + buttonSpeeds[i], label.Text);
                Assert.Equal(buttonSpeeds[i] * 0.1f, ClockOverSixFrames(world), 3);
            }

            Keys[] keys = { Keys.D3, Keys.D0, Keys.D2, Keys.D1, Keys.OemTilde, Keys.D1 };
            float[] keySpeeds = { 10, 0, 3, 1, 0, 1 };
            for (int i = 0; i < keys.Length; i++)
            {
                game.Press(keys[i]);
                Assert.Equal(keySpeeds[i], world.gameSpeedMultiplier);
            }

            // Ultra time: the simulation runs on behind a view of its own, until toggled off or
            // paused.
            Creature creature = world.creatureList.First();
            float age = creature.Specimen.age.Value;
            Click("UltraTimeButton");
            Assert.True(game.ultraTime);
            Assert.Same(UI.UIViews["UltraTime"], UIManager.ActiveUIView);
            Assert.Equal(0.1f, ClockOverSixFrames(world), 3);
            Assert.True(creature.Specimen.age.Value > age);
            Assert.EndsWith("x" + world.speciesList.Count + "\r\n\r\n\r\nx" + world.creatureList.liveCreatures, ((Label)UI.ControlAccess["UltraTimeWorldSidebarLabel"]).Text);
            Click("UltraTimeButton");
            Assert.False(game.ultraTime);
            Assert.Same(UI.UIViews["Compact"], UIManager.ActiveUIView);
            Click("UltraTimeButton");
            game.Press(Keys.Escape);
            Assert.Equal(GameStateMode.Paused, game.GameState);
            Assert.False(game.ultraTime);
            game.Press(Keys.Escape);
            Assert.Equal(GameStateMode.Game, game.GameState);
            Assert.Same(UI.UIViews["Compact"], UIManager.ActiveUIView);

            // The row keeps pressing the button of the current speed; that must not undo a speed
            // set elsewhere, as the x1 a new world starts at.
            game.Press(Keys.D0);
            game.Frames(3);
            world = game.LoadWorld(3, WorldCreaturesOption.Initialise_Random, 3);
            game.Frames(3);
            Assert.Equal(1f, world.gameSpeedMultiplier);
            Assert.Equal(0.1f, ClockOverSixFrames(world), 3);
        }

        [Fact]
        public void BirthsCarryMutatedGenomesAndDriftedYoungSplitOffIntoANewSpecies()
        {
            GameWorld world = game.LoadWorld(11, WorldCreaturesOption.Initialise_Blank_Slate, 4);
            Species founders = world.speciesList.Single();
            Creature[] mothers = world.creatureList.ToArray();
            foreach (Creature mother in mothers)
            {
                // A pregnancy that has come to term.
                mother.isPregnant = true;
                mother.Pregnancy.Initialise(mother.Pregnancy.Maximum, 0, mother.Pregnancy.Maximum);
            }

            game.Frames(2);

            Creature[] young = world.creatureList.Except(mothers).ToArray();
            Assert.Equal(4, young.Length);
            Assert.All(mothers, m => Assert.Equal(1, m.Specimen.childrenBirthed));
            Assert.All(mothers, m => Assert.False(m.isPregnant));
            foreach (Creature child in young)
            {
                Assert.Equal(1, child.generation);
                Assert.True(child.Specimen.isChild);
                Assert.Same(founders, child.species);
                Assert.False(child.GeneticValues.SequenceEqual(mothers[0].GeneticValues));
            }
            // The species' average holds one value for each gene.
            Assert.Equal(mothers[0].GeneticValues.Count, founders.globalAverage.Count);

            // At warp speed the creatures walk off and soon graze or browse; once the species list
            // is checked, the young that drifted further than the species range from the others
            // leave as a species descended from the founders' one.
            var start = world.creatureList.ToDictionary(c => c, c => c._position);
            Func<Creature, bool> fed = c => c.grassEnergyConsumed + c.treeEnergyConsumed > 0;
            game.Press(Keys.D3);
            RunUntil(() => world.speciesList.Count > 1 && world.creatureList.Any(fed), 2 * SpeciesCheckFrames);
            Assert.True(world.speciesList.Count > 1);
            Assert.All(world.speciesList.Where(x => x != founders), x => Assert.Same(founders, x.Parent));
            Assert.Contains(world.creatureList, c => fed(c));
            Assert.Contains(start, c => c.Key._position != c.Value);
        }

        [Fact]
        public void TheOldDieTheLastOfASpeciesLeavesAFossilAndWhenAllAreDeadTheGameIsOver()
        {
            SetRestart(false);
            GameWorld world = game.LoadWorld(5, WorldCreaturesOption.Initialise_Random, 2);
            Click("UltraTimeButton");
            // Random founders are too far apart for one species: the first check splits them.
            RunUntil(() => world.speciesList.Count == 2, SpeciesCheckFrames);
            Creature first = world.creatureList.First(), last = world.creatureList.Last();
            Assert.NotSame(first.species, last.species);
            // Moving to the new species is no death.
            Assert.Equal(0, world.speciesList.Sum(s => s.totalDeadCreatures));
            Species gone = first.species;

            // At x10 its body is gone before the next species check: it dies out between two.
            game.Press(Keys.D3);
            AfterSpeciesCheck();
            float[] genes = first.GeneticValues.ToArray();
            MakeOld(first, 10);
            RunUntil(() => !world.creatureList.Contains(first), SpeciesCheckFrames);
            Assert.DoesNotContain(first, world.creatureList);
            Assert.True(gone.isExtinct && gone.timeExtinction > 0);
            Assert.Contains(gone, world.speciesList.Extinct);
            Assert.DoesNotContain(gone, world.speciesList);
            Assert.Same(world.fossilList.Single(), gone.fossils.Single());
            Assert.Equal(1, gone.totalDeadCreatures);
            Assert.Equal(genes, gone.fossils.Single().Genome.GeneticValues);
            Assert.Equal(GameStateMode.Game, game.GameState);

            MakeOld(last, 2);
            RunUntil(() => game.GameState != GameStateMode.Game, SpeciesCheckFrames + 30);
            Assert.Equal(0, world.creatureList.liveCreatures);
            Assert.Equal(GameStateMode.Paused, game.GameState);
            Assert.Same(UI.UIViews["GameOver"], UIManager.ActiveUIView);
            Click("GameOverQuitButton");
            Assert.Equal(GameStateMode.MainMenu, game.GameState);
        }

        [Fact]
        public void GameOverResumesTheDeadWorldOrWithRestartOnMassExtinctionANewOneIsBuilt()
        {
            SetRestart(false);
            GameWorld world = game.LoadWorld(5, WorldCreaturesOption.Initialise_Random, 1);
            Creature only = world.creatureList.Single();
            Click("UltraTimeButton");
            // So old that nothing is left of its body well before the species list is checked.
            AfterSpeciesCheck();
            MakeOld(only, 10);
            RunUntil(() => game.GameState != GameStateMode.Game, SpeciesCheckFrames + 30);
            Assert.Empty(world.creatureList);
            Assert.Same(UI.UIViews["GameOver"], UIManager.ActiveUIView);
            Click("GameOverResumeButton");
            Assert.Equal(GameStateMode.Game, game.GameState);

            // Leaving the game over behind (a pause) lets the next check end the game again,
            // this time with a new world.
            SetRestart(true);
            game.Press(Keys.Escape);
            game.Press(Keys.Escape);
            RunUntil(() => game.GameState != GameStateMode.Game, SpeciesCheckFrames);
            Assert.Equal(GameStateMode.LoadingGame, game.GameState);
            game.Frames(2);
            Assert.Equal(GameStateMode.Game, game.GameState);
            Assert.Equal(1, world.creatureList.liveCreatures);
            Assert.DoesNotContain(only, world.creatureList);
            Assert.Empty(world.speciesList.Extinct);
        }
    }
}
