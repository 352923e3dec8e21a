using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using Xunit;

namespace SpeciesALRE.Tests
{
    // Selection, the panels, the camera and the screen keys as the running game joins them: the
    // mouse goes into Game1.gMouse and the keys into Game1's keyboard listener (which the form's
    // key events fill while it has the focus), and whole frames run, so Game1.Update runs the
    // game's update, its hotkeys and UIManager.Update, and Game1.Draw picks the creature under
    // the mouse and draws the controls.
    [Collection("Game")]
    public class SelectionTests : IDisposable
    {
        readonly TestGame game;
        static UIManager UI { get { return UIManager.CurrentInstance; } }
        GameCamera Camera { get { return game.world.cCamera; } }

        public SelectionTests(GameFixture fixture) { game = fixture.Game; }

        // The game runs on at normal speed, set as the 1 key sets it (the time buttons put back a
        // speed set elsewhere).
        public void Dispose()
        {
            Game1.gMouse.leftButtonDown = false;
            if (game.GameState == GameStateMode.Game)
                game.Press(Keys.D1);
            game.Keyboard.Update(new KeyboardState());
            game.highlightFilter.CurrentHighlightFilter = HighlightFilterType.Default;
            game.highlightFilter.CurrentHighlightStat = null;
        }

        static T Get<T>(string key) where T : Control { return (T)UI.ControlAccess[key]; }

        // A running world with live creatures, paused, in the compact view with the RTS camera and
        // nothing selected; a world another test left running does, unless a fresh one is asked
        // for, since building one takes seconds.
        void InGame(bool fresh = false)
        {
            if (fresh || game.world.terrain == null || game.world.creatureList.liveCreatures < 2)
            {
                game.LoadWorld(13, WorldCreaturesOption.Initialise_Random, 8);
            }
            game.GameState = GameStateMode.Game;
            UIManager.ActiveUIView = UI.UIViews["Compact"];
            game.SelectionMode = SelectionMode.Creature;
            game.selectedEntity = null;
            game.selectedSpecies = null;
            game.selectedFossil = null;
            Camera.cameraType = CameraType.RTS;
            MoveMouse(new Vector2(Game1.screenWidth / 2, Game1.screenHeight / 2));
            game.Press(Keys.D0);
        }

        static void MoveMouse(Vector2 point)
        {
            Game1.gMouse.mousePositionX = (int)point.X;
            Game1.gMouse.mousePositionY = (int)point.Y;
        }

        // The mouse goes down in one frame and up in the next, which leaves a button released.
        void ClickAt(Vector2 point)
        {
            MoveMouse(point);
            Game1.gMouse.leftButtonDown = true;
            game.Frames(1);
            Game1.gMouse.leftButtonDown = false;
            game.Frames(1);
        }

        // The listener is given the keys each frame, as Game1.Update gives it the form's keys.
        void Hold(int frames, params Keys[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                game.Keyboard.Update(new KeyboardState(keys));
                game.Frames(1);
            }
        }

        void Release()
        {
            Hold(1);
            game.Keyboard.Update(new KeyboardState());
        }

        Vector2 OnScreen(Vector3 point)
        {
            Vector3 screen = game.GraphicsDevice.Viewport.Project(point, Camera.ProjectionMatrix, Camera.ViewMatrix, Matrix.Identity);
            return new Vector2(screen.X, screen.Y);
        }

        Creature LiveCreature()
        {
            return game.world.creatureList.First(c => c.isActive && c.FiniteStateMachine != CreatureFSM.Dead);
        }

        // The RTS camera is brought over the creature, which is then clicked.
        void Select(Creature creature)
        {
            Camera.rtsTarget = creature._position;
            game.Frames(20);
            ClickAt(OnScreen(creature.BoundingSphere.Center));
        }

