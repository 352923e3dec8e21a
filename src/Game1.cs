/*
 * Runs the program as one XNA game: Initialize checks the install and profile and settles the
 * shader model, and LoadContent extracts mod zips into Content and builds fonts, world data, UI,
 * renderers and audio. Each frame Update reads input and steps a GameStateMode machine, while Draw
 * shows the matching UI view and, in the Game state, picks what the cursor is over, applies the
 * active tool and draws the world. The two pass work across frames through shared fields:
 * loadScreenDrawn gates world building, readyToAutosave and autoSavingNow split an autosave, and
 * oldGameState and the mouse's was-down flags, set at the end of Draw, reveal transitions and
 * fresh clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpeciesALRE.UI;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Speciation;
using SpeciesALRE.World;
using System.IO;
using SpeciesALRE.Drawables;
using SpeciesALRE.World.Artificial;
using Ionic.Zip;
using ButtonState = SpeciesALRE.UI.ButtonState;

namespace SpeciesALRE
{
    //An XNA application is called a Game
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor. InitialiseGeneral sets its back buffer size from the
        /// profile, and Initialize sets fullscreen before ApplyChanges runs.
        /// </summary>
        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;

        /// <summary>
        /// Static so other classes can read the same mouse. It is refreshed in Update only while
        /// the window is focused, and the end of Draw decides whether leftButtonDown stays set and
        /// copies it into leftButtonWasDown for the next frame's fresh-press checks.
        /// </summary>
        public static GameMouse gMouse;
        /// <summary>
        /// Queried through BeingPressed, BeingReleased and IsDown. It is only updated while the
        /// window is focused, so while unfocused the last state is simply read again.
        /// </summary>
        KeyboardListener keyboard;
        /// <summary>
        /// Set in Initialize to Profile.txt in the folder that holds Content.
        /// AdjustForShaderModel3Compatibility may rewrite this file.
        /// </summary>
        public string gameOptionsFilepath;

        //HLSL Rendering interfaces
        Effect speciesHistoryEffect;

        //World
        public World.World world;

        /// <summary>
        /// Renders creatures at 256 pixels for thumbnails. The display renderer below uses the
        /// screen height instead.
        /// </summary>
        private CreatureSpriteRenderer thumbnailSpriteRenderer;
        private CreatureSpriteRenderer displaySpriteRenderer;
        public CreatureSpriteRenderer ThumbnailSpriteRenderer { get { return thumbnailSpriteRenderer; } }
        public CreatureSpriteRenderer DisplaySpriteRenderer { get { return displaySpriteRenderer; } }

        //Satellite Map
        public Texture2D terrainGlobalImage;

        //Creature Editor
        public Genome creatureEditorGenome;

        //GameState
        public bool ultraTime = false;
        /// <summary>
        /// Handshake between Draw and Update during loading. Draw sets it after showing the Loading
        /// view, and only then does Update call the blocking BuildWorld, so the loading screen is
        /// on screen while the world is built. Update clears it again afterwards.
        /// </summary>
        public bool loadScreenDrawn = false;

        //CameraControl
        private Vector3 cameraSpeed = Vector3.Zero;


        //UI
        UIManager uIManager;
        /// <summary>
        /// Passed by ref to BuildWorld, so the world builder may change it.
        /// </summary>
        public string loadGameFilePath = "";
        /// <summary>
        /// Seed handed to BuildWorld when the LoadingGame state builds the world.
        /// </summary>
        public int worldSeed = 0;

        //Selection
        public Entity selectedEntity;
        /// <summary>
        /// Decides what hovering does in CreatureRespondToMouse (terrain circle or species
        /// semi-selection) and which creature DrawRenderTarget_AllCreatureThumbnails renders.
        /// </summary>
        public SelectionMode SelectionMode = SelectionMode.Creature;
        /// <summary>
        /// Assigned the current selectedCreature at the end of DrawRenderTargets each frame.
        /// </summary>
        public Creature oldSelectedCreature;
        /// <summary>
        /// Creature under the cursor this frame. collideRayWithEntities sets it back to null before
        /// testing, so it only holds the last creature hit in that pass.
        /// </summary>
        public Creature semiSelectedCreature;
        /// <summary>
        /// Species under the cursor when SelectionMode is Species. It is set back to null at the
        /// start of each picking pass and is also passed by ref to creatureList.Update.
        /// </summary>
        public Species semiSelectedSpecies;
        public Species selectedSpecies;
        /// <summary>
        /// When not null, the species display is built from this fossil's genome instead of the
        /// selected species' average.
        /// </summary>
        public Fossil selectedFossil;

        //Null Creature Displays
        public Creature blankCreature;
        /// <summary>
        /// Display-only creature rebuilt from a species average or fossil genome. It is parked at
        /// (-1, 0, -1) and given age 2000.
        /// </summary>
        public Creature speciesAverageCreature;
        /// <summary>
        /// Recreated on each world load. Draw renders it while the Editor view is open in the
        /// Paused state.
        /// </summary>
        public Creature editableCreature;

        //Audio
        public MusicPlayer musicPlayer;
        public SoundPlayer soundPlayer;

        //Behaviour sprites
        private BehaviorSpriteManager behaviorSpriteManager;

        //Variaible States
        public bool hittingCreatureCap = false;
        /// <summary>
        /// Checked at the end of Update after the UI update, so a quit request raised during that
        /// update exits in the same frame.
        /// </summary>
        public bool quitGame = false;

        //InteractTool
        public InteractionTool CurrentInteractionTool = InteractionTool.None;
        /// <summary>
        /// Passed to the creature list, the nursery and drawable updates.
        /// </summary>
        public HighlightFilter highlightFilter = new HighlightFilter();
        /// <summary>
        /// Counts the imported creature itself. When the move tool drops an import, numberToImport
        /// - 1 extra copies are spawned, limited by free room under the creature cap.
        /// </summary>
        public int numberToImport = 1;
        /// <summary>
        /// When set, the next drop of the carried creature spawns the extra import copies and
        /// clears this flag.
        /// </summary>
        public bool currentlyImporting = false;

        /// <summary>
        /// True while a creature is carried. CreatureRespondToMouse turns it on, and a fresh click
        /// in DrawGame or UpdateMoveTool with no creature turns it off.
        /// </summary>
        public bool moveToolOn = false;
        /// <summary>
        /// Set together with moveToolOn when a pick starts. The first fresh click handled in
        /// UpdateMoveTool clears it.
        /// </summary>
        public bool moveToolOnInitialPick = false;
        /// <summary>
        /// Copy of moveToolOn from the end of the previous DrawGame. DrawGame drops the creature
        /// only when this is true, so the click that picked a creature up is not also read as the
        /// drop.
        /// </summary>
        public bool wasMoveToolOn = false;
        /// <summary>
        /// Creature that follows the cursor while the move tool is on. It is excluded from the lift
        /// decay in DrawGame.
        /// </summary>
        public Creature creatureBeingMoved = null;
        /// <summary>
        /// Last creature carried by the move tool. The drop and import steps act on it after
        /// creatureBeingMoved is cleared.
        /// </summary>
        public Creature oldCreatureBeingMoved = null;
        /// <summary>
        /// Set on the first splice click. The next fresh click on another creature applies the
        /// stored genome to it.
        /// </summary>
        public bool spliceToolOn = false;
        /// <summary>
        /// Copied from spliceToolOn after each splice click. A second click only applies the genome
        /// when this is already true, so the capturing click does not splice as well.
        /// </summary>
        public bool wasSpliceToolOn = false;
        /// <summary>
        /// Genome captured from the first creature clicked with the Splice tool. It is cleared
        /// whenever another tool is active during picking.
        /// </summary>
        Genome spliceDNA = null;

        //SpriteFonts
        SpriteFont genericFont;
        /// <summary>
        /// Fonts loaded in LoadContent. All four are handed to UIManager, and genericFont also
        /// draws the console and debug text.
        /// </summary>
        SpriteFont fontMonospace;
        SpriteFont fontSubtext;
        SpriteFont fontHeader;

        //Images
        public Texture2D blankSprite;
        /// <summary>
        /// Loaded in LoadGameplayElementContent. blankSprite above is the texture stretched into
        /// the creature status bars.
        /// </summary>
        public Texture2D softGradientSprite;
        GameCursor cursor;

        //Game State
        public GameStateMode GameState = GameStateMode.MainMenu;
        /// <summary>
        /// Set to GameState at the end of every Draw. Draw compares against it to take a paused
        /// snapshot on the first paused frame and to restore the Compact view after a pause.
        /// </summary>
        public GameStateMode oldGameState = GameStateMode.MainMenu;

        //Mass Extinction
        public bool MassExtinctionNoted = false;
        /// <summary>
        /// Read when every creature has died. True restarts through LoadingGame, and false pauses
        /// on the GameOver view.
        /// </summary>
        public bool RestartOnMassExtinction { get { return ProfileOptions.RestartOnMassExtinction; } }

        //SpeciesList
        public int selectedSpeciesIndex = -1;
        /// <summary>
        /// Latch for the two-second speciation tick in updateAllCreatures. It is set when the tick
        /// runs and cleared once the phase passes 0.9.
        /// </summary>
        bool updatedSpeciesListThisSecond = false;

        //Rovers
        public int selectedRoverIndex = 0;

        // Window Size / Screen Size
        public static int screenWidth { get { return ProfileOptions.screenWidth; } }
        /// <summary>
        /// Both sizes come from the profile. They size the back buffer and are passed to the
        /// species history effect.
        /// </summary>
        public static int screenHeight { get { return ProfileOptions.screenHeight; } }

        //Debugging Tools
        System.Diagnostics.Stopwatch debug;
        /// <summary>
        /// Static instance of the nested Console below. Inside Game1 the name Console refers to
        /// that nested class, not System.Console. DrawSpriteBatch prints its text each frame and
        /// DrawGame clears it afterwards.
        /// </summary>
        private static Console console = new Console();
        /// <summary>
        /// Collects distinct text lines for a one-frame on-screen overlay.
        /// </summary>
        public class Console
        {
            /// <summary>
            /// Reused on every read to avoid building a new string builder each frame. It starts
            /// with a capacity of 500 characters.
            /// </summary>
            private System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(500);
            private List<string> lines = new List<string>();

            /// <summary>
            /// Drops exact duplicates. For example, writing "a" twice before the next read yields
            /// one line.
            /// </summary>
            public void WriteLine(string line)
            {
                if (!lines.Contains(line))
                {
                    lines.Add(line);
                }
            }

            /// <summary>
            /// Empties the builder, appends each stored line with a newline, then clears the list.
            /// Each call therefore returns only the lines written since the previous read or Clear.
            /// </summary>
            public string ReturnConsoleText()
            {
                stringBuilder.Remove(0, stringBuilder.Length);
                foreach (string line in lines) { stringBuilder.AppendLine(line); }
                lines.Clear();
                return stringBuilder.ToString();
            }
            public void Clear()
            {
                lines.Clear();
                stringBuilder.Remove(0, stringBuilder.Length);
            }
        }
        private enum ConsolePage
        {
            None,
            Basic,
            Energy,
            Physiology,
            Brain,
            Sight,
            Combat,
            Features,
            Species,
            CreatureHistory,
            SpeciesHistory,
        }

        /// <summary>
        /// Cycled by the J key through 0 to 7, wrapping 7 back to 0. It starts at 7.
        /// </summary>
        public static int debugCount = 7;
        public static string debugString = "";

        //Autosave
        public int readyToAutosave = 0;
        /// <summary>
        /// Latch so the 0.1-second autosave window in each 120-second period triggers only once. It
        /// is cleared in the last 0.1 seconds of the period.
        /// </summary>
        bool autoSavedThisPeriod = false;
        /// <summary>
        /// Set by Draw after the UI-less screenshot is taken. The next UpdateGame writes
        /// Autosave.sav and clears it.
        /// </summary>
        bool autoSavingNow = false;
        /// <summary>
        /// UI view that was active before the autosave hid the UI. It is restored once the save is
        /// written.
        /// </summary>
        SpeciesALRE.UI.UIManager.UIView autosaveUIViewStorage;

        //Timelapse
        bool timeLapsing = false;
        /// <summary>
        /// Progress from 0 to 1 of the camera flight between the start and end poses. It rises by
        /// 0.0001 per HandleHotkeys call.
        /// </summary>
        float timeLapsePercentComplete = 0f;
        /// <summary>
        /// Start and end camera poses, recorded while I (start) or O (end) is held. The flight
        /// interpolates position and direction between them.
        /// </summary>
        Vector3 timelapseCameraStartPosition = Vector3.Zero;
        Vector3 timelapseCameraStartDirection = Vector3.Zero;
        Vector3 timelapseCameraEndPosition = Vector3.Zero;
        Vector3 timelapseCameraEndDirection = Vector3.Zero;

        //Time
        public float totalGameSeconds;
        public float totalRealSeconds;
        /// <summary>
        /// FramesElapsed and MillisecondsElapsed gather about half a second of frames in the Game
        /// state, and FramesPerSecond is computed from them.
        /// </summary>
        public int FramesElapsed = 0;
        public double MillisecondsElapsed = 0;
        public double FramesPerSecond = 0;

        //Information
        Genome speciesAverageDNA;
        /// <summary>
        /// Built during picking and drawn over creatures. The array holds health, max health,
        /// energy, max energy, remaining birth cost and a flag (0 alive, -1 dead); the Vector3 is
        /// the screen projection, with Z as depth. It is null until the first world load creates
        /// it, so DrawGame must not run before that.
        /// </summary>
        List<KeyValuePair<float[], Vector3>> creatureStatusBars;
        /// <summary>
        /// Text placed at projected screen positions. Draw_CreatureInfoBoards sizes each entry by
        /// depth, and DrawGame clears the list each frame.
        /// </summary>
        List<KeyValuePair<string, Vector3>> debugTextBoards;

        /// <summary>
        /// Null whenever the selection is a fence post, climate device, the nursery or nothing, so
        /// each caller must check for null.
        /// </summary>
        public Creature selectedCreature
        {
            get { return selectedEntity as Creature; }
        }

        public BehaviorSpriteManager BehaviorSpriteManager
        {
            get { return behaviorSpriteManager; }
        }

        public Game1()
        {
            // Builds the content root from the application base directory, so it does not depend
            // on the working directory. Every other folder (Saves, Creatures, Mods, Screenshots)
            // and Profile.txt lives in the parent of this root.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content");
            IsMouseVisible = true;
        }

        protected override void Initialize()
        {
            #region Initialisation Checks

            // Each check below returns false to stop startup. Exit followed by return skips the
            // rest of Initialize, including base.Initialize and therefore LoadContent.
            gameOptionsFilepath = Path.GetDirectoryName(Content.RootDirectory) + @"\Profile.txt";

            if (!ExceptionHandler.NotStillInZipFile(this,   gameOptionsFilepath)) { this.Exit(); return; }
            if (!ExceptionHandler.ProfileFileExists(this,   gameOptionsFilepath)) { this.Exit(); return; }
            if (!ExceptionHandler.ContentFolderExists(this, gameOptionsFilepath)) { this.Exit(); return; }
            if (!ExceptionHandler.ReferencedDLLsExist(this, gameOptionsFilepath)) { this.Exit(); return; }
            if (!ExceptionHandler.HasPermissionToAccessOwnFolder(this, gameOptionsFilepath)) { this.Exit(); return; }

            IControlBoundSetting invalidSetting = null;
            // On failure the invalid setting is handed to RepairProfileFile and the load is tried
            // exactly once more. A second failure exits the game.
            if (!ProfileOptions.LoadSettingsFromFile(gameOptionsFilepath, out invalidSetting)) 
            {
                ExceptionHandler.RepairProfileFile(this, gameOptionsFilepath, invalidSetting);
                if (!ProfileOptions.LoadSettingsFromFile(gameOptionsFilepath, out invalidSetting)) 
                { this.Exit(); return; }
            }

            // Creates the Saves and Creatures folders beside Content if they are missing.
            if (!Directory.Exists(Path.GetDirectoryName(Content.RootDirectory) + @"\Saves")) Directory.CreateDirectory(Path.GetDirectoryName(Content.RootDirectory) + @"\Saves");
            if (!Directory.Exists(Path.GetDirectoryName(Content.RootDirectory) + @"\Creatures")) Directory.CreateDirectory(Path.GetDirectoryName(Content.RootDirectory) + @"\Creatures");

            // Runs before InitialiseGeneral and content loading, so the shader model is decided,
            // and written back to the profile, before anything else is loaded.
            AdjustForShaderModel3Compatibility();
            graphics.IsFullScreen = ProfileOptions.isFullScreen;

            #endregion

            // InitialiseGeneral must run before InitialiseGame and base.Initialize. XNA's
            // base.Initialize calls LoadContent, which needs the mouse, keyboard and cursor
            // objects created here.
            InitialiseGeneral();
            InitialiseGame();
            base.Initialize();
        }

        private void InitialiseGame()
        {
            debug = new System.Diagnostics.Stopwatch();
        }

        private void InitialiseGeneral()
        {

            // Creates the input and cursor objects. LoadGameplayElementContent later loads the
            // cursor's content, so this must happen first.
            gMouse = new GameMouse();
            keyboard = new KeyboardListener();
            cursor = new GameCursor();

            graphics.PreferredBackBufferWidth = screenWidth;
            graphics.PreferredBackBufferHeight = screenHeight;
			
            // Gets the game window as a Windows Forms form and hooks its Click event, so clicks
            // that happen between Update calls are latched in gMouse rather than lost.
            gameForm = (System.Windows.Forms.Form)System.Windows.Forms.Control.FromHandle(this.Window.Handle);
			gameForm.Click += new EventHandler(gameForm_Click);
			
            // Applies the back buffer size set here and the fullscreen flag set in Initialize.
            graphics.ApplyChanges();
        }


        protected override void LoadContent()
        {
            // Runs first so that files extracted from mod zips into Content are in place before
            // any Content.Load call below.
            InstallMods();

            SpeciesNameLibrary.Initialise();
            Rover.InitialiseNameLibrary();
            // The force and torque arrow models are static and shared by every bone.
            Bone.InitialiseModels(Content.Load<Model>(@"UI\forceArrow"), Content.Load<Model>(@"UI\torqueArrow"));

            //Drawing
            spriteBatch = new SpriteBatch(GraphicsDevice);
            genericFont = Content.Load<SpriteFont>(@"UI\Fonts\Arial9p");
            fontMonospace = Content.Load<SpriteFont>(@"UI\Fonts\CourierNew10p");
            fontHeader = Content.Load<SpriteFont>(@"UI\Fonts\AgencyFB");
            fontSubtext = Content.Load<SpriteFont>(@"UI\Fonts\Arial10pBold");

            world = new World.World();
            // Created after the sprite batch and all four fonts, because it takes them as
            // arguments.
            uIManager = new UIManager(this, GraphicsDevice, genericFont, fontMonospace, fontHeader, fontSubtext, spriteBatch);

            #region ThumbnailRenderer
            thumbnailSpriteRenderer = new CreatureSpriteRenderer(GraphicsDevice, Content, 256);
            #endregion
            #region DisplayRenderer
            // Display renderer sized to the screen height, used for the large creature portrait.
            displaySpriteRenderer = new CreatureSpriteRenderer(GraphicsDevice, Content, screenHeight);
            #endregion

            #region Content Loading

            // Needs the sprite batch created above and the cursor created in InitialiseGeneral.
            LoadGameplayElementContent();

            string modPath = (Path.GetDirectoryName(Content.RootDirectory) + @"\Mods");
            // Creature and environment data read from both Content and the Mods folder.
            world.cData = new CreatureData(Content, modPath, true);
            world.eData = new EnvironmentData(Content, modPath);
            world.sData = new StatData();
            world.LoadWorldContent(GraphicsDevice, Content);

            // These need cData and sData, so they are built only after those are set.
            // blankCreature is handed to the UI below.
            speciesAverageDNA = new Genome(world.cData, world.sData);
            blankCreature = new Creature(world.cData, world.sData);
            blankCreature.InitialiseBlankSlate(world.cData);

            musicPlayer = new MusicPlayer();
            soundPlayer = new SoundPlayer();
            musicPlayer.LoadContent(Content);
            soundPlayer.LoadContent(Content);
            // Runs after the sound player loads, because the UI takes it.
            uIManager.LoadContent(Content, soundPlayer, blankCreature);

            // Copies the viewport into the camera. For example, a 1280×720 viewport gives an
            // aspect ratio of about 1.78.
            world.cCamera.aspectRatio = (float)GraphicsDevice.Viewport.Width / GraphicsDevice.Viewport.Height;
            world.cCamera.viewportWidth = GraphicsDevice.Viewport.Width;
            world.cCamera.viewportHeight = GraphicsDevice.Viewport.Height;

            world.InitialiseDisplayElements(GraphicsDevice, spriteBatch, Content);
            world.particleManager.Initialise(this, Content);

            // Static default rover models. Rovers share the creature shadow from cData.
            Rover.DefaultChassis = Content.Load<Model>(@"Rover\Roverchassis");
            Rover.DefaultWheel = Content.Load<Model>(@"Rover\Roverwheel");
            Rover.DefaultSuspension = Content.Load<Model>(@"Rover\RoverSuspension");
            Rover.DefaultShadow = world.cData.creatureShadow;

            world.fossilList = new List<Fossil>();

            #endregion
        }

        /// <summary>
        /// Only acts when the profile says "Autodetect". It then picks "2.0" or "3.0" from the
        /// device caps plus a render test, writes that choice over the word in Profile.txt so
        /// detection does not run again, and sets the global shader flag.
        /// </summary>
        private void AdjustForShaderModel3Compatibility()
        {
            if (ProfileOptions.ShaderFormat == "Autodetect")
            {
                // Compares the profile enums as ints. Because || short-circuits, the render test
                // runs only when both caps already report 3.0.
                if ((int)GraphicsDevice.GraphicsDeviceCapabilities.MaxPixelShaderProfile < (int)ShaderProfile.PS_3_0 ||
                    (int)GraphicsDevice.GraphicsDeviceCapabilities.MaxVertexShaderProfile < (int)ShaderProfile.VS_3_0 ||
                    !SupportsShaderModel3())
                { ProfileOptions.ShaderFormat = "2.0"; }
                else { ProfileOptions.ShaderFormat = "3.0"; }

                // Reads the whole profile text so that the first occurrence of the word can be
                // replaced in place.
                StreamReader settingFile = new StreamReader(gameOptionsFilepath);
                string fileContent = settingFile.ReadToEnd();
                settingFile.Close();

                StreamWriter newfile = new StreamWriter(gameOptionsFilepath, false);

                // The text must contain the word, because IndexOf returning -1 would make
                // Substring throw.
                newfile.Write(fileContent.Substring(0, fileContent.IndexOf("Autodetect")));
                newfile.Write(ProfileOptions.ShaderFormat);
                // 10 is the length of "Autodetect", so writing resumes just after the replaced
                // word.
                newfile.Write(fileContent.Substring(fileContent.IndexOf("Autodetect") + 10));
                newfile.Close();
            }
            // Any format other than "2.0", including an unrecognised string, counts as shader
            // model 3.
            BackwardsCompatibleShader.UsingShaderModel3 = ProfileOptions.ShaderFormat != "2.0";
        }

        /// <summary>
        /// Draws a test effect into a 16×16 target and reads the pixels back. The test passes if
        /// any sampled pixel is not pure black.
        /// </summary>
        private bool SupportsShaderModel3()
        {
            // Sets up the shared full-screen quad and its vertex declaration first, since the
            // target's Draw call below uses them.
            FlatRenderTarget.SetUpFullscreenVertices();
            FlatRenderTarget.fullScreenVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionTexture.VertexElements);

            //this is sufficient to test for a 3.0 graphics card because ps_2_0 contains no looping instructions.
            Effect shaderModel3Tester = Content.Load<Effect>("ShaderModel3Tester");
            // Feeds the soft gradient texture into the effect's "taar" parameter before drawing.
            shaderModel3Tester.Parameters["taar"].SetValue(Content.Load<Texture2D>("SoftGradientSprite"));

            //draw the effect into a texture
            FlatRenderTarget whizBangTarget = new FlatRenderTarget(GraphicsDevice, 16, 16, 1, SurfaceFormat.Color, RenderTargetBackupMode.None);
            whizBangTarget.Begin(GraphicsDevice);
            whizBangTarget.Draw(GraphicsDevice, shaderModel3Tester);
            Texture2D whizBangTexture = whizBangTarget.Resolve(GraphicsDevice);

            //grab that poor little texture and check it's values to see if the pixel shader drew properly
            Color[] data = new Color[whizBangTexture.Width * whizBangTexture.Height];
            whizBangTexture.GetData<Color>(data);

            bool allSampledPixelsBlack = true;
            // The index is evaluated left to right with integer division. For a 16×16 texture, it
            // = 1, 2, 3 and 4 give pixels 255, 63, 25 and 15. Only R, G and B are checked; alpha
            // is ignored.
            for (int it = 1; it < 5; it++)
            {
                if (data[whizBangTexture.Width / (it) * whizBangTexture.Height / (it) - 1].R != 0 ||
                    data[whizBangTexture.Width / it * whizBangTexture.Height / it - 1].G != 0 ||
                    data[whizBangTexture.Width / it * whizBangTexture.Height / it - 1].B != 0)
                {
                    allSampledPixelsBlack = false;
                    break;
                }
            }

            // Returns true as soon as one sampled pixel has a non-zero colour channel.
            return !allSampledPixelsBlack;

        }

        private void LoadGameplayElementContent()
        {
            // Gives the species history effect the screen size in pixels.
            speciesHistoryEffect = Content.Load<Effect>(@"SpeciesHistoryEffect");
            speciesHistoryEffect.Parameters["screenHeight"].SetValue(screenHeight);
            speciesHistoryEffect.Parameters["screenWidth"].SetValue(screenWidth);

            // Loads the behaviour sprites. The picking pass updates them per creature and
            // DrawSpriteBatch draws them.
            behaviorSpriteManager = new BehaviorSpriteManager(Content);

            blankSprite = Content.Load<Texture2D>(@"Body Parts\defaultSpecTexture");
            softGradientSprite = Content.Load<Texture2D>(@"SoftGradientSprite");

            cursor.LoadContent(Content, spriteBatch);
        }

        /// <summary>
        /// Extracts any .zip files within the mods folder into a root directory.
        /// </summary>
        private void InstallMods()
        {
            // Creates Mods on first run, so the folder scan below always has a folder to read.
            if (!Directory.Exists(Path.GetDirectoryName(Content.RootDirectory) + @"\Mods")) Directory.CreateDirectory(Path.GetDirectoryName(Content.RootDirectory) + @"\Mods");
            string modPath = Path.GetDirectoryName(Content.RootDirectory) + @"\Mods";
            foreach (string file in Directory.GetFiles(modPath))
            {
                // ToLower makes the match case-insensitive, so ".ZIP" files are installed too.
                if (Path.GetExtension(file).ToLower() == ".zip")
                {
                    string zipName = Path.GetFileNameWithoutExtension(file);
                    ZipFile thisZip = ZipFile.Read(file);
                    foreach (ZipEntry entry in thisZip.Entries)
                    {
                        //entries must resolve to a location within the content folder
                        if (!IsWithinFolder(Content.RootDirectory, entry.FileName))
                            continue;
                        //determine if we should extract
                        bool writeTheThing = true;
                        //must extract if extracting file does not exist
                        if (File.Exists(Content.RootDirectory + @"\" + entry.FileName))
                            //if source file exists, check files to see if I need to extract(destination modified date is older than source's)
                            if (File.GetLastWriteTimeUtc(file) <= File.GetLastWriteTimeUtc(Content.RootDirectory + @"\" + entry.FileName))
                                //if the file does not fit the criteria for overwrite, do not overwrite
                                writeTheThing = false;
                        if (writeTheThing)
                            //overwrite
                            entry.Extract(Content.RootDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }
                    // Releases the zip after its entries are processed.
                    thisZip.Dispose();
                }
            }
        }

        private static bool IsWithinFolder(string baseFolder, string relativePath)
        {
            // Adds a trailing separator so that a sibling folder such as "Content2" is not taken
            // as inside "Content".
            string fullBase = Path.GetFullPath(baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString())) fullBase += Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments. For example, "..\x.txt" resolves to the parent
            // folder and fails the prefix test. Path.Combine returns a rooted relativePath
            // unchanged, so that path is judged as it stands.
            string fullTarget = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            // Compares case-insensitively, matching how Windows treats paths.
            return fullTarget.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Updates the game. Manages game-level state changes, UI updates, time progression,
        /// and world simulation advancement.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            #region Input Handling

            // Check if the form is valid (prevents updates when window is closed/invalid)
            if (this.gameForm == null) return;

            // Only process input if the game is running, not minimized, and focused
            if (this.GraphicsDevice.GraphicsDeviceStatus == GraphicsDeviceStatus.Normal 
                && this.gameForm.WindowState != System.Windows.Forms.FormWindowState.Minimized 
                && this.gameForm.Focused)
            {
                // Input is read only while the device is normal, the window is not minimised and
                // it has focus. Otherwise the previous states are reused.
                keyboard.Update(Keyboard.GetState());
                gMouse.UpdateMouse(screenWidth, screenHeight);
            }

            #endregion

            #region Screenshot Handling

            // F1 copies the back buffer into the UI's screenshot target and saves it as a JPG in
            // Screenshots, creating the folder on first use. The name comes from
            // DateTime.ToFileTime, which differs for each 100-nanosecond tick.
            if (keyboard[Keys.F1].BeingPressed)
            {
                GraphicsDevice.ResolveBackBuffer(uIManager.currentScreenshotRenderTarget);
                if (!Directory.Exists(Path.GetDirectoryName(Content.RootDirectory) + @"\Screenshots")) Directory.CreateDirectory(Path.GetDirectoryName(Content.RootDirectory) + @"\Screenshots");
                uIManager.currentScreenshotRenderTarget.Save(Path.GetDirectoryName(Content.RootDirectory) + @"\Screenshots\" + DateTime.Now.ToFileTime() + ".jpg", ImageFileFormat.Jpg);
            }

            #endregion

            if (keyboard[Keys.F2].BeingPressed)
            {
                // F2 goes to the None view, or back to Compact if None is already active. From any
                // other view it goes to None.
                if (UIManager.ActiveUIView == uIManager.UIViews["None"])
                    UIManager.ActiveUIView = uIManager.UIViews["Compact"];
                else
                    UIManager.ActiveUIView = uIManager.UIViews["None"];
            }

            // The menu states do nothing here. Their buttons are handled by uIManager.Update
            // below, and Draw picks their views.
            switch (GameState)
            {
                case GameStateMode.MainMenu:
                    break;

                case GameStateMode.NewWorld:
                    break;

                case GameStateMode.LoadWorld:
                    break;

                case GameStateMode.LoadingGame:
                    // Waits until Draw has shown the Loading view at least once, then rebuilds
                    // everything in a single frame.
                    if (loadScreenDrawn)
                    {
                        // Resets vsync from the profile and the game speed to 1 for the new world.
                        this.graphics.SynchronizeWithVerticalRetrace = ProfileOptions.vSync;
                        this.world.gameSpeedMultiplier = 1f;

                        ((CladeDiagram)uIManager.ControlAccess["CladeDiagram"]).Clear();

                        // Clears state left over from the previous world and creates the overlay
                        // lists that DrawGame clears each frame.
                        behaviorSpriteManager.Clear(); 
                        creatureStatusBars = new List<KeyValuePair<float[], Vector3>>();
                        debugTextBoards = new List<KeyValuePair<string, Vector3>>();
                        // Cleared so that a mass extinction is detected again in the new world.
                        MassExtinctionNoted = false;

                        // Blocking build or load of the world. It may change loadGameFilePath,
                        // which is passed by ref.
                        world.BuildWorld(GraphicsDevice, ref loadGameFilePath, this.worldSeed);

                        // Drops every selection so that nothing points into the old world.
                        selectedEntity = null;
                        selectedSpecies = null;
                        selectedSpeciesIndex = -1;
                        selectedFossil = null;
                        selectedRoverIndex = 0;

                        // Fresh display and editor creatures bound to the new world's creature
                        // data.
                        speciesAverageCreature = new Creature(world.cData, world.sData); speciesAverageCreature.InitialiseBlankSlate(world.cData);
                        editableCreature = new Creature(world.cData, world.sData); editableCreature.InitialiseBlankSlate(world.cData);

                        UIManager.selectedCreature = null;
                        // The next Draw sees the Loading view still active and switches to
                        // Compact.
                        GameState = GameStateMode.Game;
                        loadScreenDrawn = false;
                    }
                    break;

                case GameStateMode.Game:

                    // Check if window state changed abnormally (Alt-Tab, Minimize, etc.)
                    if (this.GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal || 
                        this.gameForm.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                    {
                        // A lost device or minimised window pauses the game before UpdateGame
                        // runs. The break leaves the switch, but the UI update after it still
                        // runs.
                        GameState = GameStateMode.Paused;
                        break; // Skip rest of Game update this frame
                    }

                    // Escape is checked after the game update, so pausing takes effect from the
                    // next frame.
                    UpdateGame(gameTime);
                    if (keyboard[Keys.Escape].BeingPressed)
                    {
                        GameState = GameStateMode.Paused;
                    }
                    break;

                case GameStateMode.Paused:
                    // Turned off so that the camera, hotkeys and ecosystem run again once the game
                    // resumes.
                    ultraTime = false;
                    if (keyboard[Keys.Escape].BeingPressed)
                    {
                        GameState = GameStateMode.Game;
                    }
                    break;

            }
            // After the game update, so the buttons HandleHotkeys fakes are read before Draw redraws them.
            uIManager.Update(gMouse, keyboard.KeyboardState);
            // Exits after the UI update, so a quit request raised during that update acts in the
            // same frame.
            if (quitGame) this.Exit();
        }

        /// <summary>
        /// Executes gameplay logic only when the game is actively running.
        /// Handles time progression, world simulation, creature AI updates,
        /// autosave timing, and entity behavior.
        /// </summary>
        private void UpdateGame(GameTime gameTime)
        {

            // Creatures update before the time counters below advance, so the speciation timing
            // reads the previous frame's totalRealSeconds.
            updateAllCreatures(gameTime);
            // Scaled by game speed. For example, a 1/60-second frame at multiplier 4 adds about
            // 0.067 seconds.
            totalGameSeconds += (float)gameTime.ElapsedGameTime.TotalSeconds * world.gameSpeedMultiplier;
            totalRealSeconds = (float)gameTime.TotalGameTime.TotalSeconds;

            // The Back button on the first gamepad exits at once.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed) this.Exit();
            // In ultra time the camera, hotkeys and ecosystem are skipped. Creatures still update,
            // and are told ultraTime is set.
            if (!ultraTime)
            {
                world.cCamera.UpdateCamera(gameTime, world, gMouse, keyboard, selectedCreature, selectedRoverIndex);
                HandleHotkeys();
                world.UpdateEcosystem();
            }

            #region Autosaving

            // Handle autosaving:
            if (autoSavingNow)
            {
                // Runs one update after Draw captured the UI-less screenshot. It writes
                // Autosave.sav and restores the view that was active before the capture.
                world.SaveGame(uIManager.saveGameDirectory + @"\Autosave.sav");
                autoSavingNow = false;
                UIManager.ActiveUIView = autosaveUIViewStorage;
            }

            // Triggers when real time falls in the first 0.1 seconds of each 120-second period.
            // For example, 240.05 triggers and 240.09 does not repeat because of the latch. A
            // frame longer than 0.1 seconds can step over the window, leaving that period without
            // an autosave.
            if (totalRealSeconds % 120 < 0.1 && !autoSavedThisPeriod)
            {
                readyToAutosave = 3;
                autoSavedThisPeriod = true;
            }
            // The last 0.1 seconds of each period clears the latch for the next one.
            if (totalRealSeconds % 120 > 119.9)
            {
                autoSavedThisPeriod = false;
            }

            #endregion
            // Music is only played when its volume is non-zero.
            if (ProfileOptions.MusicVolume != 0f) musicPlayer.Play(this, gameTime);
            world.roverList.Update(world, world.creatureList, keyboard, world.cCamera, selectedRoverIndex);
            world.Nursery.Update(world, world.climate, highlightFilter);
            world.particleManager.Update(world.totalSimulationTime);


            //BEGIN World Updating

            Ray cursorRay = TrianglePicker.CalculateCursorRay(GraphicsDevice.Viewport, world.cCamera.ProjectionMatrix, world.cCamera.ViewMatrix, new Vector2(gMouse.mousePositionX,gMouse.mousePositionY));
            world.fenceList.Update(keyboard, gMouse, cursorRay, world.cCamera);
            world.deviceList.Update(world.climate, GraphicsDevice, keyboard, gMouse, cursorRay, world.terrain, world.cCamera, world, world.gameSpeedMultiplier);

            base.Update(gameTime);
            // Simulation time advances last, so every system above this line sees the previous
            // frame's value.
            world.totalSimulationTime += (float)gameTime.ElapsedGameTime.TotalSeconds * world.gameSpeedMultiplier;
        }


        /// <summary>
        /// Takes object and casts to GameTime; passing anything else throws InvalidCastException.
        /// An empty creature list skips everything, unless a species has died out: then the last
        /// corpses have rotted away and the extinction check must still run.
        /// </summary>
        public void updateAllCreatures(object input)
        {
            // The extinct-species condition keeps speciation and the extinction check running
            // after the last corpse is gone.
            if (world.creatureList.Count > 0 || world.speciesList.Extinct.Count > 0)
            {
                GameTime gameTime = (GameTime)input;

                // May change the selected entity, selected species, semi-selected species and the
                // creature cap flag, all passed by ref.
                world.creatureList.Update(gameTime, world, ref selectedEntity, ref selectedSpecies, ref semiSelectedSpecies, this.SelectionMode, highlightFilter, ultraTime, ref hittingCreatureCap, world.vegeGrid, world.terrain, world.speciesList, world.totalSimulationTime);

                #region HandleSpeciesList

                // Phase of a two-second cycle. It is below 0.1 for real times in [1.5, 1.7), [3.5,
                // 3.7) and so on. For example, t = 3.6 gives 4.1 / 2 = 2.05, and 2.05 % 1 = 0.05,
                // so the tick runs.
                if ((totalRealSeconds + 0.5f) / 2f % 1f < 0.1 && !updatedSpeciesListThisSecond)
                {
                    if (world.creatureList.liveCreatures > 0)
                    {
                        // While any creature lives, one speciation check and a fossilise pass run
                        // per tick. Only this branch sets the latch.
                        world.speciesList.CheckSingleSpeciesForSpeciation(world.totalSimulationTime);
                        world.FossiliseSpecies();
                        updatedSpeciesListThisSecond = true;
                    }
                    else
                    {
                        // Reacts once per extinction. Draw sets MassExtinctionNoted whenever the
                        // GameOver view is active while paused, and LoadingGame clears it again.
                        if (!MassExtinctionNoted)
                        {
                            if (!this.RestartOnMassExtinction)
                            {
                                GameState = SpeciesALRE.GameStateMode.Paused;
                                UIManager.ActiveUIView = uIManager.UIViews["GameOver"];
                            }
                            else
                            {
                                GameState = GameStateMode.LoadingGame;
                            }
                        }
                    }
                }
                // The latch stays true from the tick until the phase passes 0.9, so this display
                // rebuild runs on most frames of each two-second cycle, not just once.
                if (updatedSpeciesListThisSecond)
                {
                    // A selected fossil takes precedence over the selected species.
                    if (selectedFossil == null)
                    {
                        if (selectedSpecies != null)
                        {
                            // A species with no members is skipped, leaving the previous display
                            // creature in place.
                            if (selectedSpecies.creatures.Count > 0)
                            {
                                speciesAverageDNA.GeneticValues = selectedSpecies.globalAverage;

                                // InitialiseFromGenome returns the creature to keep, so the field
                                // is reassigned. Position, rotation, age and species are then set
                                // for display.
                                speciesAverageCreature = speciesAverageCreature.InitialiseFromGenome(world.cData, 0f, speciesAverageDNA);
                                speciesAverageCreature._position = new Vector3(-1, 0, -1);
                                speciesAverageCreature._rotation = 0;
                                speciesAverageCreature.Specimen.age.Initialise(2000);
                                speciesAverageCreature.species = selectedSpecies;
                                speciesAverageCreature.UpdateDrawables(null, null, SelectionMode.Creature, highlightFilter);
                            }
                        }
                    }
                    else
                    {
                        speciesAverageCreature = speciesAverageCreature.InitialiseFromGenome(world.cData, 0f, selectedFossil.Genome);
                        speciesAverageCreature._position = new Vector3(-1, 0, -1);
                        speciesAverageCreature._rotation = 0;
                        speciesAverageCreature.Specimen.age.Initialise(2000);
                        speciesAverageCreature.species = selectedFossil.Species;
                        speciesAverageCreature.UpdateDrawables(null, null, SelectionMode.Creature, highlightFilter);
                    }

                }
                // Clears the latch late in each cycle. For example, t = 3.4 gives phase 0.95,
                // ready for the tick at t = 3.5.
                if ((totalRealSeconds + 0.5f) / 2f % 1f > 0.9f)
                {
                    updatedSpeciesListThisSecond = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Processes debugging and testing hotkeys for UI navigation,
        /// visualization tools, and timelapse recording.
        /// </summary>
        private void HandleHotkeys()
        {
            // Each of these keys sets a sidebar or panel button to OldState Down and State Hover,
            // which imitates a click released over it. The UI update later in this frame acts on
            // it.
            if (keyboard[Keys.Z].BeingPressed)
            {
                ((SideBarButton)uIManager.ControlAccess["SharedEcosystem2Button"]).OldState = ButtonState.Down;
                ((SideBarButton)uIManager.ControlAccess["SharedEcosystem2Button"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.X].BeingPressed)
            {
                ((SideBarButton)uIManager.ControlAccess["SharedSpecies2Button"]).OldState = ButtonState.Down;
                ((SideBarButton)uIManager.ControlAccess["SharedSpecies2Button"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.C].BeingPressed)
            {
                ((SideBarButton)uIManager.ControlAccess["SharedCreature2Button"]).OldState = ButtonState.Down;
                ((SideBarButton)uIManager.ControlAccess["SharedCreature2Button"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.Tab].BeingPressed)
            {
                ((Button)uIManager.ControlAccess["StatButton"]).OldState = ButtonState.Down;
                ((Button)uIManager.ControlAccess["StatButton"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.R].BeingPressed)
            {
                ((Button)uIManager.ControlAccess["RoverButton"]).OldState = ButtonState.Down;
                ((Button)uIManager.ControlAccess["RoverButton"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.M].BeingPressed)
            {
                ((Button)uIManager.ControlAccess["satMapButton"]).OldState = ButtonState.Down;
                ((Button)uIManager.ControlAccess["satMapButton"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.N].BeingPressed)
            {
                ((Button)uIManager.ControlAccess["NurseryButton"]).OldState = ButtonState.Down;
                ((Button)uIManager.ControlAccess["NurseryButton"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.L].BeingPressed)
            {
                ((Button)uIManager.ControlAccess["cladeogramButton"]).OldState = ButtonState.Down;
                ((Button)uIManager.ControlAccess["cladeogramButton"]).State = ButtonState.Hover;
            }
            if (keyboard[Keys.J].BeingPressed)
            {
                // J steps debugCount, wrapping from 7 back to 0.
                debugCount++;
                if (debugCount > 7) debugCount = 0;
            }
            if (keyboard[Keys.K].BeingPressed)
            {
                // K toggles grass drawing in the profile options, and H toggles ground drawing.
                ProfileOptions.drawGrass = !ProfileOptions.drawGrass;
            }
            if (keyboard[Keys.H].BeingPressed)
            {
                world.drawGround = !world.drawGround;
            }

            #region Timelapse
            if (keyboard[Keys.I].IsDown)
            {
                //start cam pos
                timelapseCameraStartPosition = world.cCamera._position;
                timelapseCameraStartDirection = world.cCamera.cameraDirection;
            }
            if (keyboard[Keys.O].IsDown)
            {
                //end cam pos
                timelapseCameraEndPosition = world.cCamera._position;
                timelapseCameraEndDirection = world.cCamera.cameraDirection;
            }
            if (keyboard[Keys.P].BeingReleased)
            {
                // Releasing P starts or stops the flight, and resets its progress to 0 either way.
                timeLapsing = !timeLapsing; timeLapsePercentComplete = 0;
            }
            if (timeLapsing)
            {
                // When progress passes 1, the flight ends and progress returns to 0. The lerp
                // below then still runs at 0, leaving the camera at the start pose.
                if (timeLapsePercentComplete > 1)
                {
                    timeLapsePercentComplete = 0;
                    timeLapsing = false;
                }
                world.cCamera._position = Vector3.Lerp(timelapseCameraStartPosition , timelapseCameraEndPosition, timeLapsePercentComplete);
                world.cCamera.cameraDirection = Vector3.Lerp(timelapseCameraStartDirection, timelapseCameraEndDirection, timeLapsePercentComplete);
                // At 0.0001 per call the flight lasts about 10,000 frames, roughly 167 seconds at
                // 60 frames per second. It only advances while ultra time is off, because
                // HandleHotkeys is skipped otherwise.
                timeLapsePercentComplete += 0.0001f;
            }
            #endregion

        }

        /// <summary>
        /// Draws the game.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears to the fog colour, so the background blends with distant fog.
            graphics.GraphicsDevice.Clear(world.currentBackgroundSetting.FogColour);
            UIManager.UIView viewSwap;

            switch (GameState)
            {
                case GameStateMode.MainMenu:
                    // Menu states draw only the UI, with the cursor.
                    UIManager.ActiveUIView = uIManager.UIViews["MainMenu"];
                    DrawUIManager_Standalone(true);
                    break;

                case GameStateMode.NewWorld:
                    UIManager.ActiveUIView = uIManager.UIViews["NewWorld"];
                    DrawUIManager_Standalone(true);
                    break;

                case GameStateMode.LoadWorld:
                    UIManager.ActiveUIView = uIManager.UIViews["LoadWorld"];
                    DrawUIManager_Standalone(true);
                    break;

                case GameStateMode.LoadingGame:
                    UIManager.ActiveUIView = uIManager.UIViews["Loading"];
                    // The loading screen is drawn without a cursor. Setting loadScreenDrawn then
                    // lets the next Update build the world.
                    DrawUIManager_Standalone(false);
                    loadScreenDrawn = true;
                    break;

                case GameStateMode.Options:
                    UIManager.ActiveUIView = uIManager.UIViews["Options"];
                    DrawUIManager_Standalone(true);
                    break;

                case GameStateMode.Game:

                    // After loading, or on the first frame after a pause, the Compact view is
                    // forced and the ecosystem tooltips are refreshed.
                    if (UIManager.ActiveUIView == uIManager.UIViews["Loading"] || oldGameState == GameStateMode.Paused)
                    {
                        UIManager.ActiveUIView = uIManager.UIViews["Compact"]; // Override with compact view when transitioning
                        uIManager.SetEcosystemTooltipTexts();
                    }
                    // The UltraTime view skips 3D rendering and draws only the species history
                    // graph and the UI.
                    if (!(UIManager.ActiveUIView == uIManager.UIViews["UltraTime"]))
                        DrawGame(gameTime);
                    else
                    {
                        uIManager.DrawRenderTarget_SpeciesHistoryGraph(world.speciesList);
                        DrawUIManager_Standalone(true);
                    }

                    FramesElapsed++;
                    MillisecondsElapsed += gameTime.ElapsedRealTime.TotalMilliseconds;
                    // Averages about half a second. For example, 31 frames in 516 ms gives about
                    // 60.1 frames per second. The 16 ms overrun carries into the next window, but
                    // the frame count restarts at 0.
                    if (MillisecondsElapsed > 500)
                    {
                        FramesPerSecond = FramesElapsed / (MillisecondsElapsed / 1000);
                        MillisecondsElapsed -= 500; FramesElapsed = 0;
                    }

                    #region Autosave
                    if (readyToAutosave > 0)
                    {
                        // Decremented before the check below, so a value of 3 reaches 1 on the
                        // second Draw after UpdateGame set it.
                        readyToAutosave--;
                    }
                    if (readyToAutosave == 1)
                    {
                        //always paused upon autosave
                        autosaveUIViewStorage = UIManager.ActiveUIView;
                        // Hides the UI, draws the world, copies the back buffer into the
                        // screenshot target, then draws again so the presented frame still shows
                        // the world. The None view stays active until the save in the next Update
                        // restores the stored view.
                        UIManager.ActiveUIView = uIManager.UIViews["None"];
                        DrawGame(gameTime);
                        this.GraphicsDevice.ResolveBackBuffer(uIManager.currentScreenshotRenderTarget);
                        DrawGame(gameTime);
                        uIManager.Update(gMouse, keyboard.KeyboardState);
                        autoSavingNow = true;
                    }
                    #endregion

                    break;

                case GameStateMode.Paused:
                    // Recomputed each paused frame from whether the GameOver view is showing.
                    MassExtinctionNoted = UIManager.ActiveUIView == uIManager.UIViews["GameOver"];

                    // On the first paused frame the world is drawn without UI and copied into the
                    // screenshot target, the same steps the autosave uses, before the previous
                    // view is restored.
                    if (oldGameState != GameState)
                    {
                        viewSwap = UIManager.ActiveUIView;
                        UIManager.ActiveUIView = uIManager.UIViews["None"];
                        DrawGame(gameTime);
                        this.GraphicsDevice.ResolveBackBuffer(uIManager.currentScreenshotRenderTarget);
                        DrawGame(gameTime);
                        this.uIManager.Update(gMouse, keyboard.KeyboardState);
                        UIManager.ActiveUIView = viewSwap;
                    }

                    if (MassExtinctionNoted)
                    {
                        // GameOver stays once shown. Any view not in the list below, such as
                        // Compact, is replaced by Paused, while the listed pause sub-screens are
                        // kept.
                        UIManager.ActiveUIView = uIManager.UIViews["GameOver"];
                    }
                    else if (UIManager.ActiveUIView != uIManager.UIViews["SaveWorld"] &&
                            UIManager.ActiveUIView != uIManager.UIViews["PLoadWorld"] &&
                            UIManager.ActiveUIView != uIManager.UIViews["GameOver"] &&
                            UIManager.ActiveUIView != uIManager.UIViews["Export"] &&
                            UIManager.ActiveUIView != uIManager.UIViews["Import"] &&
                            UIManager.ActiveUIView != uIManager.UIViews["Editor"] &&
                            UIManager.ActiveUIView != uIManager.UIViews["PausedOptions"])
                    {
                        UIManager.ActiveUIView = uIManager.UIViews["Paused"];
                    }

                    // The editor's portrait is the editable creature, rendered fresh each paused
                    // frame.
                    if (UIManager.ActiveUIView == uIManager.UIViews["Editor"])
                        if (editableCreature != null)
                            uIManager.creatureDisplaySprite = displaySpriteRenderer.Draw(editableCreature);

                    DrawUIManager_Standalone(true);
                    break;
            }
            // Clears leftButtonDown only when the physical button is up and the form has not
            // reported a click. A click that started and ended between frames therefore still
            // counts as held.
            if (gMouse.mouseState.LeftButton != Microsoft.Xna.Framework.Input.ButtonState.Pressed) 
                if (!gMouse.leftClickEventDetected) 
                    gMouse.leftButtonDown = false;

            // Lets the next frame treat "down now but not before" as a fresh press.
            gMouse.leftButtonWasDown = gMouse.leftButtonDown;
            oldGameState = GameState;
        }

        /// <summary>
        /// Draws the UI manager standalone
        /// </summary>
        private void DrawUIManager_Standalone(bool drawCurser)
        {
            // Sprite batch used for screens without the 3D world. The cursor is drawn only when
            // asked for and when the None view is not active.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            uIManager.Draw(GraphicsDevice);
            if (drawCurser) if (UIManager.ActiveUIView != uIManager.UIViews["None"]) cursor.Draw(this, gameForm, gMouse, CurrentInteractionTool, totalRealSeconds, spliceToolOn);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws the game.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        private void DrawGame(GameTime gameTime)
        {
            // Camera matrices are built first, because the render targets, picking ray and status
            // bar projections all use them this frame.
            world.cCamera.CreateCameraMatrices();

            // Perform RenderTarget rendering operations (i.e. Minimap; CreatureThumbnail; SpeciesChart; CreatureEnergyGraph)
            DrawRenderTargets(gameTime);

            // Clears again because the render target passes above leave the back buffer to be
            // redrawn.
            graphics.GraphicsDevice.Clear(world.currentBackgroundSetting.FogColour);

            // The overlay lists are rebuilt by the picking pass below.
            behaviorSpriteManager.Clear();
            creatureStatusBars.Clear();
            debugTextBoards.Clear();
            int renderThreadCount = 0;

            Ray cursorRay = TrianglePicker.CalculateCursorRay(GraphicsDevice.Viewport, world.cCamera.ProjectionMatrix, world.cCamera.ViewMatrix, new Vector2(gMouse.mousePositionX, gMouse.mousePositionY));
            bool currentlyClickingEntity = false;
            // Picking runs before PrepareDraw. It may change selectedEntity and start the move or
            // splice tool for this frame.
            collideRayWithEntities(ref cursorRay, ref currentlyClickingEntity);
            float totalRadiation = 0f;

            world.PrepareDraw(selectedEntity, selectedCreature, SelectionMode, ref renderThreadCount, ref totalRadiation);
            // Radiation sound volume is 0.2 per unit of total radiation, capped at 1. For example,
            // 3 gives 0.6 and 7 gives 1.
            this.soundPlayer.SetVolume(SFX.RadiationGun, MathHelper.Clamp(totalRadiation * 0.2f, 0f, 1f));

            #region Move Tool Behaviour

            // Uses the previous frame's tool state, so the click that picked a creature up is not
            // also read as the drop. A drop needs a fresh press, no UI focus and no splice in
            // progress.
            if (wasMoveToolOn)
            {
                if (gMouse.leftButtonDown)
                {
                    if (!gMouse.leftButtonWasDown)
                    {
                        if (UIManager.ActiveFocus == null)
                        {
                            if (!spliceToolOn)
                            {
                                if (moveToolOn)
                                {
                                    if (oldCreatureBeingMoved != null)
                                    {
                                        oldCreatureBeingMoved.brain.ReevaluateSituation();

                                        // Dropped inside the nursery: a living creature is
                                        // captured. A corpse only gets a message and is not added.
                                        if (world.Nursery.WithinNursery(oldCreatureBeingMoved._positionWithHeight))
                                        {
                                            if (!world.Nursery.Creatures.Contains(creatureBeingMoved))
                                            {
                                                if (oldCreatureBeingMoved.FiniteStateMachine != CreatureFSM.Dead)
                                                {
                                                    world.Nursery.AddCreature(oldCreatureBeingMoved, null);
                                                    uIManager.MessagingHandler.AddMessage("You captured a " + oldCreatureBeingMoved.species.Name.ToString() + "!", true, new Vector3(1f, 1f, 0f));
                                                    //Check if nursery empty:
                                                    bool nurseryEmpty = true;

                                                    // The nursery target counts as empty when every gene
                                                    // truncates to 0. For example, 0.7 counts as 0.
                                                    foreach (float gene in world.Nursery.TargetGenome.GeneticValues)
                                                    {
                                                        if ((int)gene != 0) nurseryEmpty = false;
                                                    }

                                                    if (nurseryEmpty)
                                                    {
                                                        // The first capture into an empty nursery becomes
                                                        // its breeding target, and the prioritiser is
                                                        // pointed at the same genome.
                                                        world.Nursery.TargetGenome.CopyFrom(oldCreatureBeingMoved.Genome, 0f, world.cData);
                                                        world.Nursery.Prioritiser.TargetGenome = world.Nursery.TargetGenome;
                                                    }

                                                    oldCreatureBeingMoved.highlightTint.ApplyHighlight(HighlightCause.BeingCaptured, false);
                                                }
                                                else
                                                {
                                                    uIManager.MessagingHandler.AddMessage("You captured a corpse! Why did you capture a corpse?", true, new Vector3(1f, 1f, 0f));
                                                }

                                            }


                                        }
                                        else
                                        {
                                            // Dropped outside the nursery after having been in it
                                            // counts as a release.
                                            if (world.Nursery.Creatures.Contains(creatureBeingMoved))
                                            {
                                                uIManager.MessagingHandler.AddMessage("You released a " + oldCreatureBeingMoved.species.Name.ToString() + " into the wild!", true, new Vector3(1f, 1f, 0f));
                                                oldCreatureBeingMoved.highlightTint.ApplyHighlight(HighlightCause.BeingReleased, false);
                                            }
                                        }
                                    }

                                    if (currentlyImporting)
                                    {
                                        currentlyImporting = false;
                                        if (oldCreatureBeingMoved != null)
                                        {
                                            oldCreatureBeingMoved.brain.Reset();

                                            // Extra copies are numberToImport - 1, limited by
                                            // remaining room under the cap. For example, 5 to
                                            // import with a cap of 500 and 498 creatures gives
                                            // min(4, 2) = 2. A negative result adds none.
                                            int totalCreatureToAdd = Math.Min(numberToImport - 1, ProfileOptions.creatureTotalCap - world.creatureList.Count);

                                            for (int i = 0; i < totalCreatureToAdd; i++)
                                            {
                                                // Each copy is a single-parent child of the dropped
                                                // creature, placed at its position and added to its
                                                // species with a reset brain.
                                                Creature newCreature = world.creatureList.GetCreatureFromQueue().InitialiseSingleParent(world.cData, oldCreatureBeingMoved);
                                                newCreature.AddToWorld(world, oldCreatureBeingMoved);
                                                newCreature._position = oldCreatureBeingMoved._position;
                                                world.creatureList.Add(newCreature, oldCreatureBeingMoved.species);
                                                newCreature.brain.Reset();
                                            }
                                        }
                                    }

                                }
                                // A creature left outside the nursery is removed from the
                                // nursery's list if it is still in it.
                                if (!world.Nursery.WithinNursery(oldCreatureBeingMoved._positionWithHeight))
                                    if (world.Nursery.Creatures.Contains(oldCreatureBeingMoved))
                                        world.Nursery.RemoveCreature(oldCreatureBeingMoved);
                                // Any fresh click handled while the tool was on ends it and clears
                                // the selection.
                                selectedEntity = null;
                                moveToolOnInitialPick = false;
                                moveToolOn = false;
                                creatureBeingMoved = null;
                            }
                        }
                    }
                }
            }
            else
            {
                // A fresh click on empty ground, with no UI focus and no splice in progress,
                // clears the selection and the move tool.
                if (!currentlyClickingEntity)
                {
                    if (gMouse.leftButtonDown)
                    {
                        if (!gMouse.leftButtonWasDown)
                        {
                            if (UIManager.ActiveFocus == null)
                            {
                                if (!spliceToolOn)
                                {
                                    selectedEntity = null;
                                    moveToolOnInitialPick = false;
                                    moveToolOn = false;
                                    creatureBeingMoved = null;
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            // Moves the carried creature to the cursor and handles a pick that ended without a
            // creature.
            UpdateMoveTool(cursorRay, world);

            // Every creature not being carried settles 0.05 per frame, taking 20 frames from 1 to
            // 0. The else belongs to the inner if and clamps values at or below 0 to 0.
            foreach (Creature critter in world.creatureList)
                if (critter != creatureBeingMoved)
                    if (critter.beingLifted > 0) critter.beingLifted -= 0.05f;
                    else critter.beingLifted = 0;

            // Stored for the next frame's drop check.
            wasMoveToolOn = moveToolOn;

            // The world, particles and game components are drawn before the sprite batch overlay.
            // The console is cleared only after its text has been drawn.
            world.Draw(GraphicsDevice);
            world.particleManager.Draw(GraphicsDevice, world.cCamera.ViewMatrix, world.cCamera.ProjectionMatrix);
            base.Draw(gameTime);
            DrawSpriteBatch();
            console.Clear();
        }

        /// <summary>
        /// Handles picking logic when determining what the mouse cursor interacts with in 3D space via AABB collision.
        /// </summary>
        private void collideRayWithEntities(ref Ray cursorRay, ref bool currentlyClickingEntity)
        {
            // Hover state is rebuilt from scratch each frame.
            semiSelectedSpecies = null;
            semiSelectedCreature = null;
            foreach (Creature critter in world.creatureList)
            {
                if (EntityCollidesWithRay(cursorRay, critter))
                {
                    currentlyClickingEntity = true;
                    CreatureRespondToMouse(critter);
                }
                // Inside the loop, so any creature in the world resets splice state when another
                // tool is chosen. With no creatures, the reset does not run.
                if (CurrentInteractionTool != InteractionTool.Splice)
                {
                    spliceToolOn = false;
                    wasSpliceToolOn = false;
                    spliceDNA = null;
                }

                behaviorSpriteManager.Update(GraphicsDevice, world, critter);
                
                float foetusCost;

                // Shows the birth cost still to be paid. A pregnant creature's progress is
                // subtracted from the full cost.
                if (!critter.isPregnant)
                {
                    foetusCost = critter.Phenotype.birthEnergyCost;
                }
                else
                {
                    foetusCost = critter.Phenotype.birthEnergyCost - critter.Pregnancy.Value;
                }

                // Projects a point two bounding radii above the creature into screen space. Z is
                // depth, used later to size the bars.
                Vector3 projection = this.GraphicsDevice.Viewport.Project(new Vector3(critter._position.X, critter._position.Y + critter.BoundingSphere.Radius * 2, critter._position.Z), this.world.cCamera.ProjectionMatrix, this.world.cCamera.ViewMatrix, Matrix.Identity);

                if (critter.highlightLevel > 0)
                {
                    if (critter.FiniteStateMachine != CreatureFSM.Dead)
                    {
                        // Only highlighted creatures get bars. Living ones pass their health and
                        // energy pairs and the remaining birth cost, with flag 0.
                        creatureStatusBars.Add(new KeyValuePair<float[], Vector3>(new float[]{critter.Health.Value, critter.MaximumHealth, critter.Energy.Value, critter.MaximumEnergy, foetusCost, 0}, projection));
                    }
                    else
                    {
                        // Dead creatures show biomass scaled by 0.2, with flag -1 choosing the
                        // red-only drawing.
                        creatureStatusBars.Add(new KeyValuePair<float[], Vector3>(new float[]{critter.Biomass.Value * 0.2f, critter.MaximumBiomass * 0.2f, 0, 0, 0, -1}, projection));
                    }
                }
            }
            foreach (Fence fence in world.fenceList.Fences)
            {
                bool selectionCircleCreated = false;
                // The first post under the cursor highlights its fence and, while the button is
                // held, becomes the selection. The loop then stops, so later posts are not
                // checked. Posts before it reset the fence tint on the way.
                foreach (FencePost fenceEnd in fence.Posts)
                {
                    if (EntityCollidesWithRay(cursorRay, fenceEnd))
                    {
                        if (gMouse.leftButtonDown) { selectedEntity = fenceEnd; currentlyClickingEntity = true; }
                        world.terrain.semiHighlightCircle = new Vector3(fenceEnd._position.X, fenceEnd._position.Z, fenceEnd.SelectionCircleSize);
                        fenceEnd.Parent.HighlightTint = Vector3.One * 2;
                        if (fenceEnd == selectedEntity) selectionCircleCreated = true;
                        break;
                    }
                    else if (fenceEnd == selectedEntity) selectionCircleCreated = true;
                    fenceEnd.Parent.HighlightTint = Vector3.Zero;
                }
                // The fence that owns the selected post gets a tint with red and green set to 4.
                if (selectionCircleCreated)
                {
                    fence.HighlightTint = Vector3.UnitX * 4 + Vector3.UnitY * 4;
                    
                }

            }

            foreach (ClimateDevice device in world.deviceList)
            {
                // The first device under the cursor is highlighted, and selected while the button
                // is held. The loop then stops, so devices after it keep their tint from the
                // previous frame.
                if (EntityCollidesWithRay(cursorRay, device))
                {
                    if (gMouse.leftButtonDown) { selectedEntity = device; currentlyClickingEntity = true; }
                    world.terrain.semiHighlightCircle = new Vector3(device._position.X, device._position.Z, device.SelectionCircleSize);
                    device.HighlightTint = Vector3.One * 2;
                    break;
                }

                device.HighlightTint = Vector3.Zero;
                // A selected device that is not hovered gets the full highlight circle on the
                // terrain.
                if (device == selectedEntity) 
                {
                    world.terrain.highlightCircle = new Vector3(device._position.X, device._position.Z, device.SelectionCircleSize);
                }
                

            }
            // The nursery is tested last, and can take the selection from a creature or fence
            // picked above.
            if (EntityCollidesWithRay(cursorRay, world.Nursery)) {if (gMouse.leftButtonDown) { selectedEntity = world.Nursery; currentlyClickingEntity = true; }}


        }

        /// <summary>
        /// Implements simple picking and moving functionality for creatures.
        /// </summary>
        private void UpdateMoveTool(Ray cursorRay, World.World world)
        {
            if (moveToolOn)
            {
                if (creatureBeingMoved != null)
                {
                    // The carried creature goes to the point where the cursor ray meets the
                    // terrain, found as camera position plus direction times hit distance. If the
                    // ray misses the terrain, it goes to the origin.
                    float? intersection = world.terrain.GetIntersection(cursorRay);
                    if (intersection != null) creatureBeingMoved._position = (world.cCamera._position) + (cursorRay.Direction * (float)intersection);
                    else creatureBeingMoved._position = Vector3.Zero;
                    // Lift rises by 0.05 per frame up to 1, taking 20 frames from 0.
                    if (creatureBeingMoved.beingLifted < 1) creatureBeingMoved.beingLifted += 0.05f; else creatureBeingMoved.beingLifted = 1;

                    // Remembered so the drop, capture and import steps still reach it after
                    // creatureBeingMoved is cleared.
                    oldCreatureBeingMoved = creatureBeingMoved;
                }
                else
                {
                    // The tool is on with no creature to carry, so it ends at once. A pending
                    // import still spawns its copies from the last carried creature.
                    if (oldCreatureBeingMoved != null) oldCreatureBeingMoved.brain.ReevaluateSituation();
                    moveToolOn = false;
                    if (currentlyImporting)
                    {
                        currentlyImporting = false;
                        if(oldCreatureBeingMoved != null)
                        {
                            oldCreatureBeingMoved.brain.Reset();

                            // Same limit as in the drop path: numberToImport - 1 copies, capped by
                            // free room under the creature cap.
                            int totalCreatureToAdd = Math.Min(numberToImport - 1, ProfileOptions.creatureTotalCap - world.creatureList.Count);

                            for (int i = 0; i < totalCreatureToAdd; i++)
                            {
                                Creature newCreature = world.creatureList.GetCreatureFromQueue().InitialiseSingleParent(world.cData, oldCreatureBeingMoved);
                                newCreature.AddToWorld(world, oldCreatureBeingMoved);
                                newCreature._position = oldCreatureBeingMoved._position;
                                world.creatureList.Add(newCreature, oldCreatureBeingMoved.species);
                                newCreature.brain.Reset();
                            }
                        }
                    }
                }
                // A fresh press while the tool is on clears the initial-pick flag and plays a
                // click.
                if (gMouse.leftButtonDown)
                {
                    if (!gMouse.leftButtonWasDown)
                    {
                        moveToolOnInitialPick = false;
                        soundPlayer.PlayOnce(SFX.UI_Click1);
                    }
                }
            }
        }

        /// <summary>
        /// Queues information to the spritebatch and draws with the UI Manager.
        /// </summary>
        private void DrawSpriteBatch()
        {
            // The overlay uses default sprite batch settings. Status bars and behaviour sprites
            // come first, then the UI, then console text at (20, 150), then the cursor unless the
            // None view is active.
            spriteBatch.Begin();
            Draw_CreatureInfoBoards();
            uIManager.Draw(GraphicsDevice);
            spriteBatch.DrawString(genericFont, console.ReturnConsoleText(), new Vector2(20f, 150f), Color.Yellow);
            
            if (UIManager.ActiveUIView != uIManager.UIViews["None"]) cursor.Draw(this, gameForm, gMouse, CurrentInteractionTool, totalRealSeconds, spliceToolOn);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws RenderTargets that need to be drawn per-frame.
        /// </summary>
        private void DrawRenderTargets(GameTime gameTime)
        {
            // Per-frame render targets: the satellite map, water reflection, fertility-temperature
            // map and its backup. The blend maps last, because they read the fertility-temperature
            // map produced here.
            terrainGlobalImage = world.DrawSatMap(GraphicsDevice, world.terrain);
            world.waterPlane.DrawRenderTarget_Reflection(GraphicsDevice, world.skyDome, world.cCamera.CameraMatrices, world.totalSimulationTime);
            world.climate.RenderFertilityTemperatureMap(GraphicsDevice, gameTime, world.heightMap.Texture, world.gameSpeedMultiplier, world.waterPlane.waterHeightRatio);
            world.climate.TakeFertilityTemperatureBackup(GraphicsDevice, world.cCamera.temperature);

            DrawRenderTarget_AllCreatureThumbnails();
            uIManager.DrawRenderTarget_SpeciesHistoryGraph(world.speciesList);


            // The energy graph is only drawn while a creature is selected.
            if (selectedCreature != null)
            {
                uIManager.DrawRenderTarget_CreatureEnergyGraph();
            }

            world.terrain.GenerateBlendPassMaps(GraphicsDevice, world.climate.FertilityTemperatureMap, world.totalSimulationTime, world.eData);
            oldSelectedCreature = selectedCreature;
        }


        /// <summary>
        /// Checks the ray passed in to determine if it is intersecting an Entity and if the conditions are right to register it as "hit".
        /// </summary>
        /// <param name="cursorRay">The Ray to be tested for intersection.</param>
        /// <param name="entityBeingChecked">The Entity being tested for intersection with the Ray.</param>
        /// <returns>True if the Entity has been selected for editting.</returns>
        private bool EntityCollidesWithRay(Ray cursorRay, ISelectable entityBeingChecked)
        {
            // Any UI focus blocks every pick. Otherwise a hit is any intersection of the ray with
            // the entity's bounding sphere.
            if (UIManager.ActiveFocus == null)
                if (cursorRay.Intersects(entityBeingChecked.BoundingSphere) != null)
                    return true;
            return false;
        }

        /// <summary>
        /// Handles picking logic once a Creature has been determined to be colliding with the mouse cursor.
        /// </summary>
        /// <param name="entityBeingChecked">The Creature being selected/edditted.</param>
        private void CreatureRespondToMouse(Creature entityBeingChecked)
        {
            // Runs while the button is held, not only on a fresh press. Dragging across creatures
            // therefore selects each one in turn, and selectedCreature below is already the new
            // one.
            if (gMouse.leftButtonDown)
            {
                Creature secondSpliceTarget = null;
                if (selectedCreature != entityBeingChecked)
                {
                    // While a splice is pending, clicking another creature marks it as the splice
                    // target instead of changing the selection.
                    if (!spliceToolOn)
                    {
                        selectedEntity = entityBeingChecked;
                        selectedSpecies = selectedCreature.species;
                        selectedSpeciesIndex = world.speciesList.IndexOf(selectedSpecies);
                    }
                    else secondSpliceTarget = entityBeingChecked;
                }
                // Tool actions fire once per fresh press.
                if (!gMouse.leftButtonWasDown)
                {
                    switch (CurrentInteractionTool)
                    {
                        case InteractionTool.None:
                            soundPlayer.PlayOnce(SFX.UI_Click1);
                            break;
                        case InteractionTool.Move:
                            // Starts carrying the selected creature, or the hovered one if nothing
                            // is selected.
                            if (!moveToolOn){ soundPlayer.PlayOnce(SFX.UI_Click1); moveToolOn = true; moveToolOnInitialPick = true;
                                if (selectedCreature != null) { creatureBeingMoved = selectedCreature; }
                                else if (semiSelectedCreature != null) { creatureBeingMoved = semiSelectedCreature; }
                            }
                            break;
                        case InteractionTool.Feed:
                            // Queues 100 energy as feeding.
                            float pullableFood = 100f;
                            selectedCreature.Energy.QueueChange(EnergyDeltaType.BeingFed, pullableFood);
                            selectedCreature.CurrentAction = ActionType.BEING_FED;

                            selectedCreature.highlightTint.ApplyHighlight(HighlightCause.BeingFed, true);
                            soundPlayer.PlayOnce(SFX.UI_Click2);
                            break;
                        case InteractionTool.Kill:
                            // Damage shrinks with armour. For example, armour 0 gives 100 and
                            // armour 3 gives 25. It is queued against both biomass and health.
                            float damage = 100 / (selectedCreature.Phenotype.Skin.Armour + 1);
                            selectedCreature.Biomass.QueueChange(BiomassDeltaType.Damage, damage);
                            selectedCreature.Health.QueueChange(HealthDeltaType.Damage, -damage);
                            selectedCreature.CurrentAction = ActionType.OW;
                            selectedCreature.highlightTint.ApplyHighlight(HighlightCause.TakingDamage, true);
                            world.particleManager.attackParticles.AddParticle(selectedCreature._positionWithHeight,Vector3.Zero);
                            soundPlayer.PlayOnce(SFX.UI_Click2, 1f, -0.5f, 0);
                            break;
                        case InteractionTool.Splice:
                            // The first click stores the selected creature's genes and turns
                            // splicing on. wasSpliceToolOn is still false on that click, so
                            // nothing is applied until a later fresh click.
                            if (!spliceToolOn)
                            {
                                spliceDNA = new Genome(world.cData, world.sData);
                                spliceDNA.GeneticValues = selectedCreature.GeneticValues;
                                spliceToolOn = true;
                                soundPlayer.PlayOnce(SFX.UI_Click1);
                            }
                            if (spliceToolOn&&wasSpliceToolOn)
                            {
                                if (secondSpliceTarget != null)
                                {
                                    // Puts the stored genes at the front of the target's last-mate
                                    // genome and marks it no longer a virgin.
                                    secondSpliceTarget.lastMateGenome.GeneticValues.InsertRange(0, spliceDNA.GeneticValues);
                                    secondSpliceTarget.Specimen.isVirgin = false;
                                    secondSpliceTarget.CurrentAction = ActionType.BEING_SPLICED;
                                    secondSpliceTarget.highlightTint.ApplyHighlight(HighlightCause.BeingSpliced, true);
                                    soundPlayer.PlayOnce(SFX.UI_Click2);
                                }
                            }
                            wasSpliceToolOn = spliceToolOn;
                            break;
                        case InteractionTool.Revive:
                            // Queues a full heal for any creature. Only a dead one is reset to
                            // Idle and added back to its species.
                            selectedCreature.Health.QueueChange(HealthDeltaType.BeingRevived, selectedCreature.MaximumHealth);
                            if (selectedCreature.FiniteStateMachine == CreatureFSM.Dead)
                            {
                                selectedCreature.brain.Reset();
                                selectedCreature.FiniteStateMachine = CreatureFSM.Idle;
                                selectedCreature.CurrentAction = ActionType.ITS_ALIIIIVE;
                                selectedCreature.species.AddCreature(selectedCreature);
                                // Reviving a member of an extinct species moves the species from
                                // the extinct list back into the live list and sets timeExtinction
                                // to 0.
                                if (selectedCreature.species.isExtinct)
                                {
                                    Species oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller = selectedCreature.species;
                                    oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller.timeExtinction = 0;
                                    world.speciesList.Add(oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller);
                                    world.speciesList.Extinct.Remove(oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller);
                                    // Walks up the Parent chain to the root, clearing the extinct
                                    // flag on every ancestor.
                                    for(; oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller != null; oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller = oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller.Parent)
                                    {
                                        oldestAncestorThatIsntExtinctThatILoveToCallLifeKiller.isExtinct = false;
                                    }
                                }
                            }
                            soundPlayer.PlayOnce(SFX.UI_Click2);
                            break;
                    }
                }
                else
                {
                    // Irradiate acts on every held frame after the first, adding 0.02 mutation
                    // rate per frame. For example, one second at 60 frames per second adds about
                    // 1.2.
                    if (CurrentInteractionTool == InteractionTool.Irradiate)
                    {
                        selectedCreature.CurrentAction = ActionType.BEING_IRRADIATED;
                        selectedCreature.Specimen.mutationRate += 0.02f;
                        selectedCreature.highlightTint.ApplyHighlight(HighlightCause.BeingIrradiated, true);
                        selectedCreature.highlightTint.AddCumulative(0.05f);
                    }
                }
            }
            // Hover feedback: in Creature mode a circle is drawn under the creature; in Species
            // mode its species is semi-selected unless it is already the selected one.
            if (SelectionMode == SelectionMode.Creature) world.terrain.semiHighlightCircle = new Vector3(entityBeingChecked._position.X, entityBeingChecked._position.Z, entityBeingChecked.SelectionCircleSize);
            else if (SelectionMode == SelectionMode.Species) if (entityBeingChecked.species != selectedSpecies) semiSelectedSpecies = entityBeingChecked.species;
            entityBeingChecked.highlightLevel = 1;
            semiSelectedCreature = entityBeingChecked;
        }

        /// <summary>
        /// Draws UI Panels above Creatures in a designated radius from the camera
        /// in accordance with the color path set by SelectionColourState.
        /// </summary>
        private void Draw_CreatureInfoBoards()
        {
            behaviorSpriteManager.Draw(spriteBatch);
            foreach (KeyValuePair<float[], Vector3> bar in creatureStatusBars)
            {
                // Size comes from depth: (1 − Z) × 150 − 0.1, clamped to [0, 0.7], then doubled.
                // For example, Z = 0.995 gives 1.3, and Z = 0.999 gives 0.1, which is below the
                // 0.2 cutoff and hidden.
                float size = MathHelper.Max(MathHelper.Min((1 - bar.Value.Z) * 150 - 0.1f, 0.7f), 0) * 2;
                if (size > 0.2)
                { 
                    // Living bars: health over its red maximum on the first row, energy over its
                    // maximum on the second row, 4 × size pixels lower. Widths are value / 50
                    // times size.
                    if (bar.Key[5] == 0){
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1, bar.Value.Y + 1), null, Color.DarkRed, 0f, new Vector2(0, 0), new Vector2(size * bar.Key[1] / 50, size * (float)1), SpriteEffects.None, 1);
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1, bar.Value.Y + 1), null, Color.LimeGreen, 0f, new Vector2(0, 0), new Vector2(size * bar.Key[0] / 50, size * (float)1), SpriteEffects.None, 1);
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1, bar.Value.Y + 1 + 4 * size), null, Color.DarkSlateBlue, 0f, new Vector2(0, 0), new Vector2(size * bar.Key[3] / 50, size * (float)1), SpriteEffects.None, 1);
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1, bar.Value.Y + 1 + 4 * size), null, Color.Cyan, 0f, new Vector2(0, 0), new Vector2(size * bar.Key[2] / 50, size * (float)1), SpriteEffects.None, 1);
                        // The birth-cost segment is drawn no wider than current health and aligned
                        // to the end of the health bar. It turns lime when the cost exceeds
                        // health.
                        Color c = Color.Coral; if (bar.Key[4] > bar.Key[0]) c = Color.LimeGreen;
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1 + (size * bar.Key[0] / 50 - (Math.Min(size * bar.Key[4] / 50, size * bar.Key[0] / 50))) * 4, bar.Value.Y + 1), null, c, 0f, new Vector2(0, 0), new Vector2(Math.Min(size * bar.Key[4] / 50, size * bar.Key[0] / 50), size * (float)1), SpriteEffects.None, 1);
                    } else
                    { 
                        // Dead bars use value / 25, so biomass bars are twice as wide per unit as
                        // the living bars.
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1, bar.Value.Y + 1), null, Color.DarkRed, 0f, new Vector2(0, 0), new Vector2(size * bar.Key[1] / 25, size * (float)1), SpriteEffects.None, 1);
                        spriteBatch.Draw(blankSprite, new Vector2(bar.Value.X + 1, bar.Value.Y + 1), null, Color.Red, 0f, new Vector2(0, 0), new Vector2(size * bar.Key[0] / 25, size * (float)1), SpriteEffects.None, 1);
                    }
                }
            }
            foreach (KeyValuePair<string, Vector3> board in debugTextBoards)
            {
                // Same depth formula without doubling and with a 0.1 cutoff. The text is centred
                // on its point and drawn at twice the computed size.
                float size = MathHelper.Max(MathHelper.Min((1 - board.Value.Z) * 150 - 0.1f, 0.7f), 0);
                if (size > 0.1)
                {
                    spriteBatch.DrawString(genericFont, board.Key, new Vector2(board.Value.X, board.Value.Y), Color.White, 0, (genericFont.MeasureString(board.Key)) / 2, size * 2, SpriteEffects.None, 1);
                }
            }
        }

        /// <summary>
        /// Draws all the renderTargets on every frame.
        /// </summary>
        private void DrawRenderTarget_AllCreatureThumbnails()
        {

            // In Creature mode the UI's static selected creature mirrors this one. A thumbnail is
            // rendered only while it is active.
            if (this.SelectionMode == SelectionMode.Creature)
            {
                UIManager.selectedCreature = selectedCreature;
                if (selectedCreature != null)
                {
                    uIManager.creatureDisplaySprite = displaySpriteRenderer.Draw(selectedCreature);
                    if (selectedCreature.isActive) selectedCreature.Thumbnail = thumbnailSpriteRenderer.Draw(selectedCreature);
                }
                else
                {
                    uIManager.creatureDisplaySprite = null;
                }
            }
            else
            {
                // In other modes the portrait is either the specific creature the UI asks for or
                // the species average display creature.
                if (UIManager.displaySpecificCreature)
                {
                    uIManager.creatureDisplaySprite = displaySpriteRenderer.Draw(UIManager.selectedCreature);
                    UIManager.selectedCreature.Thumbnail = thumbnailSpriteRenderer.Draw(UIManager.selectedCreature);
                }
                else
                {
                    uIManager.creatureDisplaySprite = displaySpriteRenderer.Draw(speciesAverageCreature, false);
                    speciesAverageCreature.Thumbnail = thumbnailSpriteRenderer.Draw(speciesAverageCreature, false);
                }
                // In Species mode with a species selected, the UI is pointed at the average
                // display creature.
                if (this.SelectionMode == SelectionMode.Species)
                    if (selectedSpecies != null) { UIManager.selectedCreature = speciesAverageCreature; }
            }
            // Checked last, so the Nursery view overrides the portraits chosen above with the
            // nursery's average and target creatures, or null when they are inactive.
            if (UIManager.ActiveUIView == uIManager.UIViews["Nursery"])
            {
                if (world.Nursery.AverageCreatureIsActive) uIManager.creatureDisplaySprite = displaySpriteRenderer.Draw(world.Nursery.AverageCreature); else uIManager.creatureDisplaySprite = null;
                if (world.Nursery.TargetCreatureIsActive) uIManager.nurseryTargetDisplaySprite = world.Nursery.TargetCreatureRenderer.Draw(world.Nursery.TargetCreature); else uIManager.nurseryTargetDisplaySprite = null;
            }

        }

        //The game window as a Windows Form, used for mouse click events and the cursor.
        System.Windows.Forms.Form gameForm;

        /// <summary>
        /// Sets the Gamewindow to use mouseclick events when they occur so they're stored rather than ignored.
        /// </summary>
		private void gameForm_Click(object sender, EventArgs e)
        {
            // Latches left and right clicks from the form, so a click that happens between Update
            // calls is not lost. The end of Draw reads the left flag.
            if (((System.Windows.Forms.MouseEventArgs)e).Button == System.Windows.Forms.MouseButtons.Left)
                gMouse.leftClickEventDetected = true;
            if (((System.Windows.Forms.MouseEventArgs)e).Button == System.Windows.Forms.MouseButtons.Right)
                gMouse.rightClickEventDetected = true;
        }

    }
}
