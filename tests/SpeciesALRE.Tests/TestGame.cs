using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SpeciesALRE.Tests
{
    /// <summary>
    /// The game as Program.Main starts it, with its frames driven by the tests instead of by Run.
    /// </summary>
    public class TestGame : Game1
    {
        TimeSpan total;

        public void Start() { Initialize(); }

        /// <summary>The height of a line in a control: the generic font's line and its margin.</summary>
        public static int Line { get { return (int)UI.UIManager.genericSpriteFont.MeasureString("A").Y + 4; } }

        public void Frames(int count)
        {
            TimeSpan step = TimeSpan.FromTicks(166667);
            for (int i = 0; i < count; i++)
            {
                total += step;
                GameTime time = new GameTime(total, step, total, step);
                Update(time);
                Draw(time);
            }
        }

        /// <summary>
        /// Builds a new world from the seed, with the first creatures given, through the loading
        /// screen. The world takes the new-world screen's options, as its Go button gives them.
        /// </summary>
        public World.World LoadWorld(int seed, WorldCreaturesOption creatures = WorldCreaturesOption.Initialise_Random, int count = 30)
        {
            UI.UIManager.CurrentInstance.PushInputValuesToWorldOptions();
            world.creaturesOption = creatures;
            world.startingCreatureCount = count;
            worldSeed = seed;
            loadGameFilePath = "";
            GameState = GameStateMode.LoadingGame;
            Frames(3);
            Assert.Equal(GameStateMode.Game, GameState);
            return world;
        }

        /// <summary>The listener that Game1.Update fills with the form's keys.</summary>
        public KeyboardListener Keyboard { get { return (KeyboardListener)typeof(Game1).GetField("keyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); } }

        /// <summary>
        /// Each key goes down for one frame and up in the next, after which its release is over.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                Keyboard.Update(new KeyboardState(key));
                Frames(1);
                Keyboard.Update(new KeyboardState());
                Frames(1);
                Keyboard.Update(new KeyboardState());
            }
        }
    }

    public class GameFixture : IDisposable
    {
        public readonly TestGame Game = new TestGame();
        public readonly bool StartedAtMainMenu;

        public GameFixture()
        {
            Game.Start();
            Game.Frames(2);
            StartedAtMainMenu = Game.GameState == GameStateMode.MainMenu && UI.UIManager.ActiveUIView == UI.UIManager.CurrentInstance.UIViews["MainMenu"];
        }
        public void Dispose() { Game.Dispose(); }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