        [Fact]
        public void ClickingACreatureSelectsItAndItsSpeciesAndClickingTheGroundClearsIt()
        {
            InGame();
            Creature creature = LiveCreature();
            Select(creature);
            Assert.Same(creature, game.selectedEntity);
            Assert.Same(creature.species, game.selectedSpecies);
            Assert.Equal(game.world.speciesList.IndexOf(creature.species), game.selectedSpeciesIndex);

            // A point whose ray passes no creature, fence post or nursery.
            ISelectable[] entities = game.world.creatureList.Cast<ISelectable>().Concat(game.world.fenceList.Fences.SelectMany(f => f.Posts)).Concat(new ISelectable[] { game.world.Nursery }).ToArray();
            Vector2 ground = Enumerable.Range(0, 20).Select(i => new Vector2(300 + i * 20, 300)).First(p =>
                entities.All(e => TrianglePicker.CalculateCursorRay(game.GraphicsDevice.Viewport, Camera.ProjectionMatrix, Camera.ViewMatrix, p).Intersects(e.BoundingSphere) == null));
            ClickAt(ground);
            Assert.Null(game.selectedEntity);
        }

        [Fact]
        public void HotkeysChooseTheSelectionModeAndTabOpensItsPanelWithTheSelectionsStats()
        {
            InGame();
            Creature creature = LiveCreature();
            Select(creature);

            game.Press(Keys.C, Keys.Tab);
            Assert.Same(UI.UIViews["Creature"], UIManager.ActiveUIView);
            Assert.Equal(CameraType.Orbit, Camera.cameraType);
            Assert.Same(creature, UIManager.selectedCreature);
            Assert.StartsWith(creature.species.Name.ToString() + " (generation ", Get<Label>("CreatureNameLabel").Text);
            game.Press(Keys.Tab);
            Assert.Same(UI.UIViews["Compact"], UIManager.ActiveUIView);

            // The species panel shows the species' average creature.
            game.Press(Keys.X, Keys.Tab);
            Assert.Equal(SelectionMode.Species, game.SelectionMode);
            Assert.Same(UI.UIViews["Species"], UIManager.ActiveUIView);
            Assert.Equal(creature.species.Name.ToString(), Get<Label>("SpeciesNameLabel").Text);
            Assert.StartsWith("Population: " + creature.species.creatures.Count, Get<Label>("SpeciesInfoLabel").Text);
            Assert.Same(game.speciesAverageCreature, UIManager.selectedCreature);

            game.Press(Keys.Z, Keys.Tab);
            Assert.Equal(SelectionMode.Ecosystem, game.SelectionMode);
            Assert.Same(UI.UIViews["Ecosystem"], UIManager.ActiveUIView);
            game.Press(Keys.R);
            Assert.Same(UI.UIViews["Rovers"], UIManager.ActiveUIView);
            game.Press(Keys.N);
            Assert.Same(UI.UIViews["Nursery"], UIManager.ActiveUIView);
        }

        [Fact]
        public void HighlightFilterColoursCreaturesBySpeciesOrByAStatistic()
        {
            InGame(true);
            Button highlight = Get<Button>("HighlightButton");
            ClickAt(highlight.ToScreenPosition + highlight.Size * new Vector2(Game1.screenWidth, Game1.screenHeight) / 2);
            game.Frames(1);
            Assert.Same(UI.UIViews["HighlightFilter"], UIManager.ActiveUIView);

            // The menu opens under its box, one row per option.
            ComboBox menu = Get<ComboBox>("FilterStatisticMenu");
            Vector2 box = menu.ToScreenPosition;
            int row = menu.sizeHeight;
            Action<string> choose = option =>
            {
                ClickAt(box + new Vector2(20, row / 2));
                ClickAt(box + new Vector2(20, row * (Array.IndexOf(menu.OptionList, option) + 1) + row / 2));
                // The filter is set in the next update; a stat colours by the range of the update
                // before.
                game.Frames(3);
            };

            choose("Species");
            Assert.Equal(HighlightFilterType.Species, game.highlightFilter.CurrentHighlightFilter);
            foreach (Creature creature in game.world.creatureList.Where(c => c.isActive))
                Assert.Equal(creature.species.IDcolour, creature.highlightTint.FinalTint);

            // A statistic of which the first creature in the list has the most: against the range of
            // all the creatures' values (corpses too) the lowest is blue and the highest red.
            Creature[] all = game.world.creatureList.ToArray();
            Func<string, Creature, float> value = (stat, c) => c.GetStat(stat).GetValue(0x05);
            int rows = (int)(menu.Size.Y * Game1.screenHeight / row);
            string chosen = menu.OptionList.Take(rows).Skip(3).First(stat => all.Skip(1).All(c => value(stat, c) < value(stat, all[0])));
            choose(chosen);
            Assert.Equal(HighlightFilterType.StatBased, game.highlightFilter.CurrentHighlightFilter);
            Assert.Equal(chosen, game.highlightFilter.CurrentHighlightStat);
            Assert.Equal(all.Min(c => value(chosen, c)), game.highlightFilter.oldMinHighlight);
            Assert.Equal(value(chosen, all[0]), game.highlightFilter.oldMaxHighlight);
            Vector3 lowest = all.OrderBy(c => value(chosen, c)).First().highlightTint.FinalTint;
            Assert.True(lowest.Z > lowest.X);
            Assert.True(all[0].highlightTint.FinalTint.X > all[0].highlightTint.FinalTint.Z, chosen);

            // A statistic they all share colours them all green, the middle of the scale.
            string shared = menu.OptionList.Take(rows).Skip(3).First(stat => all.All(c => value(stat, c) == value(stat, all[0])));
            choose(shared);
            Assert.All(all, c => Assert.Equal(new Vector3(0, 1, 0), c.highlightTint.FinalTint));
        }

        [Fact]
        public void SatelliteMapSelectsTheCreatureUnderTheMouseAndMovesTheCamera()
        {
            InGame();
            game.Press(Keys.M);
            TabControl tabs = Get<TabControl>("ecosystemTabControl");
            Assert.Same(UI.UIViews["Ecosystem"], UIManager.ActiveUIView);
            Assert.True(tabs.TabPages[3].isActive && !tabs.TabPages[1].isActive);

            // The map is square, the world's width across its height in pixels.
            SatMap map = Get<SatMap>("SatMap");
            float scale = map.Size.Y * Game1.screenHeight / (game.world.terrain.TerrainWidth * game.world.terrainScale);
            Creature creature = LiveCreature();
            MoveMouse(map.ToScreenPosition + new Vector2(creature._position.X, creature._position.Z) * scale);
            game.Frames(1);
            Assert.Same(creature, game.selectedEntity);
            Assert.Same(creature.species, game.selectedSpecies);

            MoveMouse(map.ToScreenPosition + new Vector2(map.sizeWidth * 0.25f, map.sizeHeight * 0.75f));
            Game1.gMouse.leftButtonDown = true;
            game.Frames(1);
            Vector2 target = (new Vector2(Game1.gMouse.mousePositionX, Game1.gMouse.mousePositionY) - map.ToScreenPosition) / scale;
            Assert.InRange(Camera.rtsTarget.X, target.X - 1, target.X + 1);
            Assert.InRange(Camera.rtsTarget.Z, target.Y - 1, target.Y + 1);

            // Zoomed in a notch about the mouse, the ground under it stays under it (within two
            // pixels, as the zoom is kept in whole ones), and the camera stays on it (it used to go
            // elsewhere).
            Microsoft.Xna.Framework.Input.ButtonState up = Microsoft.Xna.Framework.Input.ButtonState.Released;
            Game1.gMouse.mouseState = (MouseState)Activator.CreateInstance(typeof(MouseState), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { Game1.gMouse.mousePositionX, Game1.gMouse.mousePositionY, up, up, up, Game1.gMouse.mouseState.ScrollWheelValue + 120 }, null);
            Game1.gMouse.leftButtonDown = true;
            game.Frames(1);
            Assert.True(map.ZoomPan.Width < Game1.screenWidth);
            Assert.InRange(Camera.rtsTarget.X, target.X - 2 / scale, target.X + 2 / scale);
            Assert.InRange(Camera.rtsTarget.Z, target.Y - 2 / scale, target.Y + 2 / scale);
        }

        [Fact]
        public void CladeDiagramSelectsTheSpeciesOrTheFossilUnderTheMouse()
        {
            InGame();
            game.Press(Keys.L);
            TabControl tabs = Get<TabControl>("ecosystemTabControl");
            Assert.Same(UI.UIViews["Ecosystem"], UIManager.ActiveUIView);
            Assert.True(tabs.TabPages[1].isActive && !tabs.TabPages[3].isActive);

            // One row per species, living or extinct, 10 pixels in from the edges; time runs from
            // the oldest species' origin to now (at least a second).
            CladeDiagram diagram = Get<CladeDiagram>("CladeDiagram");
            Species[] all = game.world.speciesList.Concat(game.world.speciesList.Extinct).Distinct().ToArray();
            float now = game.world.totalSimulationTime, first = all.Min(s => s.timeOrigin), last = Math.Max(now, first + 1);
            Func<int, float, Vector2> legPoint = (row, time) => diagram.ToScreenPosition + new Vector2(10 + (time - first) / (last - first) * (diagram.sizeWidth - 20),
                diagram.yOffset + 10 + (row + 0.5f) * (diagram.sizeHeight - 20) / all.Length);

            // The end of each row selects its species when it lives.
            Species[] selected = new Species[all.Length];
            for (int row = 0; row < all.Length; row++)
            {
                game.selectedSpecies = null;
                MoveMouse(legPoint(row, now) - new Vector2(2, 0));
                game.Frames(2);
                selected[row] = game.selectedSpecies;
            }
            Assert.Equal(game.world.speciesList.Where(s => !s.isExtinct).OrderBy(s => s.GetHashCode()), selected.Where(s => s != null).OrderBy(s => s.GetHashCode()));

            // A species' only fossil sits half way along its leg.
            int fossilRow = Array.FindIndex(selected, s => s != null && s.fossils.Count == 0);
            Species species = selected[fossilRow];
            Genome genome = new Genome(game.world.cData, game.world.sData);
            genome.CopyFrom(species.creatures[0].Genome, 0, game.world.cData);
            Fossil fossil = new Fossil(genome, species);
            species.fossils.Add(fossil);
            MoveMouse(legPoint(fossilRow, (species.timeOrigin + now) / 2));
            game.Frames(2);
            species.fossils.Remove(fossil);
            Assert.Same(fossil, game.selectedFossil);
            Assert.Same(species, game.selectedSpecies);
        }

        [Fact]
        public void CameraModesTurnWithVMoveWithTheKeysAndZoomWithTheWheel()
        {
            InGame();
            game.Press(Keys.V);
            Assert.Equal(CameraType.FPS, Camera.cameraType);
            Vector3 start = Camera._position;
            Hold(10, Keys.D);
            Release();
            Assert.True(Vector3.Dot(Camera._position - start, Camera.RotationMatrix.Right) > 1f);

            game.Press(Keys.V);
            Assert.Equal(CameraType.RTS, Camera.cameraType);
            float height = Camera.rtsTargetHeight;
            // One notch away from you, as the form's wheel event would leave the mouse.
            Microsoft.Xna.Framework.Input.ButtonState up = Microsoft.Xna.Framework.Input.ButtonState.Released;
            Game1.gMouse.mouseState = (MouseState)Activator.CreateInstance(typeof(MouseState), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { Game1.gMouse.mousePositionX, Game1.gMouse.mousePositionY, up, up, up, Game1.gMouse.mouseState.ScrollWheelValue + 120 }, null);
            game.Frames(1);
            Assert.True(Camera.rtsTargetHeight < height);
        }

        [Fact]
        public void F1SavesAScreenshotF2HidesTheUIAndIOPPlayATimelapse()
        {
            InGame();
            string folder = Path.Combine(Path.GetDirectoryName(game.Content.RootDirectory), "Screenshots");
            int shots = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.jpg").Length : 0;
            game.Press(Keys.F1);
            Assert.Equal(shots + 1, Directory.GetFiles(folder, "*.jpg").Length);

            game.Press(Keys.F2);
            Assert.Same(UI.UIViews["None"], UIManager.ActiveUIView);
            game.Press(Keys.F2);
            Assert.Same(UI.UIViews["Compact"], UIManager.ActiveUIView);

            // The camera goes back to where I was pressed and creeps towards where O was.
            Hold(1, Keys.I);
            Vector3 start = Camera._position;
            Release();
            Camera.rtsTarget += new Vector3(2000, 0, 0);
            game.Frames(20);
            Hold(1, Keys.O);
            Vector3 end = Camera._position;
            Release();
            game.Press(Keys.P);
            Vector3 early = Camera._position;
            Assert.True(Vector3.Distance(early, start) < 5f);
            game.Frames(20);
            Assert.True(Vector3.Distance(Camera._position, end) < Vector3.Distance(early, end));
            game.Press(Keys.P);
        }
    }
}
