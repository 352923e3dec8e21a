/*
 * Builds every screen of the game's interface once at startup, then draws and updates whichever
 * screen is active. Each screen is a UIView stored by name in UIViews, and each control that code
 * reads later is stored by name in ControlAccess; controls that take mouse or keyboard input are
 * also added to ControlActives. Each frame, Draw clears the hover and focus flags and then draws
 * the HUD, the active view, the stat pop-ups and the messages, so the controls drawn set those
 * flags again. The per-view update methods read button releases and either switch ActiveUIView or
 * set game.GameState. Alongside the views, two graphs are rendered into render targets, and the
 * world options are copied between their inputs and WorldOptions in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.UI
{
    public partial class UIManager
    {
        /// <summary>
        /// The screen being shown; Game1 sets it from the game state and the views switch it.
        /// </summary>
        public static UIView ActiveUIView;

        /// <summary>
        /// The in-game HUD, drawn under the active view while the game runs.
        /// </summary>
        public static UIView SharedGameUIView;

        /// <summary>
        /// The control under the mouse in the last drawn frame, or null. Draw clears it at the start
        /// of each frame and the first hovered control takes it; while it is set, the game ignores
        /// the mouse in the world.
        /// </summary>
        public static Control ActiveFocus;

        /// <summary>
        /// The stat label under the mouse in the last drawn frame, and the labels whose pop-ups were
        /// pinned by a click.
        /// </summary>
        public static StatLabel ActiveStatLabel;
        /// <summary>
        /// Draw walks this list every frame with a count that labels lower when they drop out of
        /// it, and a hovered label that is already in the list is not drawn a second time as an
        /// unpinned pop-up.
        /// </summary>
        public static List<StatLabel> CoupledStatLabels = new List<StatLabel>();

        /// <summary>
        /// Tint of every panel; the selection mode changes it (creature blue, species orange,
        /// ecosystem green). Creature is the starting mode.
        /// </summary>
        public static Color UIColour = new Color(0.6f, 0.8f, 1f);
        public static Color UIFontColour = Color.White;

        /// <summary>
        /// Filled by LoadContent; the order of the loads sets each texture's index.
        /// </summary>
        public static List<Texture2D> GroupBoxDesigns = new List<Texture2D>();
        /// <summary>
        /// These lists follow the same index rule. GroupBoxDesigns[1] is the map preview's image,
        /// and GroupBoxDesigns[2] is the plain texture that the graphs, the clade diagram's species
        /// icon and the species bars stretch and tint. Loading the textures in another order
        /// changes what all of those show.
        /// </summary>
        public static List<Texture2D> GroupBoxHeaderDesigns = new List<Texture2D>();
        public static List<Texture2D> GeneIcons = new List<Texture2D>();

        /// <summary>
        /// Set while the satellite map hovers a creature, so the display sprite shows that creature
        /// instead of the species average. Draw clears it at the start of each frame.
        /// </summary>
        public static bool displaySpecificCreature = false;

        // Button sprites shared by every text button.
        Texture2D buttonUpSprite, buttonHoverSprite, buttonDownSprite;

        // The species history graph is drawn into one target from the other, so the old rows can be
        // copied one pixel down; the two swap after each row.
        RenderTarget2D speciesHistoryBackRenderTarget;
        /// <summary>
        /// The graph is 800 pixels wide and 256 rows tall. Each update draws the old graph one row
        /// lower, so the bottom row drops out, and with one row per second of simulation time the
        /// graph shows the last 256 seconds.
        /// </summary>
        const int speciesHistoryGraphWidth = 800;
        const int speciesHistoryGraphHeight = 256;
        /// <summary>
        /// Seconds of simulation time per row of the species history graph.
        /// </summary>
        const float speciesHistoryInterval = 1f;
        /// <summary>
        /// The terrain of the world the graph shows; every built or loaded world has a new one.
        /// </summary>
        QuadTerrain speciesHistoryTerrain;

        // Energy samples (health, energy, biomass) of the creature shown by the energy graph.
        List<Vector3> creatureEnergySamples = new List<Vector3>();
        /// <summary>
        /// The creature whose samples are held. When the selected creature is a different one,
        /// DrawRenderTarget_CreatureEnergyGraph clears the samples and starts again.
        /// </summary>
        Creature creatureEnergyGraphCreature;
        /// <summary>
        /// At two pixels per sample, 256 pixels hold 128 samples. With one sample per 0.5 seconds,
        /// the graph spans the last 64 seconds of simulation time.
        /// </summary>
        const int creatureEnergyGraphWidth = 256;
        const int creatureEnergyGraphHeight = 128;
        const float creatureEnergyInterval = 0.5f;

        // Paths of the specimens offered by the new world screen's exported creature menu, in the
        // menu's order.
        List<string> newWorldExportPaths = new List<string>();

        /// <summary>
        /// The profile's resolutions; the current one is added when it is not among them.
        /// </summary>
        static readonly string[] resolutions = { "800 x 600", "1024 x 768", "1152 x 864", "1280 x 720", "1280 x 800", "1280 x 1024", "1366 x 768", "1440 x 900", "1600 x 900", "1680 x 1050", "1920 x 1080" };

        /// <summary>
        /// The relative size of the X buttons. Each panel places its X button about 0.03 inside its
        /// right edge, for example at 0.32 in a panel 0.35 wide, so the button's right edge sits at
        /// 0.345.
        /// </summary>
        static readonly Vector2 closeButtonSize = new Vector2(0.025f, 0.03f);

        #region Initialise
        /// <summary>
        /// Builds every view and control. Runs from LoadContent, after the textures, the fonts and the
        /// world's camera exist.
        /// </summary>
        private void Initialise(ContentManager Content, Creature blankCreature)
        {
            // Copied before any view is built, because InitialiseHUD reads cCamera.cameraType to
            // choose the camera toggle's tooltip.
            cCamera = world.cCamera;

            // Game1 creates both folders beside the Content folder.
            saveGameDirectory = Path.GetDirectoryName(game.Content.RootDirectory) + @"\Saves";
            // Both are used later as plain string prefixes. A save is written to saveGameDirectory
            // + "\\" + name + ".sav", and exported creatures are listed from
            // saveCreaturesDirectory.
            saveCreaturesDirectory = Path.GetDirectoryName(game.Content.RootDirectory) + @"\Creatures";

            // These must be loaded before the Initialise calls below, because NewButton hands
            // these three fields to every text button it makes.
            buttonUpSprite = Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button");
            buttonHoverSprite = Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Hover");
            buttonDownSprite = Content.Load<Texture2D>("UI\\SmlButtons\\UI_Button_Down");

            // Sized to the back buffer so a whole frame can be resolved into it for the paused
            // views' background. Options_Update creates it again after the resolution changes.
            currentScreenshotRenderTarget = new ResolveTexture2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight, 1, SurfaceFormat.Color);
            // The front and back targets of the species history graph.
            // DrawRenderTarget_SpeciesHistoryGraph draws into one while reading the other's
            // texture, then swaps them.
            speciesHistoryRenderTarget = new RenderTarget2D(GraphicsDevice, speciesHistoryGraphWidth, speciesHistoryGraphHeight, 1, SurfaceFormat.Color);
            speciesHistoryBackRenderTarget = new RenderTarget2D(GraphicsDevice, speciesHistoryGraphWidth, speciesHistoryGraphHeight, 1, SurfaceFormat.Color);
            // A single target for the energy graph, because each update redraws the whole graph
            // from the stored samples rather than from the previous picture.
            creatureEnergyRenderTarget = new RenderTarget2D(GraphicsDevice, creatureEnergyGraphWidth, creatureEnergyGraphHeight, 1, SurfaceFormat.Color);

            // The tints the highlight filter and the creatures' actions colour creatures with.
            HighlightTint.InitialiseSettingDictionary();

            // Added to ControlActives below, so it takes part in input handling like the other
            // active controls. Draw draws it only while the game state is Game.
            MessagingHandler = new GameMessagingHandler(spriteBatch, genericSpriteFont, messageSpriteFont);
            // The handler draws its messages upwards from this point, in pixels.
            MessagingHandler.PositionFormat = Vector2Format.Absolute;
            // A screen fraction turned into pixels, because the position format is Absolute. At
            // 1280 by 720, for example, this is (64, 669.6).
            MessagingHandler.Position = new Vector2(0.05f * screenWidth, 0.93f * screenHeight);
            ControlActives.Add(MessagingHandler);

            // Registered first. Draw returns at once while this view is active, and
            // UltraTimeButton_Update treats it as neutral, so showing it neither starts nor ends
            // ultra time.
            NewView("None", UIViewKey.None);
            // The order of these calls matters. InitialiseMainMenu makes the tree picture that
            // InitialiseUltraTime reuses. InitialisePaused makes the screenshot picture that
            // GameOver, Export and Editor fetch. InitialiseNewWorld and InitialiseLoadWorld create
            // the PausedOptions and PLoadWorld views that the loop below looks up.
            // InitialiseHighlightFilter must run before InitialiseEcosystem, which adds the filter
            // panel to its own view.
            InitialiseMainMenu(Content);
            InitialiseNewWorld(Content);
            InitialiseLoadWorld();
            InitialiseLoading();
            InitialiseOptions();
            // The screenshot picture made here is not placed in any view. After every view exists,
            // the loop below inserts it at index 0 of the four paused views, so that it is drawn
            // first, beneath their panels.
            InitialisePaused();
            InitialiseSaveWorld();
            InitialiseHUD(Content);
            InitialiseCompact();
            InitialiseCreature(blankCreature);
            InitialiseSpecies(blankCreature);
            InitialiseHighlightFilter(blankCreature);
            InitialiseEcosystem(Content);
            InitialiseDevices();
            InitialiseRovers(Content, blankCreature);
            InitialiseNursery(Content);
            InitialiseGameOver();
            InitialiseUltraTime();
            InitialiseExport();
            InitialiseImport();
            InitialiseEditor(blankCreature);

            // The views that show a paused game over its last frame.
            foreach (string key in new string[] { "Paused", "SaveWorld", "PLoadWorld", "PausedOptions" })
                UIViews[key].Controls.Insert(0, ControlAccess["GameScreenshotSprite"]);

            // The game starts on the main menu. From here on, Game1 and the view updates change
            // ActiveUIView.
            ActiveUIView = UIViews["MainMenu"];
        }

        /// <summary>
        /// The title screen: a turning tree picture and a panel of four buttons, which
        /// MainMenu_Update reads by key.
        /// </summary>
        private void InitialiseMainMenu(ContentManager Content)
        {
            UIView view = NewView("MainMenu", UIViewKey.MainMenu);

            // The tree of life turns about its centre, which sits right of the menu; half the screen
            // height across, so it stays clear of the menu and, in ultra time, of the HUD.
            Texture2D tree = Content.Load<Texture2D>("UI\\TreeOfLife");
            // Built by hand rather than with NewPictureBox because it needs a pixel size and a
            // pivot, and because InitialiseUltraTime fetches this same instance by key.
            PictureBox treeOfLife = new PictureBox();
            treeOfLife.Image = tree;
            treeOfLife.Position = new Vector2(0.55f, 0.5f);
            treeOfLife.SizeFormat = Vector2Format.Absolute;
            // A square in pixels. On a screen 720 pixels high, for example, the tree is 360 by
            // 360.
            treeOfLife.Size = new Vector2(0.5f * screenHeight, 0.5f * screenHeight);
            // The pivot is the texture's centre, so a rotation turns the tree in place about its
            // Position rather than about its corner.
            treeOfLife.origin = new Vector2(tree.Width / 2f, tree.Height / 2f);
            ControlAccess.Add("MainMenuBackgroundSprite", treeOfLife);
            view.Controls.Add(treeOfLife);

            GroupBox panel = NewPanel(view, "MainMenuPanel", new Vector2(0.03f, 0.3f), new Vector2(0.2f, 0.36f), GroupBoxStyle.Main_Menu);
            NewHeader(panel, "SPECIES");
            // The buttons are stacked 0.065 apart (0.08, 0.145, 0.21, 0.275). Each is 0.05 tall,
            // which leaves a gap of 0.015, and the last one ends at 0.325.
            NewButton(panel, "MainMenuNewWorldButton", "New World", new Vector2(0.02f, 0.08f), new Vector2(0.16f, 0.05f));
            NewButton(panel, "MainMenuLoadWorldButton", "Load World", new Vector2(0.02f, 0.145f), new Vector2(0.16f, 0.05f));
            NewButton(panel, "MainMenuOptionsButton", "Options", new Vector2(0.02f, 0.21f), new Vector2(0.16f, 0.05f));
            NewButton(panel, "MainMenuQuitButton", "Quit", new Vector2(0.02f, 0.275f), new Vector2(0.16f, 0.05f));
        }

        /// <summary>
        /// The world options panel is shared with the paused options view; the new world's own
        /// settings (seed, starting creatures, nursery) sit in a second panel shown only here.
        /// </summary>
        private void InitialiseNewWorld(ContentManager Content)
        {
            UIView view = NewView("NewWorld", UIViewKey.NewWorld);
            // Created here because the world options panel below is added to both views. That
            // keeps one set of inputs, which PushInputValuesToWorldOptions and
            // PullWorldOptionsToInputs read and write.
            UIView pausedOptionsView = NewView("PausedOptions", UIViewKey.Paused_Options);

            GroupBox panel = NewPanel(view, "NewWorldPanel", new Vector2(0.2f, 0.08f), new Vector2(0.6f, 0.5f), GroupBoxStyle.Basic);
            // The same panel instance sits in two views. NewWorld_Update therefore resets the GO
            // text and the visibility of the size and cap rows on every frame, in case the paused
            // options flow has changed them.
            pausedOptionsView.Controls.Add(panel);
            NewHeader(panel, "World Options");

            // Two columns of nine rows: label, then its input.
            NewOptionRow(panel, "MutationRateLabel", "Mutation Rate", 0, 0).ToolTip = mutationRateMenuToolTip;
            // The NewSpinner arguments are position, width, starting value, minimum, maximum, step
            // and decimal places. For example, this spinner starts at the current global mutation
            // rate, runs from 0 to 100 in steps of 0.1 and shows two decimals.
            NewSpinner(panel, "MutationRateMenu", OptionInputPosition(0, 0), 0.07f, WorldOptions.globalMutationRate, 0f, 100f, 0.1f, 2).ToolTip = mutationRateMenuToolTip;
            NewOptionRow(panel, "SpeciesGeneticRangeLabel", "Species Genetic Range", 0, 1);
            NewSpinner(panel, "SpeciesGeneticRangeMenu", OptionInputPosition(0, 1), 0.07f, WorldOptions.speciesGeneticRange, 0f, 1000f, 1f, 1).ToolTip = "How far a creature may differ from its parent's species and still belong to it.";
            NewOptionRow(panel, "SpeedModifierLabel", "Speed", 0, 2);
            // These four modifiers, and the other modifier and aging spinners, start at 1 instead
            // of reading WorldOptions. PullWorldOptionsToInputs gives them the running world's
            // values when the paused options open.
            NewSpinner(panel, "SpeedModifierMenu", OptionInputPosition(0, 2), 0.07f, 1f, 0f, 100f, 0.1f, 2).ToolTip = "Multiplies how fast creatures move.";
            NewOptionRow(panel, "StaminaModifierLabel", "Stamina", 0, 3);
            NewSpinner(panel, "StaminaModifierMenu", OptionInputPosition(0, 3), 0.07f, 1f, 0f, 100f, 0.1f, 2).ToolTip = "Multiplies how much stamina creatures use when performing tasks.";
            NewOptionRow(panel, "DamageModifierLabel", "Damage", 0, 4);
            NewSpinner(panel, "DamageModifierMenu", OptionInputPosition(0, 4), 0.07f, 1f, 0f, 100f, 0.1f, 2).ToolTip = "Multiplies the damage creatures deal when they attack.";
            NewOptionRow(panel, "AgingRateLabel", "Aging Rate", 0, 5);
            NewSpinner(panel, "AgingRateMenu", OptionInputPosition(0, 5), 0.07f, 1f, 0f, 100f, 0.1f, 2).ToolTip = "Makes creatures age faster (or slower).";
            NewOptionRow(panel, "ClimateLossModifierLabel", "Climate Damage", 0, 6);
            NewSpinner(panel, "ClimateLossModifierMenu", OptionInputPosition(0, 6), 0.07f, 1f, 0f, 100f, 0.1f, 2).ToolTip = "Multiplies the health creatures lose outside their viable temperature range.";
            NewOptionRow(panel, "TemperatureSensitivityLabel", "Temperature Sensitivity", 0, 7);
            NewSpinner(panel, "TemperatureSensitivityMenu", OptionInputPosition(0, 7), 0.07f, WorldOptions.TemperatureSensitivity, 0f, 100f, 0.1f, 2).ToolTip = "How sensitive creatures are to temperature changes. 0 disables sensitivity.";
            NewOptionRow(panel, "FertilitySensitivityLabel", "Fertility Sensitivity", 0, 8);
            NewSpinner(panel, "FertilitySensitivityMenu", OptionInputPosition(0, 8), 0.07f, WorldOptions.FertilitySensitivity, 0f, 100f, 0.1f, 2).ToolTip = "How much the world's fertility affects breeding. 0 removes it.";

            // Column 1 puts its labels at x 0.31 and its inputs at x 0.48, using the same row
            // heights as column 0.
            NewOptionRow(panel, "TreeGrowthRateLabel", "Tree Growth Rate", 1, 0);
            // The tree growth rate has a minimum of 1, while most other spinners go down to 0.
            NewSpinner(panel, "TreeGrowthRateMenu", OptionInputPosition(1, 0), 0.07f, WorldOptions.TreeGrowthRate, 1f, 10000f, 1f, 0).ToolTip = "How long before a tree spawns a child near it.";
            NewOptionRow(panel, "ForestDensityLabel", "Forest Density", 1, 1);
            NewSpinner(panel, "ForestDensityMenu", OptionInputPosition(1, 1), 0.07f, WorldOptions.ForestDensity, 0f, 100f, 1f, 0).ToolTip = "How densely trees grow: 20 is a very dense forest, 5 medium.";
            // Rows 2 and 6 get only their labels here. Their drop-down menus are added after the
            // buttons, with the other drop-downs.
            NewOptionRow(panel, "DynamicFoodEfficiencyLabel", "Dynamic Food Efficiency", 1, 2);
            NewOptionRow(panel, "MeatEfficiencyLabel", "Meat Efficiency", 1, 3);
            NewSpinner(panel, "MeatEfficiencyMenu", OptionInputPosition(1, 3), 0.07f, WorldOptions.MeatEfficiency, 0f, 100f, 0.1f, 2).ToolTip = "The yield obtained from eating meat.";
            NewOptionRow(panel, "VegetationEfficiencyLabel", "Vegetation Efficiency", 1, 4);
            NewSpinner(panel, "VegetationEfficiencyMenu", OptionInputPosition(1, 4), 0.07f, WorldOptions.VegetationEfficiency, 0f, 100f, 0.1f, 2).ToolTip = "The yield obtained from eating vegetation.";
            NewOptionRow(panel, "GrazingEfficiencyLabel", "Grazing Efficiency", 1, 5);
            NewSpinner(panel, "GrazingEfficiencyMenu", OptionInputPosition(1, 5), 0.07f, WorldOptions.GrazingEfficiency, 0f, 100f, 0.1f, 2).ToolTip = "The yield obtained from browsing grass.";
            NewOptionRow(panel, "ReproductionModeLabel", "Reproduction", 1, 6);
            NewOptionRow(panel, "WorldSizeLabel", "World Size", 1, 7);
            // The world size runs from 0.5 to 4 in quarter steps. It is only written back on the
            // new world screen, because PushInputValuesToWorldOptions copies it only in the
            // NewWorld state.
            NewSpinner(panel, "WorldSizeMenu", OptionInputPosition(1, 7), 0.07f, world.worldSize, 0.5f, 4f, 0.25f, 2).ToolTip = "Scales the terrain and the camera's reach.";
            NewOptionRow(panel, "creatureCapLabel", "Creature Cap", 1, 8);
            // The profile value shown here is the one at build time. MainMenu_Update reloads
            // creatureTotalCap into this spinner on each visit to the new world screen.
            NewSpinner(panel, "creatureCapMenu", OptionInputPosition(1, 8), 0.07f, ProfileOptions.creatureTotalCap, 0f, int.MaxValue, 50f, 0).ToolTip = "The most creatures the world holds at once.";

            NewButton(panel, "NewWorldGoButton", "GO", new Vector2(0.38f, 0.44f), new Vector2(0.1f, 0.04f));
            NewButton(panel, "NewWorldBackButton", "BACK", new Vector2(0.49f, 0.44f), new Vector2(0.1f, 0.04f));

            // Drop-down menus last, lower rows first, so an open list is drawn over the rows below.
            NewComboBox(panel, "ReproductionModeMenu", OptionInputPosition(1, 6), new Vector2(0.1f, 0.1f), Enum.GetNames(typeof(WorldOptions.Reproduction))).SelectedIndex = WorldOptions.ReproductionMode;
            // The reproduction menu lists the enum's names in declaration order, so an option's
            // index is the mode's value. That is why SelectedIndex can be set from
            // ReproductionMode and read back as an int.
            NewComboBox(panel, "DynamicFoodEfficiencyMenu", OptionInputPosition(1, 2), new Vector2(0.1f, 0.1f), new string[] { "Yes", "No" }).SelectedItem = ProfileOptions.YesNoFomBool(WorldOptions.DynamicFoodEfficiency);

            // This panel is in the NewWorld view only. The paused options show just the shared
            // panel above, because the seed, the starting creatures and the nursery are fixed once
            // a world exists.
            GroupBox setup = NewPanel(view, "NewWorldSetupPanel", new Vector2(0.2f, 0.6f), new Vector2(0.6f, 0.32f), GroupBoxStyle.Basic);
            NewHeader(setup, "New World");
            NewLabel(setup, null, "World Seed", new Vector2(0.01f, 0.05f));
            // The seed starts at 0 here. MainMenu_Update puts a random seed below 10,000,000 into
            // this spinner each time New World is pressed, and the spinner's maximum of 9,999,999
            // covers that whole range.
            NewSpinner(setup, "NewWorldSeedMenu", new Vector2(0.18f, 0.05f), 0.1f, 0f, 0f, 9999999f, 1f, 0).ToolTip = "The same seed and options always build the same world.";
            NewLabel(setup, null, "Starting Creatures", new Vector2(0.01f, 0.09f));
            NewLabel(setup, null, "Number of Creatures", new Vector2(0.01f, 0.13f));
            // At least one starting creature is required, and the count moves in steps of 5.
            NewSpinner(setup, "NewWorldCreatureCountMenu", new Vector2(0.18f, 0.13f), 0.07f, world.startingCreatureCount, 1f, 10000f, 5f, 0);
            // Keyed so that NewWorld_Update can hide this label, together with its menu, unless
            // From Export is chosen.
            NewLabel(setup, "NewWorldExportLabel", "Exported Creature", new Vector2(0.01f, 0.17f));

            NewLabel(setup, null, "Nursery Location", new Vector2(0.4f, 0.01f));
            // Added to ControlActives so that clicks on it can move the nursery.
            // PushInputValuesToWorldOptions reads its NurseryLocation back when GO is pressed.
            MapPreview mapPreview = new MapPreview();
            mapPreview.Position = new Vector2(0.4f, 0.05f);
            // Square(0.24) is 0.24 of the screen height in both directions. At 1280 by 720, for
            // example, the relative width is 0.24 × 720 / 1280 = 0.135.
            mapPreview.Size = Square(0.24f);
            mapPreview.Image = GroupBoxDesigns[1];
            mapPreview.NurseryIcon = Content.Load<Texture2D>("UI\\NurseryIcon");
            mapPreview.NurseryLocation = world.nurseryLocation;
            mapPreview.ToolTip = "Click to place the nursery.";
            setup.AddControl(mapPreview);
            ControlAccess.Add("NewWorldMapPreview", mapPreview);
            ControlActives.Add(mapPreview);

            // The export menu starts with no options. MainMenu_Update fills it with the exported
            // specimens each time the new world screen opens.
            ComboBox exportMenu = NewComboBox(setup, "NewWorldExportMenu", new Vector2(0.18f, 0.17f), new Vector2(0.2f, 0.12f), new string[0]);
            exportMenu.ToolTip = "The exported creature the world starts with.";
            // The options are in WorldCreaturesOption's order.
            ComboBox creaturesMenu = NewComboBox(setup, "NewWorldCreaturesMenu", new Vector2(0.18f, 0.09f), new Vector2(0.12f, 0.1f), new string[] { "Blank Slate", "Random", "From Export" });
            // The option order matches WorldCreaturesOption, so the enum value is used directly as
            // an index. PushInputValuesToWorldOptions casts it back.
            creaturesMenu.SelectedIndex = (int)world.creaturesOption;
            creaturesMenu.ToolTip = "Start with blank creatures, random ones, or copies of an exported creature.";
        }

        private void InitialiseLoadWorld()
        {
            UIView view = NewView("LoadWorld", UIViewKey.LoadWorld);
            // Like the options panel, one load panel serves both the main menu flow and the paused
            // flow. LoadWorld_Update and Paused_LoadWorld_Update read the same buttons and differ
            // only in where BACK leads.
            UIView pausedView = NewView("PLoadWorld", UIViewKey.Paused_LoadWorld);

            GroupBox panel = NewPanel(view, "LoadWorldPanel", new Vector2(0.3f, 0.15f), new Vector2(0.4f, 0.7f), GroupBoxStyle.Basic);
            pausedView.Controls.Add(panel);
            NewHeader(panel, "Load World");
            // Empty until PopulateFileExplorer fills it with .sav files, which happens when either
            // Load World button is pressed.
            NewFileExplorer(panel, "LoadWorldFileExplorer", "Saved Worlds", new Vector2(0.02f, 0.05f), new Vector2(0.36f, 0.55f));
            NewButton(panel, "LoadWorldLoadButton", "LOAD", new Vector2(0.02f, 0.63f), new Vector2(0.1f, 0.045f));
            NewButton(panel, "LoadWorldBackButton", "BACK", new Vector2(0.13f, 0.63f), new Vector2(0.1f, 0.045f));
        }

        private void InitialiseLoading()
        {
            UIView view = NewView("Loading", UIViewKey.Loading);
            // The only control of the loading view. That view has no update of its own; it is
            // drawn once so that Game1 can build the world after it.
            Label loading = new Label();
            loading.Text = "Building the world...";
            loading.Font = headerSpriteFont;
            loading.Position = new Vector2(0.43f, 0.48f);
            ControlAccess.Add("LoadingLabel", loading);
            view.Controls.Add(loading);
        }

        /// <summary>
        /// One control per profile setting, bound to it, so Push and Pull move the settings in and out.
        /// </summary>
        private void InitialiseOptions()
        {
            // The profile options screen, reached from the main menu. Every input is bound to a
            // profile setting through BindOption.
            UIView view = NewView("Options", UIViewKey.Options);
            GroupBox panel = NewPanel(view, "OptionsPanel", new Vector2(0.25f, 0.08f), new Vector2(0.5f, 0.8f), GroupBoxStyle.Basic);
            NewHeader(panel, "Options");

            // The 15 labels take rows 0 to 14, and each input below uses the same row index as its
            // label. For example, the music volume spinner sits in row 11, beside "Music Volume".
            string[] labels = { "Resolution", "Full Screen", "Vertical Sync", "Terrain Detail", "Creature Draw Cap", "Creature Detail Cap", "Creature Total Cap", "Invert Mouse", "Mouse Sensitivity", "Restart on Mass Extinction", "Shader Model", "Music Volume", "Draw Grass", "Rover Control Mode", "Maximum Trees" };
            for (int row = 0; row < labels.Length; row++)
                NewLabel(panel, null, labels[row], new Vector2(0.02f, OptionsRowY(row)));

            // The value passed here is only the first one shown. MainMenu_Update calls
            // ProfileOptions.PushSettingsToControls before this view appears. The terrain detail
            // can't go below its starting 3.5.
            BindOption(NewSpinner(panel, "OptionsTerrainLODLevel", new Vector2(0.25f, OptionsRowY(3)), 0.1f, 3.5f, 3.5f, float.MaxValue, 0.5f, 1), ProfileOptionsEnum.TerrainLODLevel);
            BindOption(NewSpinner(panel, "OptionsCreatureDrawCap", new Vector2(0.25f, OptionsRowY(4)), 0.1f, 150f, 150f, int.MaxValue, 50f, 0), ProfileOptionsEnum.CreatureDrawCap);
            BindOption(NewSpinner(panel, "OptionsCreatureLODDetailCap", new Vector2(0.25f, OptionsRowY(5)), 0.1f, 20f, 20f, int.MaxValue, 10f, 0), ProfileOptionsEnum.CreatureLODDetailCap);
            BindOption(NewSpinner(panel, "OptionsCreatureTotalCap", new Vector2(0.25f, OptionsRowY(6)), 0.1f, 0f, 0f, int.MaxValue, 100f, 0), ProfileOptionsEnum.CreatureTotalCap);
            BindOption(NewSpinner(panel, "OptionsMouseSensitivity", new Vector2(0.25f, OptionsRowY(8)), 0.1f, 1f, 0.01f, 10f, 0.1f, 2), ProfileOptionsEnum.MouseSensitivity);
            // The volume is a fraction from 0 to 1, in steps of 0.1 with one decimal.
            BindOption(NewSpinner(panel, "OptionsMusicVolume", new Vector2(0.25f, OptionsRowY(11)), 0.1f, 0f, 0f, 1f, 0.1f, 1), ProfileOptionsEnum.MusicVolume);
            BindOption(NewSpinner(panel, "OptionsMaxNumTrees", new Vector2(0.25f, OptionsRowY(14)), 0.1f, 5000f, 5000f, int.MaxValue, 1000f, 0), ProfileOptionsEnum.MaxNumTrees);

            // Row 14 lies at 0.06 + 14 × 0.042 = 0.648, so the buttons at 0.72 sit below the last
            // row.
            NewButton(panel, "OptionsSaveButton", "SAVE", new Vector2(0.02f, 0.72f), new Vector2(0.1f, 0.045f));
            NewButton(panel, "OptionsBackButton", "BACK", new Vector2(0.13f, 0.72f), new Vector2(0.1f, 0.045f));

            // Drop-down menus last, lower rows first, so an open list is drawn over the rows below.
            string[] yesNo = { "Yes", "No" };
            // The drop-downs are added from the lowest row up (13, 12, 10, 9, 7, 2, 1, 0), so each
            // open list is drawn over the rows beneath it.
            BindOption(NewComboBox(panel, "OptionsRoverControlMode", new Vector2(0.25f, OptionsRowY(13)), new Vector2(0.13f, 0.1f), new string[] { "Direct", "Indirect", "None" }), ProfileOptionsEnum.RoverControlMode);
            BindOption(NewComboBox(panel, "OptionsDrawGrass", new Vector2(0.25f, OptionsRowY(12)), new Vector2(0.13f, 0.1f), yesNo), ProfileOptionsEnum.DrawGrass);
            BindOption(NewComboBox(panel, "OptionsShaderFormat", new Vector2(0.25f, OptionsRowY(10)), new Vector2(0.13f, 0.1f), new string[] { "Autodetect", "2.0", "3.0" }), ProfileOptionsEnum.ShaderFormat);
            BindOption(NewComboBox(panel, "OptionsRestartOnMassExtinction", new Vector2(0.25f, OptionsRowY(9)), new Vector2(0.13f, 0.1f), yesNo), ProfileOptionsEnum.RestartOnMassExtinction);
            BindOption(NewComboBox(panel, "OptionsInvertMouse", new Vector2(0.25f, OptionsRowY(7)), new Vector2(0.13f, 0.1f), yesNo), ProfileOptionsEnum.InvertMouse);
            BindOption(NewComboBox(panel, "OptionsVSync", new Vector2(0.25f, OptionsRowY(2)), new Vector2(0.13f, 0.1f), yesNo), ProfileOptionsEnum.VSync);
            BindOption(NewComboBox(panel, "OptionsIsFullScreen", new Vector2(0.25f, OptionsRowY(1)), new Vector2(0.13f, 0.1f), yesNo), ProfileOptionsEnum.IsFullScreen);

            // A copy of the fixed list. If the profile's resolution is not one of the eleven, for
            // example "2560 x 1440", it is appended as a twelfth entry so the menu can show the
            // current setting.
            List<string> resolutionList = new List<string>(resolutions);
            if (ProfileOptions.resolution != null && !resolutionList.Contains(ProfileOptions.resolution))
                resolutionList.Add(ProfileOptions.resolution);
            // This is the last drop-down added, so it is drawn over all the others. It is given a
            // taller list (0.3) to fit twelve entries.
            BindOption(NewComboBox(panel, "OptionsResolution", new Vector2(0.25f, OptionsRowY(0)), new Vector2(0.13f, 0.3f), resolutionList.ToArray()), ProfileOptionsEnum.Resolution);
        }

        private void InitialisePaused()
        {
            UIView view = NewView("Paused", UIViewKey.Paused);

            // Background of the paused views: the game's last frame, greyed.
            PictureBox screenshot = new PictureBox();
            // Spans the whole screen in relative units. Paused_Update sets its image to the last
            // resolved frame.
            screenshot.Size = new Vector2(1f, 1f);
            screenshot.TintColour = Color.Gray;
            // Only registered here. Initialise, InitialiseGameOver, InitialiseExport and
            // InitialiseEditor each put it into their views, beneath the panels.
            ControlAccess.Add("GameScreenshotSprite", screenshot);

            GroupBox panel = NewPanel(view, "PausedPanel", new Vector2(0.4f, 0.28f), new Vector2(0.2f, 0.44f), GroupBoxStyle.Main_Menu);
            NewHeader(panel, "Paused");
            string[] keys = { "PausedResumeButton", "PausedSaveWorldButton", "PausedLoadWorldButton", "PausedOptionsButton", "PausedImportButton", "PausedQuitButton" };
            string[] texts = { "Resume", "Save World", "Load World", "Options", "Import Creature", "Quit to Menu" };
            // The buttons are 0.062 apart, starting at 0.05. The sixth, at 0.05 + 5 × 0.062 =
            // 0.36, ends at 0.405, inside the panel's 0.44 height.
            for (int i = 0; i < keys.Length; i++)
                NewButton(panel, keys[i], texts[i], new Vector2(0.02f, 0.05f + i * 0.062f), new Vector2(0.16f, 0.045f));
        }

        private void InitialiseSaveWorld()
        {
            // Reached only from the paused panel. Its buttons lead back to the Paused view, not to
            // another game state.
            UIView view = NewView("SaveWorld", UIViewKey.Paused_SaveWorld);
            GroupBox panel = NewPanel(view, "SaveWorldPanel", new Vector2(0.3f, 0.15f), new Vector2(0.4f, 0.7f), GroupBoxStyle.Basic);
            NewHeader(panel, "Save World");
            NewLabel(panel, null, "Name:", new Vector2(0.02f, 0.05f));
            // Built by hand and added to ControlActives so it can take typing.
            // Paused_SaveWorld_Update gives it focus on every frame this view is active.
            TextBox name = new TextBox();
            name.Position = new Vector2(0.07f, 0.05f);
            panel.AddControl(name);
            ControlAccess.Add("SaveWorldInputText", name);
            ControlActives.Add(name);
            NewFileExplorer(panel, "SaveWorldFileExplorer", "Saved Worlds", new Vector2(0.02f, 0.09f), new Vector2(0.36f, 0.51f));
            NewButton(panel, "SaveWorldSaveButton", "SAVE", new Vector2(0.02f, 0.63f), new Vector2(0.1f, 0.045f));
            NewButton(panel, "SaveWorldBackButton", "BACK", new Vector2(0.13f, 0.63f), new Vector2(0.1f, 0.045f));
        }

        /// <summary>
        /// The HUD: selection and tool sidebars on the left, time controls at the top, climate,
        /// construction and toggles on the right, panel buttons along the bottom and the selected
        /// entity's buttons at the bottom left. The sidebar icons are 32 pixels square.
        /// </summary>
        private void InitialiseHUD(ContentManager Content)
        {
            // Not stored in UIViews, so no update switches to it. Draw draws it under whatever
            // view is active, but only while the game state is Game.
            SharedGameUIView = new UIView(UIViewKey.None);

            GroupBox left = NewPanel(SharedGameUIView, "HUDLeftPanel", new Vector2(0f, 0f), new Vector2(0.04f, 0.5f), GroupBoxStyle.Basic);
            // Sidebars are placed in pixels inside the panel, and their buttons are 32 pixels
            // square. The tools sidebar starts lower, at y 112, below the three selection buttons.
            SideBarCollection selection = NewSideBarCollection(left, "SelectionSidebar", new Vector2(4, 4));
            selection.AddSideBarButton(NewSideBarButton(Content, "SharedCreatureButton", "Creature", "Creatures [C]", ToolTipAlign.Right));
            selection.AddSideBarButton(NewSideBarButton(Content, "SharedSpeciesButton", "Species", "Species [X]", ToolTipAlign.Right));
            selection.AddSideBarButton(NewSideBarButton(Content, "SharedEcosystemButton", "Ecosystem", "Ecosystem [Z]", ToolTipAlign.Right));

            SideBarCollection tools = NewSideBarCollection(left, "InteractionToolSidebar", new Vector2(4, 112));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionCursorButton", "Cursor", "Select", ToolTipAlign.Right));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionMoveButton", "Move", "Move creature", ToolTipAlign.Right));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionFeedButton", "Feed", "Feed creature", ToolTipAlign.Right));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionKillButton", "Kill", "Kill creature", ToolTipAlign.Right));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionGeneSpliceButton", "GeneSplice", "Gene splice", ToolTipAlign.Right));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionRadGunButton", "RadGun", "Irradiate creature", ToolTipAlign.Right));
            tools.AddSideBarButton(NewSideBarButton(Content, "PlayerInteractionReviveButton", "Revive", "Revive creature", ToolTipAlign.Right));

            // The hotkeys C, X and Z fake a click on these copies of the selection buttons. They
            // are never drawn, so the faked state lasts until Update reads it.
            SideBarCollection hotkeys = new SideBarCollection();
            // This collection is not placed in any panel or view, and not in ControlActives. Its
            // buttons are reached only through their own keys in ControlAccess.
            hotkeys.AddSideBarButton(NewSideBarButton(Content, "SharedCreature2Button", "Creature", "Creatures [C]", ToolTipAlign.Right));
            hotkeys.AddSideBarButton(NewSideBarButton(Content, "SharedSpecies2Button", "Species", "Species [X]", ToolTipAlign.Right));
            hotkeys.AddSideBarButton(NewSideBarButton(Content, "SharedEcosystem2Button", "Ecosystem", "Ecosystem [Z]", ToolTipAlign.Right));

            GroupBox time = NewPanel(SharedGameUIView, "HUDTimePanel", new Vector2(0.35f, 0f), new Vector2(0.3f, 0.075f), GroupBoxStyle.Basic);
            // The time icons are 36 pixels apart (4, 40, 76, 112), which is a 32-pixel icon plus a
            // 4-pixel gap. The speed label follows at 152 and the ultra time icon at 190.
            NewIconButton(Content, time, "TimeAccelPauseButton", "Time\\Pause", "Pause [0]", new Vector2(4, 3));
            NewIconButton(Content, time, "TimeAccelPlayButton", "Time\\Play", "Normal speed [1]", new Vector2(40, 3));
            NewIconButton(Content, time, "TimeAccelFFWButton", "Time\\FFW", "Fast forward [2]", new Vector2(76, 3));
            NewIconButton(Content, time, "TimeAccelWarpButton", "Time\\Warp", "Warp speed [3]", new Vector2(112, 3));
            // NewLabel sets the position in the relative format, so the format is switched to
            // Absolute afterwards to make (152, 12) mean pixels.
            Label speed = NewLabel(time, "TimeAccelLabel", "x1", new Vector2(152, 12));
            speed.PositionFormat = Vector2Format.Absolute;
            NewIconButton(Content, time, "UltraTimeButton", "Time\\UltraTime", "Ultra time: runs the simulation without drawing the world", new Vector2(190, 3));
            // Hidden until it is needed. Its text and that of the eco change label are set outside
            // these builders.
            Label autosave = NewLabel(time, "AutosaveLabel", "Autosaving...", new Vector2(4, 40));
            autosave.PositionFormat = Vector2Format.Absolute;
            autosave.Visible = false;
            Label ecoChange = NewLabel(time, "ecoChangeLabel", "", new Vector2(110, 40));
            ecoChange.PositionFormat = Vector2Format.Absolute;
            ecoChange.Visible = false;

            GroupBox right = NewPanel(SharedGameUIView, "HUDRightPanel", new Vector2(0.96f, 0.16f), new Vector2(0.04f, 0.58f), GroupBoxStyle.Basic);
            SideBarCollection climate = NewSideBarCollection(right, "ClimateSidebar", new Vector2(4, 4));
            // SetEcosystemTooltipTexts replaces these with the current values once a world runs.
            climate.AddSideBarButton(NewSideBarButton(Content, "climateChangeTempUpButton", "TempUp", "Warm Temperature", ToolTipAlign.Left));
            climate.AddSideBarButton(NewSideBarButton(Content, "climateChangeTempDownButton", "TempDown", "Cool Temperature", ToolTipAlign.Left));
            climate.AddSideBarButton(NewSideBarButton(Content, "climateChangeFertUpButton", "FertUp", "Increase Fertility", ToolTipAlign.Left));
            climate.AddSideBarButton(NewSideBarButton(Content, "climateChangeFertDownButton", "FertDown", "Reduce Fertility", ToolTipAlign.Left));
            climate.AddSideBarButton(NewSideBarButton(Content, "climateChangeWaterUpButton", "WaterUp", "Raise Water Level", ToolTipAlign.Left));
            climate.AddSideBarButton(NewSideBarButton(Content, "climateChangeWaterDownButton", "WaterDown", "Lower Water Level", ToolTipAlign.Left));

            // Starts at y 204, below the six climate buttons that begin at y 4.
            SideBarCollection construction = NewSideBarCollection(right, "ConstructionSidebar", new Vector2(4, 204));
            construction.AddSideBarButton(NewSideBarButton(Content, "ecosystemFenceButton", "Fence", "Build Fence", ToolTipAlign.Left));
            construction.AddSideBarButton(NewSideBarButton(Content, "ecosystemDeviceButton", "Device", "Climate Devices", ToolTipAlign.Left));

            // The toggles act while held down, so they stand alone rather than in a sidebar (which
            // keeps its chosen button pressed).
            NewToggleButton(Content, right, "ThoughtBubbleToggleButton", "ThoughtBubble", game.BehaviorSpriteManager.Visible ? "Thoughts: Shown" : "Thoughts: Hidden", new Vector2(4, 276));
            // The tooltip is read once here, from the camera type at build time.
            NewToggleButton(Content, right, "CameraModeToggleButton", "CameraMode", cCamera.cameraType == CameraType.FPS ? "Camera Mode: FPS [V]" : "Camera Mode: RTS [V]", new Vector2(4, 310));
            // The tooltip is built from the profile's directRoverControl value as it is at build
            // time.
            NewToggleButton(Content, right, "roverDriveToggleButton", "RoverDrive", "Rover Control Mode: " + ProfileOptions.directRoverControl, new Vector2(4, 344));

            GroupBox bottom = NewPanel(SharedGameUIView, "HUDBottomPanel", new Vector2(0.3f, 0.95f), new Vector2(0.5f, 0.05f), GroupBoxStyle.Basic);
            // These three arrays are read by the same index, so they must keep the same length and
            // order.
            string[] keys = { "StatButton", "HighlightButton", "RoverButton", "NurseryButton", "cladeogramButton", "satMapButton" };
            string[] texts = { "Stats", "Highlight", "Rovers", "Nursery", "Cladogram", "Sat Map" };
            string[] tips = { "Show the selection's panel [Tab]", "Highlight creatures by a statistic", "Rovers [R]", "Nursery [N]", "Clade diagram [L]", "Satellite map [M]" };
            for (int i = 0; i < keys.Length; i++)
                NewButton(bottom, keys[i], texts[i], new Vector2(0.005f + i * 0.082f, 0.005f), new Vector2(0.075f, 0.04f)).TooltipText = tips[i];

            // Shown only while the selected entity allows them.
            Button export = NewButton(null, "ExportCreatureButton", "Export Creature", new Vector2(0.005f, 0.955f), new Vector2(0.11f, 0.035f));
            Button editor = NewButton(null, "CreatureEditorButton", "Creature Editor", new Vector2(0.12f, 0.955f), new Vector2(0.11f, 0.035f));
            Button remove = NewButton(null, "removeConstructionButton", "Remove", new Vector2(0.235f, 0.955f), new Vector2(0.06f, 0.035f));
            // All three start hidden. Whatever shows them is not among the builders here.
            export.Visible = false;
            editor.Visible = false;
            remove.Visible = false;
            SharedGameUIView.Controls.Add(export);
            SharedGameUIView.Controls.Add(editor);
            SharedGameUIView.Controls.Add(remove);
        }

        private void InitialiseCompact()
        {
            UIView view = NewView("Compact", UIViewKey.Compact);

            // Temperature, species and creatures, one value every other line; the population
            // acceleration arrow sits beside the creature count.
            GroupBox sidebar = NewPanel(view, "CompactWorldSidebar", new Vector2(0.9f, 0f), new Vector2(0.1f, 0.15f), GroupBoxStyle.Basic);
            // Its pixel position and the arrow's are fixed, so the arrow stays beside the creature
            // count line whatever the screen size.
            Label worldLabel = NewLabel(sidebar, "CompactWorldSidebarLabel", "", new Vector2(10, 6));
            worldLabel.PositionFormat = Vector2Format.Absolute;
            // A 12 by 12 pixel image. Both its position and its size are switched to Absolute.
            PictureBox popAcceleration = NewPictureBox(sidebar, "popAccelerationImage", new Vector2(60, 74), new Vector2(12, 12));
            popAcceleration.PositionFormat = Vector2Format.Absolute;
            popAcceleration.SizeFormat = Vector2Format.Absolute;

            // Added straight to the view, not inside the sidebar panel, at a relative position
            // under the middle of the screen.
            Label debug = new Label();
            debug.Position = new Vector2(0.05f, 0.6f);
            ControlAccess.Add("CompactDebugLabel", debug);
            view.Controls.Add(debug);
        }

        private void InitialiseCreature(Creature blankCreature)
        {
            UIView view = NewView("Creature", UIViewKey.Creature);
            GroupBox panel = NewPanel(view, "CreaturePanel", new Vector2(0.045f, 0.08f), new Vector2(0.35f, 0.86f), GroupBoxStyle.Basic);
            // The panel header doubles as the name label. Creature_Update writes the species name
            // and the generation into it.
            ControlAccess.Add("CreatureNameLabel", NewHeader(panel, ""));
            // The close button is 0.025 wide at 0.32, so its right edge is 0.345, inside the
            // panel's 0.35.
            NewButton(panel, "CreatureCloseButton", "X", new Vector2(0.32f, 0.005f), closeButtonSize);

            NewPictureBox(panel, "CreaturePictureBox", new Vector2(0.01f, 0.045f), Square(0.22f));
            // Creature_Update puts creatureEnergyGraph here while a creature is selected, and
            // clears it otherwise.
            NewPictureBox(panel, "CreatureEnergyGraphPictureBox", new Vector2(0.18f, 0.045f), new Vector2(0.16f, 0.15f)).ToolTip = "Health, energy and biomass over time";
            NewLabel(panel, "CreatureInfoLabel", "", new Vector2(0.18f, 0.2f));

            string[] emotions = { "Hunger", "Anger", "Amorousness", "Discomfort", "Fear", "Fatigue" };
            for (int i = 0; i < emotions.Length; i++)
            {
                // Three bars per column: i / 3 picks the column and i % 3 picks the row. For
                // example, the bar for i = 4 lands in column 1 (x 0.18), row 1 (y 0.31).
                EmotionFillBar bar = new EmotionFillBar(emotions[i]);
                bar.Position = new Vector2(0.01f + (i / 3) * 0.17f, 0.28f + (i % 3) * 0.03f);
                bar.Size = new Vector2(0.16f, 0.022f);
                panel.AddControl(bar);
                ControlActives.Add(bar);
            }

            CollapsableLabelListCollection stats = NewStatCollection(panel, "CreatureStatCollection", new Vector2(0.005f, 0.38f), new Vector2(0.34f, 0.47f));
            // Vitals starts open and the other lists start folded. Each list's labels are keyed
            // through StatKey, so they find the matching stat of the creature they show.
            AddStatList(stats, "Vitals", ViewableStats(blankCreature.Specimen.StatCollection.Values), blankCreature, false);
            AddStatList(stats, "Body", ViewableStats(blankCreature.BodyPlan.StatCollection.Values), blankCreature, true);
            AddStatList(stats, "Abilities", ViewableStats(blankCreature.Phenotype.StatCollection.Values), blankCreature, true);
            // The personality values are listed as the genome gives them, without the
            // ViewableStats filter that the other three lists go through.
            AddStatList(stats, "Personality", blankCreature.Genome.Personality.GetGeneticValues(), blankCreature, true);
        }

        private void InitialiseSpecies(Creature blankCreature)
        {
            UIView view = NewView("Species", UIViewKey.Species);
            GroupBox panel = NewPanel(view, "SpeciesPanel", new Vector2(0.045f, 0.08f), new Vector2(0.35f, 0.86f), GroupBoxStyle.Basic);
            ControlAccess.Add("SpeciesNameLabel", NewHeader(panel, ""));
            NewButton(panel, "SpeciesCloseButton", "X", new Vector2(0.32f, 0.005f), closeButtonSize);

            // The species view has no Vitals list, unlike the creature panel. Species_Update sets
            // this picture to the display sprite while a species is selected.
            NewPictureBox(panel, "SpeciesPictureBox", new Vector2(0.01f, 0.045f), Square(0.22f)).ToolTip = "The species' average creature";
            NewLabel(panel, "SpeciesInfoLabel", "", new Vector2(0.18f, 0.045f));
            NewLabel(panel, null, "Population history", new Vector2(0.01f, 0.275f));
            // Species_Update sets this to speciesHistoryGraph on every update, so the picture
            // follows the swapped render targets.
            NewPictureBox(panel, "SpeciesHistoryPictureBox", new Vector2(0.01f, 0.3f), new Vector2(0.33f, 0.13f));

            // The average creature's stats (Game1 makes it the selected creature in this mode).
            CollapsableLabelListCollection stats = NewStatCollection(panel, "SpeciesStatCollection", new Vector2(0.005f, 0.45f), new Vector2(0.34f, 0.4f));
            AddStatList(stats, "Body", ViewableStats(blankCreature.BodyPlan.StatCollection.Values), blankCreature, false);
            AddStatList(stats, "Abilities", ViewableStats(blankCreature.Phenotype.StatCollection.Values), blankCreature, true);
            AddStatList(stats, "Personality", blankCreature.Genome.Personality.GetGeneticValues(), blankCreature, true);
        }

        /// <summary>
        /// Also shown in the ecosystem view, beside its panel, since that view runs the filter too.
        /// </summary>
        private void InitialiseHighlightFilter(Creature blankCreature)
        {
            UIView view = NewView("HighlightFilter", UIViewKey.HighlightFilter);
            GroupBox panel = NewPanel(view, "HighlightFilterPanel", new Vector2(0.7f, 0.08f), new Vector2(0.25f, 0.1f), GroupBoxStyle.Basic);
            NewHeader(panel, "Highlight Filter");
            NewButton(panel, "HighlightFilterCloseButton", "X", new Vector2(0.22f, 0.005f), closeButtonSize);

            // Filled through the ref parameter with the same viewable stats that the creature
            // panel lists.
            List<IStat> stats = new List<IStat>();
            ViewableStatsToList(blankCreature, ref stats);
            // Three fixed options come first, then one per stat. With 40 viewable stats, for
            // example, the menu has 43 options, and stat i is option i + 3.
            string[] options = new string[stats.Count + 3];
            options[0] = "None";
            options[1] = "Default";
            options[2] = "Species";
            for (int i = 0; i < stats.Count; i++)
                options[i + 3] = stats[i].Name;
            // One column, tall enough for every option.
            ComboBox filter = NewComboBox(panel, "FilterStatisticMenu", new Vector2(0.01f, 0.05f), new Vector2(0.2f, 0.85f), options);
            // At build time the menu shows only None or Default, depending on whether the current
            // filter type is None.
            filter.SelectedItem = game.highlightFilter.CurrentHighlightFilter == HighlightFilterType.None ? "None" : "Default";
            filter.ToolTip = "Colour the creatures by their species or by a statistic.";
        }

        private void InitialiseEcosystem(ContentManager Content)
        {
            UIView view = NewView("Ecosystem", UIViewKey.Ecosystem);
            GroupBox panel = NewPanel(view, "EcosystemPanel", new Vector2(0.045f, 0.08f), new Vector2(0.63f, 0.86f), GroupBoxStyle.Basic);
            NewButton(panel, "EcoSystemTabControlCloseButton", "X", new Vector2(0.6f, 0.005f), closeButtonSize);
            // The highlight filter panel is added to this view as the same instance that the
            // highlight filter view holds. This is why InitialiseHighlightFilter must run first.
            view.Controls.Add(ControlAccess["HighlightFilterPanel"]);

            // Built by hand with no design of its own, so that the ecosystem panel's design shows
            // behind the tabs.
            TabControl tabs = new TabControl();
            tabs.Position = new Vector2(0.005f, 0.04f);
            tabs.Size = new Vector2(0.62f, 0.81f);
            tabs.Style = GroupBoxStyle.None;
            panel.AddControl(tabs);
            ControlAccess.Add("ecosystemTabControl", tabs);
            ControlActives.Add(tabs);
            // The page order fixes the TabPages indices used below: 0 species, 1 clade diagram, 2
            // food web, 3 satellite map.
            string[] pages = { "Species", "Clade Diagram", "Food Web", "Sat Map" };
            foreach (string page in pages)
            {
                TabPage tabPage = new TabPage();
                tabPage.Text = page;
                tabs.AddTabPage(tabPage);
            }

            // Page 0: the living species, the selected one's average creature, the population
            // history.
            SpeciesButtonList speciesList = new SpeciesButtonList();
            speciesList.Position = new Vector2(0.005f, 0.01f);
            speciesList.Size = new Vector2(0.25f, 0.75f);
            // Rows are 20 pixels high. Unlike most of the controls here, the list is not put into
            // ControlActives.
            speciesList.RowHeight = 20;
            tabs.TabPages[0].AddControl(speciesList);
            ControlAccess.Add("SpeciesButtonList", speciesList);
            // Its size is in pixels: the ecosystem update turns the preview by dragging over it.
            PictureBox thumbnail = NewPictureBox(tabs.TabPages[0], "SpeciesListThumbnail", new Vector2(0.27f, 0.01f), new Vector2(0.3f * screenHeight, 0.3f * screenHeight));
            thumbnail.SizeFormat = Vector2Format.Absolute;
            NewLabel(tabs.TabPages[0], null, "Population history", new Vector2(0.27f, 0.33f));
            NewPictureBox(tabs.TabPages[0], "PopHistoryPictureBox", new Vector2(0.27f, 0.36f), new Vector2(0.34f, 0.38f));

            Texture2D fossilIcon = Content.Load<Texture2D>("UI\\FossilIcon");
            CladeDiagram cladeDiagram = new CladeDiagram(game, fossilIcon);
            // The same plain texture from GroupBoxDesigns[2] is used for the icon's up, hover and
            // down states.
            cladeDiagram.CladeLegSpeciesIcon.LoadContent(GroupBoxDesigns[2], GroupBoxDesigns[2], GroupBoxDesigns[2]);
            cladeDiagram.Position = new Vector2(0.005f, 0.01f);
            cladeDiagram.Size = new Vector2(0.61f, 0.76f);
            tabs.TabPages[1].AddControl(cladeDiagram);
            ControlAccess.Add("CladeDiagram", cladeDiagram);
            ControlActives.Add(cladeDiagram);

            WebOfLife webOfLife = new WebOfLife(game);
            webOfLife.Position = new Vector2(0.005f, 0.01f);
            webOfLife.Size = new Vector2(0.61f, 0.76f);
            tabs.TabPages[2].AddControl(webOfLife);
            ControlAccess.Add("WebOfLife", webOfLife);
            ControlActives.Add(webOfLife);

            // The map is square in pixels: its height sets the scale of the world on it.
            SatMap satMap = new SatMap(game, Content.Load<Texture2D>("UI\\SatMap\\Node"), Content.Load<Texture2D>("UI\\SatMap\\SmallNode"), Content.Load<Texture2D>("UI\\SatMap\\CameraFOV"), Content.Load<Texture2D>("UI\\SatMap\\Rover"));
            satMap.Position = new Vector2(0.005f, 0.01f);
            // Square(0.76) gives the map equal width and height in pixels, taken from 0.76 of the
            // screen height.
            satMap.Size = Square(0.76f);
            tabs.TabPages[3].AddControl(satMap);
            ControlAccess.Add("SatMap", satMap);
            ControlActives.Add(satMap);
        }

        private void InitialiseDevices()
        {
            UIView view = NewView("Devices", UIViewKey.Devices);
            GroupBox panel = NewPanel(view, "DevicesPanel", new Vector2(0.7f, 0.16f), new Vector2(0.25f, 0.22f), GroupBoxStyle.Basic);
            NewHeader(panel, "Climate Devices");
            NewButton(panel, "devicesCloseButton", "X", new Vector2(0.22f, 0.005f), closeButtonSize);
            NewLabel(panel, null, "Type", new Vector2(0.01f, 0.05f));
            NewLabel(panel, null, "Target", new Vector2(0.01f, 0.1f));
            // The target runs from -1 to 1 in steps of 0.05. The type menu after it lists
            // ClimateDeviceType's names in declaration order.
            NewSpinner(panel, "DeviceTargetValueSpinner", new Vector2(0.08f, 0.1f), 0.07f, 0f, -1f, 1f, 0.05f, 2).ToolTip = "The value the device pushes the climate towards.";
            NewButton(panel, "CreateDeviceButton", "Create Device", new Vector2(0.01f, 0.16f), new Vector2(0.12f, 0.04f));
            // The options are in ClimateDeviceType's order.
            NewComboBox(panel, "DeviceTypeMenu", new Vector2(0.08f, 0.05f), new Vector2(0.12f, 0.1f), Enum.GetNames(typeof(ClimateDeviceType)));
        }

        private void InitialiseRovers(ContentManager Content, Creature blankCreature)
        {
            UIView view = NewView("Rovers", UIViewKey.Rovers);
            GroupBox panel = NewPanel(view, "RoversPanel", new Vector2(0.045f, 0.08f), new Vector2(0.72f, 0.8f), GroupBoxStyle.Basic);
            NewHeader(panel, "Rovers");
            NewButton(panel, "roverCloseButton", "X", new Vector2(0.69f, 0.005f), closeButtonSize);

            // Rows of 55 pixels: eight rovers and the Add button fit the panel.
            RoverButtonList roverButtonList = new RoverButtonList();
            roverButtonList.Position = new Vector2(0.01f, 0.05f);
            // The list is given the world's own rover list and camera before InitialiseButtonList
            // runs.
            roverButtonList.RoverList = world.roverList;
            roverButtonList.cCamera = world.cCamera;
            panel.AddControl(roverButtonList);
            ControlAccess.Add("RoverButtonList", roverButtonList);
            // It receives this manager, the blank creature and the shared button sprite, and
            // builds buttons for up to 8 rovers. Per the comment above, those eight and the Add
            // button fit the panel.
            roverButtonList.InitialiseButtonList(Content, this, blankCreature, 8, buttonUpSprite);
        }

        private void InitialiseNursery(ContentManager Content)
        {
            UIView view = NewView("Nursery", UIViewKey.Nursery);
            GroupBox panel = NewPanel(view, "NurseryPanel", new Vector2(0.045f, 0.08f), new Vector2(0.45f, 0.8f), GroupBoxStyle.Basic);
            NewHeader(panel, "Nursery");
            NewButton(panel, "nurseryCloseButton", "X", new Vector2(0.415f, 0.005f), closeButtonSize);

            // Dragging over this box turns both previews.
            GroupBox programming = new GroupBox();
            programming.Position = new Vector2(0.01f, 0.05f);
            programming.Size = new Vector2(0.43f, 0.3f);
            // Container style draws a lighter design than a panel. The box is keyed so that
            // dragging over it can be detected.
            programming.Style = GroupBoxStyle.Container;
            panel.AddControl(programming);
            ControlAccess.Add("NurseryProgrammingGroupBox", programming);
            NewLabel(programming, null, "Nursery average", new Vector2(0.01f, 0.005f));
            NewPictureBox(programming, "NurseryCurrentThumbnail", new Vector2(0.01f, 0.03f), Square(0.25f));
            NewLabel(programming, null, "Target", new Vector2(0.22f, 0.005f));
            NewPictureBox(programming, "NurseryTargetThumbnail", new Vector2(0.22f, 0.03f), Square(0.25f));

            NewLabel(panel, null, "Genetic distance to target", new Vector2(0.01f, 0.36f));
            // It loads the fossil icon again through Content, and it gets the shared sprite batch.
            NurseryGeneticDistanceBar distanceBar = new NurseryGeneticDistanceBar(Content.Load<Texture2D>("UI\\FossilIcon"), spriteBatch);
            distanceBar.Position = new Vector2(0.01f, 0.385f);
            distanceBar.Size = new Vector2(0.43f, 0.035f);
            distanceBar.Style = GroupBoxStyle.Container;
            panel.AddControl(distanceBar);
            ControlAccess.Add("NurseryGeneticDistanceBar", distanceBar);
            ControlActives.Add(distanceBar);

            NewButton(panel, "NurserySelectTargetButton", "Select Target", new Vector2(0.01f, 0.44f), new Vector2(0.14f, 0.04f));
            NewButton(panel, "NurseryEditTargetButton", "Edit Target", new Vector2(0.16f, 0.44f), new Vector2(0.14f, 0.04f));
            NewLabel(panel, null, "Radiation", new Vector2(0.01f, 0.5f));
            // The radiation spinner runs from 0 to 1000 in steps of 0.1. The label keyed next to
            // it starts empty.
            NewSpinner(panel, "NurseryRadiationSpinner", new Vector2(0.1f, 0.5f), 0.06f, 0f, 0f, 1000f, 0.1f, 2).ToolTip = "Extra mutation applied to the nursery's creatures.";
            NewLabel(panel, "NurseryRadiationLabel", "", new Vector2(0.19f, 0.5f));
            NewLabel(panel, "NurseryCountLabel", "", new Vector2(0.01f, 0.55f));
            Label tutorial = NewLabel(panel, "NurseryTutorialLabel", "The nursery is empty. Move creatures into it with the Move tool; its nurse bots breed them towards the target genome. Select a target from the exported creatures, or edit one and choose which genes to breed for.", new Vector2(0.01f, 0.6f));
            // The wrap width is in pixels, taken from the screen width. At 1280 pixels wide, for
            // example, the text wraps at 537 pixels.
            tutorial.WordWrap = (int)(0.42f * screenWidth);
        }

        private void InitialiseGameOver()
        {
            UIView view = NewView("GameOver", UIViewKey.Paused_GameOver);
            // Added first, so the panel is drawn over the greyed screenshot. This view is not in
            // Initialise's loop, so it adds the picture itself.
            view.Controls.Add(ControlAccess["GameScreenshotSprite"]);
            GroupBox panel = NewPanel(view, "GameOverPanel", new Vector2(0.35f, 0.35f), new Vector2(0.3f, 0.25f), GroupBoxStyle.Main_Menu);
            NewHeader(panel, "Mass Extinction");
            Label message = NewLabel(panel, null, "Every creature in the world has died.", new Vector2(0.02f, 0.06f));
            // The wrap width is in pixels. At 1280 pixels wide it is 332, which fits the panel's
            // 0.3 width.
            message.WordWrap = (int)(0.26f * screenWidth);
            NewButton(panel, "GameOverResumeButton", "Resume", new Vector2(0.02f, 0.17f), new Vector2(0.12f, 0.045f));
            NewButton(panel, "GameOverQuitButton", "Quit to Menu", new Vector2(0.16f, 0.17f), new Vector2(0.12f, 0.045f));
        }

        /// <summary>
        /// Shown while the world runs without being drawn: the spinning tree and the world's figures.
        /// </summary>
        private void InitialiseUltraTime()
        {
            UIView view = NewView("UltraTime", UIViewKey.UltraTime);
            // The same picture instance as the main menu's tree, so it keeps the same size and
            // pivot.
            view.Controls.Add(ControlAccess["MainMenuBackgroundSprite"]);
            GroupBox sidebar = NewPanel(view, "UltraTimeSidebar", new Vector2(0.9f, 0f), new Vector2(0.1f, 0.15f), GroupBoxStyle.Basic);
            Label worldLabel = NewLabel(sidebar, "UltraTimeWorldSidebarLabel", "", new Vector2(10, 6));
            worldLabel.PositionFormat = Vector2Format.Absolute;
            // Added straight to the view like the compact debug label, at the same relative
            // position.
            Label fps = new Label();
            fps.Position = new Vector2(0.05f, 0.6f);
            ControlAccess.Add("UltraTimeFPSLabel", fps);
            view.Controls.Add(fps);
        }

        private void InitialiseExport()
        {
            UIView view = NewView("Export", UIViewKey.Paused_Export);
            // The greyed screenshot comes first, under the export panel.
            view.Controls.Add(ControlAccess["GameScreenshotSprite"]);
            GroupBox panel = NewPanel(view, "ExportPanel", new Vector2(0.25f, 0.12f), new Vector2(0.5f, 0.72f), GroupBoxStyle.Basic);
            NewHeader(panel, "Export Creature");
            NewLabel(panel, null, "Name:", new Vector2(0.02f, 0.05f));
            TextBox name = new TextBox();
            name.Position = new Vector2(0.07f, 0.05f);
            panel.AddControl(name);
            ControlAccess.Add("ExportInputText", name);
            ControlActives.Add(name);
            NewFileExplorer(panel, "ExportFileExplorer", "Exported Creatures", new Vector2(0.02f, 0.1f), new Vector2(0.22f, 0.5f));
            // Two pictures side by side: the creature being exported above, and an existing export
            // below.
            NewPictureBox(panel, "ExportScreenshotPicBox", new Vector2(0.26f, 0.1f), Square(0.2f));
            NewLabel(panel, null, "Creature", new Vector2(0.42f, 0.1f));
            NewPictureBox(panel, "ExportOldScreenshotPicBox", new Vector2(0.26f, 0.36f), Square(0.2f));
            NewLabel(panel, null, "Existing", new Vector2(0.42f, 0.36f));
            NewButton(panel, "ExportNewSaveButton", "EXPORT", new Vector2(0.02f, 0.64f), new Vector2(0.1f, 0.045f));
            NewButton(panel, "ExportBackButton", "BACK", new Vector2(0.13f, 0.64f), new Vector2(0.1f, 0.045f));
        }

        private void InitialiseImport()
        {
            UIView view = NewView("Import", UIViewKey.Paused_Import);
            GroupBox panel = NewPanel(view, "ImportPanel", new Vector2(0.25f, 0.12f), new Vector2(0.5f, 0.72f), GroupBoxStyle.Basic);
            NewHeader(panel, "Import Creature");
            // PopulateFileExplorer fills it with .txt files from the creatures folder when Import
            // is pressed in the paused panel.
            NewFileExplorer(panel, "ImportFileExplorer", "Exported Creatures", new Vector2(0.02f, 0.05f), new Vector2(0.22f, 0.55f));
            NewPictureBox(panel, "ImportScreenshotPicBox", new Vector2(0.26f, 0.05f), Square(0.22f));
            NewLabel(panel, "importStatLabel", "", new Vector2(0.26f, 0.3f));
            NewLabel(panel, null, "Copies", new Vector2(0.26f, 0.4f));
            // From 1 to 1000 copies, in whole numbers.
            NewSpinner(panel, "importSpinner", new Vector2(0.32f, 0.4f), 0.05f, 1f, 1f, 1000f, 1f, 0).ToolTip = "How many specimens to place.";
            NewButton(panel, "ImportLoadButton", "IMPORT", new Vector2(0.02f, 0.64f), new Vector2(0.1f, 0.045f));
            NewButton(panel, "ImportDeleteFileButton", "DELETE", new Vector2(0.13f, 0.64f), new Vector2(0.1f, 0.045f));
            NewButton(panel, "ImportBackButton", "BACK", new Vector2(0.24f, 0.64f), new Vector2(0.1f, 0.045f));
        }

        /// <summary>
        /// The preview fills the left of the screen (dragging there turns it); the genes are listed
        /// on the right, one spinner per gene. CreatureEditorGeneLabels gets the spinners in gene
        /// order, so spinner i is gene i and pairs with ActiveGenePressures[i]. The facial
        /// features' genes, the genome's last, get theirs from the editor, which fills the facial
        /// feature list as the number of features changes and appends them in the same order.
        /// </summary>
        private void InitialiseEditor(Creature blankCreature)
        {
            UIView view = NewView("Editor", UIViewKey.Paused_Editor);
            // The screenshot is added before the preview, so the preview is drawn over it. Draw
            // sets the preview's image to creatureDisplaySprite while this view is active.
            view.Controls.Add(ControlAccess["GameScreenshotSprite"]);
            PictureBox preview = new PictureBox();
            preview.Position = new Vector2(0.02f, 0.06f);
            // Square(0.85) is 0.85 of the screen height in both directions, which takes most of
            // the screen's left side.
            preview.Size = Square(0.85f);
            ControlAccess.Add("EditorPictureBox", preview);
            view.Controls.Add(preview);

            GroupBox panel = NewPanel(view, "EditorPanel", new Vector2(0.7f, 0.02f), new Vector2(0.29f, 0.96f), GroupBoxStyle.Basic);
            NewHeader(panel, "Creature Editor");
            CollapsableLabelListCollection genes = NewStatCollection(panel, "EditorGeneCollection", new Vector2(0.003f, 0.04f), new Vector2(0.285f, 0.84f));
            NewButton(panel, "EditorCreateButton", "CREATE", new Vector2(0.01f, 0.9f), new Vector2(0.12f, 0.04f));
            NewButton(panel, "EditorBackButton", "BACK", new Vector2(0.15f, 0.9f), new Vector2(0.12f, 0.04f));

            Genome genome = blankCreature.Genome;
            // The parts in the order their folded lists are added to the collection. Each part's
            // genes are found by their GeneIndex.
            List<KeyValuePair<string, IGeneticStat[]>> parts = new List<KeyValuePair<string, IGeneticStat[]>>();
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Size", genome.GSize.GetGeneticValues()));
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Skin", genome.Skin.GetGeneticValues()));
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Torso", genome.Torso.GetGeneticValues()));
            for (int i = 0; i < 3; i++)
                parts.Add(new KeyValuePair<string, IGeneticStat[]>("Limb " + (i + 1), genome.Limbs[i].GetGeneticValues()));
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Neck", genome.Neck.GetGeneticValues()));
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Head", genome.Head.GetGeneticValues()));
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Tail", genome.Tail.GetGeneticValues()));
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Personality", genome.Personality.GetGeneticValues()));
            // The Facial Features list holds only the NumberOfFeatures genes. The features' own
            // genes go to the separate list below.
            parts.Add(new KeyValuePair<string, IGeneticStat[]>("Facial Features", genome.NumberOfFeatures.GetGeneticValues()));

            // These two maps take a gene index to its list and its stat. The gene loop below uses
            // them to place each gene in genome order.
            Dictionary<int, CollapsableLabelList> listOfGene = new Dictionary<int, CollapsableLabelList>();
            Dictionary<int, IGeneticStat> statOfGene = new Dictionary<int, IGeneticStat>();
            foreach (KeyValuePair<string, IGeneticStat[]> part in parts)
            {
                CollapsableLabelList list = NewLabelList(genes, part.Key);
                foreach (IGeneticStat stat in part.Value)
                {
                    // If a gene index appeared in two parts, the later part would win, because
                    // each assignment replaces the entry.
                    listOfGene[stat.GeneIndex] = list;
                    statOfGene[stat.GeneIndex] = stat;
                }
            }
            // Rebuilt by the editor whenever the number of features changes.
            CollapsableLabelList facialFeatures = NewLabelList(genes, "Facial Feature Genes");
            // Keyed so that the editor can rebuild this list whenever the number of features
            // changes.
            ControlAccess.Add("FacialFeatureList", facialFeatures);

            // Walks every gene index in order. Indices that no part listed are skipped, so the
            // spinners in CreatureEditorGeneLabels stay in gene order.
            for (int gene = 0; gene < genome.GeneticValues.Count; gene++)
            {
                CollapsableLabelList list;
                if (listOfGene.TryGetValue(gene, out list))
                {
                    // Each gene gets a name row and then a spinner row. AddInputGeneLabelListItem
                    // receives CreatureEditorGeneLabels and the gene index, which keeps spinner i
                    // paired with gene i.
                    list.AddLabelListItem(statOfGene[gene].PrintableName, 0.005f, true);
                    list.AddInputGeneLabelListItem(CreatureEditorGeneLabels, gene, 0.18f, false);
                }
            }
            // Adds the spinners made so far. Spinners the editor adds later for facial features
            // are not in this call.
            ControlActives.AddRange(CreatureEditorGeneLabels.ToArray());
        }
        #endregion

        #region Control builders
        private UIView NewView(string name, UIViewKey key)
        {
            // The view is found by its string name, which is separate from its key. For example,
            // "PLoadWorld" has the key Paused_LoadWorld, and "SaveWorld" has Paused_SaveWorld.
            UIView view = new UIView(key);
            UIViews.Add(name, view);
            return view;
        }

        /// <summary>
        /// Every panel is added to one view and keyed. Further views take the same panel by adding
        /// it to their own control lists.
        /// </summary>
        private GroupBox NewPanel(UIView view, string key, Vector2 position, Vector2 size, GroupBoxStyle style)
        {
            GroupBox panel = new GroupBox();
            panel.Position = position;
            panel.Size = size;
            panel.Style = style;
            view.Controls.Add(panel);
            ControlAccess.Add(key, panel);
            return panel;
        }

        /// <summary>
        /// A panel's title, in the header font at its top left.
        /// </summary>
        private Label NewHeader(GroupBox panel, string text)
        {
            // The header is an unkeyed label at the panel's top left, in the header font. Callers
            // that need to change its text key it themselves.
            Label header = NewLabel(panel, null, text, new Vector2(0.01f, 0.008f));
            header.Font = headerSpriteFont;
            return header;
        }

        /// <summary>
        /// Adds the control to the parent when there is one and, with a key, to ControlAccess.
        /// </summary>
        private void Register(Container parent, string key, Control control)
        {
            // A null parent skips attaching the control, for controls that are added straight to a
            // view. A null key skips the lookup entry, for labels that never change.
            if (parent != null)
                parent.AddControl(control);
            if (key != null)
                ControlAccess.Add(key, control);
        }

        private Label NewLabel(Container parent, string key, string text, Vector2 position)
        {
            Label label = new Label();
            label.Text = text;
            label.Position = position;
            Register(parent, key, label);
            return label;
        }

        private Button NewButton(Container parent, string key, string text, Vector2 position, Vector2 size)
        {
            Button button = new Button();
            // The shared text button sprites. NewIconButton loads its icon sprites over these
            // right afterwards.
            button.LoadContent(buttonUpSprite, buttonHoverSprite, buttonDownSprite);
            button.Text = text;
            button.Position = position;
            button.Size = size;
            Register(parent, key, button);
            // Every button is added to ControlActives, including parentless ones, so OnRelease and
            // State can be read once it is drawn.
            ControlActives.Add(button);
            return button;
        }

        /// <summary>
        /// A 32 pixel icon button at a pixel position; the icon's sprites are name, name_Hover and
        /// name_Down under UI.
        /// </summary>
        private Button NewIconButton(ContentManager Content, Container parent, string key, string icon, string tooltip, Vector2 position)
        {
            // Passed as 32 by 32 and then switched to Absolute, so the values are taken as pixels
            // rather than screen fractions.
            Button button = NewButton(parent, key, "", position, new Vector2(32, 32));
            button.LoadContent(Content.Load<Texture2D>("UI\\" + icon), Content.Load<Texture2D>("UI\\" + icon + "_Hover"), Content.Load<Texture2D>("UI\\" + icon + "_Down"));
            button.PositionFormat = Vector2Format.Absolute;
            button.SizeFormat = Vector2Format.Absolute;
            button.TooltipText = tooltip;
            return button;
        }

        private PictureBox NewPictureBox(Container parent, string key, Vector2 position, Vector2 size)
        {
            PictureBox pictureBox = new PictureBox();
            pictureBox.Position = position;
            pictureBox.Size = size;
            Register(parent, key, pictureBox);
            return pictureBox;
        }

        private ValueSpinner NewSpinner(Container parent, string key, Vector2 position, float width, float value, float minValue, float maxValue, float step, int decimalPlaces)
        {
            ValueSpinner spinner = new ValueSpinner();
            spinner.Position = position;
            spinner.width = width;
            spinner.MinValue = minValue;
            spinner.MaxValue = maxValue;
            spinner.Step = step;
            spinner.DecimalPlaces = decimalPlaces;
            spinner.Value = value;
            Register(parent, key, spinner);
            ControlActives.Add(spinner);
            return spinner;
        }

        /// <summary>
        /// Size.X is the box's width and Size.Y the most its open list may take.
        /// </summary>
        private ComboBox NewComboBox(Container parent, string key, Vector2 position, Vector2 size, string[] options)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.Position = position;
            comboBox.Size = size;
            comboBox.OptionList = options;
            Register(parent, key, comboBox);
            ControlActives.Add(comboBox);
            return comboBox;
        }

        private FileExplorer NewFileExplorer(Container parent, string key, string header, Vector2 position, Vector2 size)
        {
            // The header label is added at once. The list itself stays empty until
            // PopulateFileExplorer runs.
            FileExplorer fileExplorer = new FileExplorer();
            fileExplorer.Position = position;
            fileExplorer.Size = size;
            fileExplorer.AddHeaderLabel(header, 0.01f);
            Register(parent, key, fileExplorer);
            ControlActives.Add(fileExplorer);
            return fileExplorer;
        }

        private SideBarCollection NewSideBarCollection(GroupBox panel, string key, Vector2 pixelPosition)
        {
            SideBarCollection collection = new SideBarCollection();
            // The format is set before the position, so the given coordinates mean pixels within
            // the panel.
            collection.PositionFormat = Vector2Format.Absolute;
            collection.Position = pixelPosition;
            Register(panel, key, collection);
            return collection;
        }

        /// <summary>
        /// A 32 pixel sidebar icon. Its ActiveButton, shown in its place while a sidebar has it
        /// chosen, shows the pressed icon.
        /// </summary>
        private SideBarButton NewSideBarButton(ContentManager Content, string key, string icon, string tooltip, ToolTipAlign align)
        {
            // The icon name is used as a suffix base. For example, "Cursor" loads
            // UI\SideBar\Cursor, Cursor_Hover and Cursor_Down.
            Texture2D up = Content.Load<Texture2D>("UI\\SideBar\\" + icon);
            Texture2D hover = Content.Load<Texture2D>("UI\\SideBar\\" + icon + "_Hover");
            Texture2D down = Content.Load<Texture2D>("UI\\SideBar\\" + icon + "_Down");

            SideBarButton button = new SideBarButton();
            button.Initialise();
            button.LoadContent(up, hover, down);
            button.Size = new Vector2(32, 32);
            button.TooltipText = tooltip;
            button.ToolTipAlign = align;
            // The active copy uses the down texture as its up state, so a chosen button looks
            // pressed even when the mouse is away from it.
            button.ActiveButton.LoadContent(down, hover, down);
            button.ActiveButton.PositionFormat = Vector2Format.Absolute;
            button.ActiveButton.SizeFormat = Vector2Format.Absolute;
            // Only keyed here. A sidebar collection or NewToggleButton attaches the button, and
            // only NewToggleButton adds it to ControlActives.
            ControlAccess.Add(key, button);
            return button;
        }

        /// <summary>
        /// A sidebar icon standing on its own in a panel; Update reads it while it is held down.
        /// </summary>
        private SideBarButton NewToggleButton(ContentManager Content, GroupBox panel, string key, string icon, string tooltip, Vector2 pixelPosition)
        {
            SideBarButton button = NewSideBarButton(Content, key, icon, tooltip, ToolTipAlign.Left);
            button.Position = pixelPosition;
            panel.AddControl(button);
            // Toggles stand outside any sidebar, so they are added to ControlActives themselves.
            ControlActives.Add(button);
            return button;
        }

        private CollapsableLabelListCollection NewStatCollection(GroupBox panel, string key, Vector2 position, Vector2 size)
        {
            CollapsableLabelListCollection collection = new CollapsableLabelListCollection();
            collection.Position = position;
            collection.Size = size;
            collection.Style = GroupBoxStyle.Container;
            Register(panel, key, collection);
            // The collection itself is active so that it can take the mouse. Each stat label
            // inside is added separately by AddStatList.
            ControlActives.Add(collection);
            return collection;
        }

        /// <summary>
        /// A list in a collection, as wide as the collection less its scroll bar, starting folded.
        /// </summary>
        private CollapsableLabelList NewLabelList(CollapsableLabelListCollection collection, string header)
        {
            CollapsableLabelList list = new CollapsableLabelList(game, this);
            // The list's width is the collection's width less 0.012 for the scroll bar. For a 0.34
            // collection that is 0.328. The height starts at 0.
            list.Size = new Vector2(collection.Size.X - 0.012f, 0f);
            list.Collapsed = true;
            list.AddHeaderLabel(header, 0.01f);
            collection.AddControl(list);
            return list;
        }

        /// <summary>
        /// One stat label per stat, showing the selected creature's value; the labels read the
        /// mouse through ControlActives.
        /// </summary>
        private void AddStatList(CollapsableLabelListCollection collection, string header, IEnumerable<IStat> stats, Creature blankCreature, bool collapsed)
        {
            CollapsableLabelList list = NewLabelList(collection, header);
            list.Collapsed = collapsed;
            foreach (IStat stat in stats)
                list.AddStatLabelListItem(StatKey(stat), StatLabelType.NameAndValue, 0.01f, true, blankCreature);
            // Only the stat labels are made active. The header label added by NewLabelList is not.
            foreach (Control control in list.Controls)
                if (control is StatLabel)
                    ControlActives.Add(control);
        }

        /// <summary>
        /// A row label of the world options panel; column 0 or 1, rows 0 to 8.
        /// </summary>
        private Label NewOptionRow(GroupBox panel, string key, string text, int column, int row)
        {
            // Rows are 0.04 apart, starting at 0.05, so row 8 sits at 0.37. Column 1 moves the
            // label 0.3 to the right.
            return NewLabel(panel, key, text, new Vector2(0.01f + column * 0.3f, 0.05f + row * 0.04f));
        }

        private static Vector2 OptionInputPosition(int column, int row)
        {
            // Inputs sit 0.17 right of their row labels, at the same height, so row r's input
            // aligns with NewOptionRow's label for row r.
            return new Vector2(0.18f + column * 0.3f, 0.05f + row * 0.04f);
        }

        private static float OptionsRowY(int row)
        {
            // Rows are 0.042 apart from 0.06. For example, row 11 lies at 0.522.
            return 0.06f + row * 0.042f;
        }

        private static void BindOption(Control control, ProfileOptionsEnum setting)
        {
            ProfileOptions.BindControl(control, setting);
        }

        /// <summary>
        /// A relative size that is square in pixels, the given fraction of the screen height across.
        /// </summary>
        private static Vector2 Square(float heightFraction)
        {
            // The relative width is scaled by the screen's aspect ratio. At 1280 by 720,
            // Square(0.22) is (0.12375, 0.22), which is 158.4 pixels each way.
            return new Vector2(heightFraction * screenHeight / screenWidth, heightFraction);
        }

        /// <summary>
        /// The key of a stat in the creature's collection: its name, with its duplicate index when
        /// it has one.
        /// </summary>
        private static string StatKey(IStat stat)
        {
            // For example, a stat named Gait with duplicate index 2 gets the key "Gait2", and the
            // same stat with index 0 keeps its plain name.
            return stat.DuplicateIndex == 0 ? stat.Name : stat.Name + stat.DuplicateIndex;
        }
        #endregion

        #region Stats
        /// <summary>
        /// The creature's stats a player can look at and sort by: its vitals, body measures and
        /// abilities (not its genes), each once. Basal stats (the body parts' raw figures behind
        /// the abilities) only when they are described.
        /// </summary>
        public static void ViewableStatsToList(Creature creature, ref List<IStat> stats)
        {
            // Appends rather than replacing, so a caller passing a list that already holds stats
            // gets them followed by these three groups.
            stats.AddRange(ViewableStats(creature.Specimen.StatCollection.Values));
            stats.AddRange(ViewableStats(creature.BodyPlan.StatCollection.Values));
            stats.AddRange(ViewableStats(creature.Phenotype.StatCollection.Values));
        }

        private static List<IStat> ViewableStats(IEnumerable<IStat> source)
        {
            List<IStat> stats = new List<IStat>();
            foreach (IStat stat in source)
            {
                // Any stat with a nonzero duplicate index is left out, so only the first copy of
                // each stat is listed.
                if (stat.DuplicateIndex != 0)
                    continue;
                // A basal stat with a null or empty description is skipped. A basal stat that has
                // a description is listed like any other.
                if (stat is BasalStat && string.IsNullOrEmpty(stat.Description))
                    continue;
                stats.Add(stat);
            }
            return stats;
        }

        /// <summary>
        /// Reads the trailing flag of a file written by World.ExportCreature: 0 for a genome made in
        /// the editor, 1 for a specimen.
        /// </summary>
        public int ExtractExportedCreatureStatsFromFile(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            // This reads the Source child of the root element. A file that is not valid XML makes
            // Load throw. With no Source element the indexer gives null and InnerText throws. Text
            // that isn't an integer makes int.Parse throw.
            return int.Parse(document.DocumentElement["Source"].InnerText.Trim(), CultureInfo.InvariantCulture);
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws inside the caller's sprite batch: the HUD while the game runs, the active view, the
        /// stat pop-ups and the messages. The frame's focus and hover flags start cleared, so the
        /// controls drawn now set them for the next frame.
        /// </summary>
        public void Draw(GraphicsDevice device)
        {
            // Each frame starts with no focus. If no drawn control claims the mouse, ActiveFocus
            // stays null and the game uses the mouse in the world.
            ActiveFocus = null;
            ActiveStatLabel = null;
            displaySpecificCreature = false;
            // Moves this frame's open-list flag into last frame's flag, then clears it so that the
            // combo boxes drawn below can set it again.
            ComboBox.listOpenLastFrame = ComboBox.listOpenThisFrame;
            ComboBox.listOpenThisFrame = false;

            // With the None view active, nothing is drawn: no HUD, no stat pop-ups and no
            // messages.
            if (ActiveUIView == UIViews["None"])
                return;

            // Game1 renders the edited creature into the display sprite just before this.
            if (ActiveUIView == UIViews["Editor"])
                ((PictureBox)ControlAccess["EditorPictureBox"]).Image = creatureDisplaySprite;

            // The HUD is drawn before the active view, so any panel the view shows lies over the
            // HUD.
            if (game.GameState == GameStateMode.Game)
                SharedGameUIView.Draw();

            ActiveUIView.Draw();

            // Pinned pop-ups remove themselves once the mouse has left them, lowering count.
            int count = CoupledStatLabels.Count;
            // When a label drops out, the ones after it move down an index, so i steps back to
            // draw the label that now holds that index. For example, with 3 pinned labels where
            // label 0 leaves, count becomes 2 and the old label 1 is drawn as label 0.
            for (int i = 0; i < count; i++)
            {
                int countBefore = count;
                CoupledStatLabels[i].DrawAltText(true, ref count);
                if (count < countBefore)
                    i--;
            }
            // The hovered label is drawn unpinned, with a throwaway count, unless it is already
            // pinned and was drawn in the loop above.
            if (ActiveStatLabel != null && !CoupledStatLabels.Contains(ActiveStatLabel))
            {
                int unpinned = 0;
                ActiveStatLabel.DrawAltText(false, ref unpinned);
            }

            // Messages are drawn last, over every panel, but only while the game itself runs.
            if (game.GameState == GameStateMode.Game)
                MessagingHandler.Draw();
        }

        /// <summary>
        /// Adds a row to the population history once per second of simulation time: the old graph
        /// moves down a pixel and each living species draws its bar (as wide as its population) in
        /// the top row. A new or loaded world starts an empty graph.
        /// </summary>
        public void DrawRenderTarget_SpeciesHistoryGraph(SpeciesList speciesList)
        {
            // A world counts as new when the terrain object has changed or simulation time has
            // gone back. Loading an earlier save, for example, resets the graph.
            bool newWorld = world.terrain != speciesHistoryTerrain || world.totalSimulationTime < lastSpeciesHistoryUpdate;
            speciesHistoryTerrain = world.terrain;
            // A null graph forces a first row. After that, rows are added only once a whole
            // interval of simulation time has passed.
            if (!newWorld && speciesHistoryGraph != null && world.totalSimulationTime - lastSpeciesHistoryUpdate < speciesHistoryInterval)
                return;
            lastSpeciesHistoryUpdate = world.totalSimulationTime;

            // For a new world the old picture is dropped, so the graph starts blank.
            Texture2D oldGraph = newWorld ? null : speciesHistoryGraph;
            RenderTarget2D target = speciesHistoryBackRenderTarget;

            GraphicsDevice.SetRenderTarget(0, target);
            // Cleared to transparent, so empty parts of the graph show the panel behind them.
            GraphicsDevice.Clear(new Color(0, 0, 0, 0));
            spriteBatch.Begin();
            if (oldGraph != null)
                spriteBatch.Draw(oldGraph, new Rectangle(0, 1, speciesHistoryGraphWidth, speciesHistoryGraphHeight), Color.White);
            foreach (Species species in speciesList)
                species.DrawSpeciesGraphSprite(spriteBatch, GroupBoxDesigns[2]);
            spriteBatch.End();
            // The target is released before its texture is taken.
            GraphicsDevice.SetRenderTarget(0, null);

            // Swapping means the next update draws into the target whose texture isn't the one
            // being read. That lets the previous picture be copied while the new one is drawn.
            speciesHistoryGraph = target.GetTexture();
            speciesHistoryBackRenderTarget = speciesHistoryRenderTarget;
            speciesHistoryRenderTarget = target;
        }

        /// <summary>
        /// Samples the selected creature's health, energy and biomass twice a second of simulation
        /// time and draws the samples as stacked columns, the newest on the right, scaled to the
        /// largest total. Selecting another creature starts a new graph.
        /// </summary>
        public void DrawRenderTarget_CreatureEnergyGraph()
        {
            // With no creature selected, the graph and its samples are left as they are.
            Creature creature = game.selectedCreature;
            if (creature == null)
                return;

            // Simulation time going back, as when a save is loaded, also restarts the samples.
            if (creature != creatureEnergyGraphCreature || world.totalSimulationTime < lastCreatureEnergyUpdate)
            {
                creatureEnergySamples.Clear();
                creatureEnergyGraphCreature = creature;
            }
            else if (world.totalSimulationTime - lastCreatureEnergyUpdate < creatureEnergyInterval)
                return;
            lastCreatureEnergyUpdate = world.totalSimulationTime;

            // X is health, Y is energy and Z is biomass, read from the creature's current stats.
            creatureEnergySamples.Add(new Vector3(creature.GetStat("currentHealth").FloatValue, creature.GetStat("currentEnergy").FloatValue, creature.GetStat("currentBiomass").FloatValue));
            // Two pixels per sample.
            if (creatureEnergySamples.Count > creatureEnergyGraphWidth / 2)
                creatureEnergySamples.RemoveAt(0);

            // Negative values count as 0, so the largest stacked total sets the full height of the
            // graph.
            float largest = 0f;
            foreach (Vector3 sample in creatureEnergySamples)
                largest = Math.Max(largest, Math.Max(0f, sample.X) + Math.Max(0f, sample.Y) + Math.Max(0f, sample.Z));

            GraphicsDevice.SetRenderTarget(0, creatureEnergyRenderTarget);
            GraphicsDevice.Clear(new Color(0, 0, 0, 0));
            spriteBatch.Begin();
            // If every sample totals 0, nothing is drawn and the graph stays transparent.
            if (largest > 0f)
            {
                // The columns are right-aligned. With 10 samples, for example, the first column
                // starts at 256 - 20 = 236, and the last ends at the right edge.
                int x = creatureEnergyGraphWidth - creatureEnergySamples.Count * 2;
                foreach (Vector3 sample in creatureEnergySamples)
                {
                    // Biomass at the bottom, energy over it, health on top.
                    int biomass = (int)(Math.Max(0f, sample.Z) / largest * creatureEnergyGraphHeight);
                    int energy = (int)(Math.Max(0f, sample.Y) / largest * creatureEnergyGraphHeight);
                    int health = (int)(Math.Max(0f, sample.X) / largest * creatureEnergyGraphHeight);
                    int bottom = creatureEnergyGraphHeight;
                    // Each segment is drawn upward from the current bottom, and the bottom is then
                    // raised by its height, so the three segments stack.
                    spriteBatch.Draw(GroupBoxDesigns[2], new Rectangle(x, bottom - biomass, 2, biomass), Color.LimeGreen);
                    bottom -= biomass;
                    spriteBatch.Draw(GroupBoxDesigns[2], new Rectangle(x, bottom - energy, 2, energy), Color.Gold);
                    bottom -= energy;
                    spriteBatch.Draw(GroupBoxDesigns[2], new Rectangle(x, bottom - health, 2, health), Color.Red);
                    x += 2;
                }
            }
            spriteBatch.End();
            GraphicsDevice.SetRenderTarget(0, null);

            creatureEnergyGraph = creatureEnergyRenderTarget.GetTexture();
        }
        #endregion

        #region World options
        /// <summary>
        /// Writes the world options inputs into WorldOptions. On the new world screen also the
        /// world's own settings: size, creature cap, seed, starting creatures and nursery location;
        /// mid-game those are fixed and their inputs hidden.
        /// </summary>
        public void PushInputValuesToWorldOptions()
        {
            // Every input is read by its key from ControlAccess. The keys must match the ones used
            // in InitialiseNewWorld.
            WorldOptions.globalMutationRate = SpinnerValue("MutationRateMenu");
            WorldOptions.speciesGeneticRange = SpinnerValue("SpeciesGeneticRangeMenu");
            WorldOptions.SpeedModifier = SpinnerValue("SpeedModifierMenu");
            WorldOptions.StaminaModifier = SpinnerValue("StaminaModifierMenu");
            WorldOptions.DamageModifier = SpinnerValue("DamageModifierMenu");
            WorldOptions.AgingRate = SpinnerValue("AgingRateMenu");
            WorldOptions.ClimateLossModifier = SpinnerValue("ClimateLossModifierMenu");
            WorldOptions.TemperatureSensitivity = SpinnerValue("TemperatureSensitivityMenu");
            WorldOptions.FertilitySensitivity = SpinnerValue("FertilitySensitivityMenu");
            WorldOptions.TreeGrowthRate = SpinnerValue("TreeGrowthRateMenu");
            // Truncated to an int. The spinner steps in whole numbers, so this normally loses
            // nothing.
            WorldOptions.ForestDensity = (int)SpinnerValue("ForestDensityMenu");
            WorldOptions.DynamicFoodEfficiency = ProfileOptions.BoolFromYesNo(((ComboBox)ControlAccess["DynamicFoodEfficiencyMenu"]).SelectedItem);
            WorldOptions.MeatEfficiency = SpinnerValue("MeatEfficiencyMenu");
            WorldOptions.VegetationEfficiency = SpinnerValue("VegetationEfficiencyMenu");
            WorldOptions.GrazingEfficiency = SpinnerValue("GrazingEfficiencyMenu");
            // The index is stored as the mode value, which works because the menu lists the enum's
            // names in order.
            WorldOptions.ReproductionMode = ((ComboBox)ControlAccess["ReproductionModeMenu"]).SelectedIndex;

            // Only on the new world screen. In the paused options flow the size, cap and seed keep
            // the running world's values.
            if (game.GameState == GameStateMode.NewWorld)
            {
                world.worldSize = SpinnerValue("WorldSizeMenu");
                ProfileOptions.creatureTotalCap = (int)SpinnerValue("creatureCapMenu");
                game.worldSeed = (int)SpinnerValue("NewWorldSeedMenu");

                // The index is cast back to WorldCreaturesOption, which matches the menu's option
                // order.
                world.creaturesOption = (WorldCreaturesOption)((ComboBox)ControlAccess["NewWorldCreaturesMenu"]).SelectedIndex;
                world.startingCreatureCount = (int)SpinnerValue("NewWorldCreatureCountMenu");
                // An index outside the list, such as -1 or 0 with an empty menu, leaves
                // startingCreatureFile unchanged. If From Export was chosen, it also switches to
                // random creatures.
                int export = ((ComboBox)ControlAccess["NewWorldExportMenu"]).SelectedIndex;
                if (export >= 0 && export < newWorldExportPaths.Count)
                    world.startingCreatureFile = newWorldExportPaths[export];
                else if (world.creaturesOption == WorldCreaturesOption.Initialise_From_Export)
                    // Without an exported specimen there is nothing to copy.
                    world.creaturesOption = WorldCreaturesOption.Initialise_Random;
                // The nursery location is taken from where the map preview last had it placed.
                world.nurseryLocation = ((MapPreview)ControlAccess["NewWorldMapPreview"]).NurseryLocation;
            }
        }

        /// <summary>
        /// The reverse, for the options shown mid-game: the inputs show the running world's options.
        /// </summary>
        private void PullWorldOptionsToInputs()
        {
            ((ValueSpinner)ControlAccess["MutationRateMenu"]).Value = WorldOptions.globalMutationRate;
            ((ValueSpinner)ControlAccess["SpeciesGeneticRangeMenu"]).Value = WorldOptions.speciesGeneticRange;
            ((ValueSpinner)ControlAccess["SpeedModifierMenu"]).Value = WorldOptions.SpeedModifier;
            ((ValueSpinner)ControlAccess["StaminaModifierMenu"]).Value = WorldOptions.StaminaModifier;
            ((ValueSpinner)ControlAccess["DamageModifierMenu"]).Value = WorldOptions.DamageModifier;
            ((ValueSpinner)ControlAccess["AgingRateMenu"]).Value = WorldOptions.AgingRate;
            ((ValueSpinner)ControlAccess["ClimateLossModifierMenu"]).Value = WorldOptions.ClimateLossModifier;
            ((ValueSpinner)ControlAccess["TemperatureSensitivityMenu"]).Value = WorldOptions.TemperatureSensitivity;
            ((ValueSpinner)ControlAccess["FertilitySensitivityMenu"]).Value = WorldOptions.FertilitySensitivity;
            ((ValueSpinner)ControlAccess["TreeGrowthRateMenu"]).Value = WorldOptions.TreeGrowthRate;
            ((ValueSpinner)ControlAccess["ForestDensityMenu"]).Value = WorldOptions.ForestDensity;
            ((ComboBox)ControlAccess["DynamicFoodEfficiencyMenu"]).SelectedItem = ProfileOptions.YesNoFomBool(WorldOptions.DynamicFoodEfficiency);
            ((ValueSpinner)ControlAccess["MeatEfficiencyMenu"]).Value = WorldOptions.MeatEfficiency;
            ((ValueSpinner)ControlAccess["VegetationEfficiencyMenu"]).Value = WorldOptions.VegetationEfficiency;
            ((ValueSpinner)ControlAccess["GrazingEfficiencyMenu"]).Value = WorldOptions.GrazingEfficiency;
            ((ComboBox)ControlAccess["ReproductionModeMenu"]).SelectedIndex = WorldOptions.ReproductionMode;
        }

        private float SpinnerValue(string key)
        {
            return ((ValueSpinner)ControlAccess[key]).Value;
        }
        #endregion

        #region View updates
        private void MainMenu_Update()
        {
            // OnRelease triggers on the frame the button is let go, so one click acts once.
            if (((Button)ControlAccess["MainMenuNewWorldButton"]).OnRelease())
            {
                // Each visit offers a new seed, the profile's creature cap and the specimens
                // exported so far.
                ((ValueSpinner)ControlAccess["NewWorldSeedMenu"]).Value = new Random().Next(0, 10000000);
                ((ValueSpinner)ControlAccess["creatureCapMenu"]).Value = ProfileOptions.creatureTotalCap;

                newWorldExportPaths.Clear();
                List<string> names = new List<string>();
                // Only .txt files whose Source flag is 1 (specimens) are offered. Genomes made in
                // the editor (flag 0) are left out.
                foreach (string file in Directory.GetFiles(saveCreaturesDirectory))
                {
                    if (file.EndsWith(".txt") && ExtractExportedCreatureStatsFromFile(file) == 1)
                    {
                        newWorldExportPaths.Add(file);
                        names.Add(Path.GetFileNameWithoutExtension(file));
                    }
                }
                ComboBox exportMenu = (ComboBox)ControlAccess["NewWorldExportMenu"];
                // The menu options and newWorldExportPaths are filled in the same order, so menu
                // index i names file i.
                exportMenu.OptionList = names.ToArray();
                exportMenu.SelectedIndex = 0;

                // Switching the game state is what brings up the new world view. The view isn't
                // set here.
                game.GameState = GameStateMode.NewWorld;
            }
            if (((Button)ControlAccess["MainMenuLoadWorldButton"]).OnRelease())
            {
                // The save list is refreshed each time, so saves written since the last visit
                // appear.
                PopulateFileExplorer("LoadWorldFileExplorer", saveGameDirectory, ".sav");
                game.GameState = GameStateMode.LoadWorld;
            }
            if (((Button)ControlAccess["MainMenuOptionsButton"]).OnRelease())
            {
                // Loads the profile's current values into the bound controls before the options
                // view shows.
                ProfileOptions.PushSettingsToControls();
                game.GameState = GameStateMode.Options;
            }
            if (((Button)ControlAccess["MainMenuQuitButton"]).OnRelease())
                game.quitGame = true;
        }

        private void NewWorld_Update()
        {
            // The paused options view shares the panel and changes these.
            ((Button)ControlAccess["NewWorldGoButton"]).Text = "GO";
            ((Label)ControlAccess["WorldSizeLabel"]).Visible = true;
            ((ValueSpinner)ControlAccess["WorldSizeMenu"]).Visible = true;
            ((Label)ControlAccess["creatureCapLabel"]).Visible = true;
            ((ValueSpinner)ControlAccess["creatureCapMenu"]).Visible = true;

            // The export label and menu are shown only while From Export is the chosen option.
            bool fromExport = ((ComboBox)ControlAccess["NewWorldCreaturesMenu"]).SelectedIndex == (int)WorldCreaturesOption.Initialise_From_Export;
            ((Label)ControlAccess["NewWorldExportLabel"]).Visible = fromExport;
            ((ComboBox)ControlAccess["NewWorldExportMenu"]).Visible = fromExport;

            if (((Button)ControlAccess["NewWorldBackButton"]).OnRelease())
                game.GameState = GameStateMode.MainMenu;

            if (((Button)ControlAccess["NewWorldGoButton"]).OnRelease())
            {
                PushInputValuesToWorldOptions();
                game.loadGameFilePath = "";
                // Game1 builds the world once the loading view has been drawn.
                game.loadScreenDrawn = false;
                // This goes to the loading state, not straight into the game. The world is built
                // after the loading view is drawn.
                game.GameState = GameStateMode.LoadingGame;
            }
        }

        private void LoadWorld_Update()
        {
            if (((Button)ControlAccess["LoadWorldBackButton"]).OnRelease())
                game.GameState = GameStateMode.MainMenu;

            // Shared with the paused flow. Only the BACK button's destination differs.
            LoadSelectedWorld();
        }

        private void Paused_LoadWorld_Update()
        {
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).TintColour = Color.Gray;
            // No interaction tool stays active behind the paused panels.
            game.CurrentInteractionTool = InteractionTool.None;

            // BACK returns to the paused panel by switching views, without changing the game
            // state.
            if (((Button)ControlAccess["LoadWorldBackButton"]).OnRelease())
                ActiveUIView = UIViews["Paused"];

            LoadSelectedWorld();
        }

        /// <summary>
        /// The load button of the load world panel: the selected save is built next.
        /// </summary>
        private void LoadSelectedWorld()
        {
            FileExplorer saves = (FileExplorer)ControlAccess["LoadWorldFileExplorer"];
            // The guard means that with no saves listed, LOAD does nothing.
            if (((Button)ControlAccess["LoadWorldLoadButton"]).OnRelease() && saves.FilePaths.Count > 0)
            {
                // SelectedIndex indexes FilePaths. PopulateFileExplorer starts it at 0.
                game.loadGameFilePath = saves.FilePaths[saves.SelectedIndex];
                game.loadScreenDrawn = false;
                game.GameState = GameStateMode.LoadingGame;
            }
        }

        /// <summary>
        /// Save keeps the controls' values as the profile, writes Profile.txt and applies the screen
        /// settings; Back puts the profile's values back into the controls.
        /// </summary>
        private void Options_Update()
        {
            if (((Button)ControlAccess["OptionsSaveButton"]).OnRelease())
            {
                // The controls' values become the profile before it is written, so the file holds
                // what was on screen.
                ProfileOptions.PullSettingsFromControls();
                ProfileOptions.SaveSettingsToFile(game.gameOptionsFilepath);

                // The new screen settings are taken from the profile and applied in a single
                // ApplyChanges call.
                game.graphics.PreferredBackBufferWidth = ProfileOptions.screenWidth;
                game.graphics.PreferredBackBufferHeight = ProfileOptions.screenHeight;
                game.graphics.IsFullScreen = ProfileOptions.isFullScreen;
                game.graphics.SynchronizeWithVerticalRetrace = ProfileOptions.vSync;
                game.graphics.ApplyChanges();

                // The camera takes its aspect ratio from the new viewport. At 1280 by 720, for
                // example, that is 1.78.
                world.cCamera.aspectRatio = (float)GraphicsDevice.Viewport.Width / GraphicsDevice.Viewport.Height;
                world.cCamera.viewportWidth = GraphicsDevice.Viewport.Width;
                world.cCamera.viewportHeight = GraphicsDevice.Viewport.Height;
                // The screenshot is resolved from the back buffer, so it takes the new size.
                currentScreenshotRenderTarget = new ResolveTexture2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight, 1, SurfaceFormat.Color);

                game.GameState = GameStateMode.MainMenu;
            }
            if (((Button)ControlAccess["OptionsBackButton"]).OnRelease())
            {
                // Puts the profile's values back into the controls, which discards any unsaved
                // edits.
                ProfileOptions.PushSettingsToControls();
                game.GameState = GameStateMode.MainMenu;
            }
        }

        private void Paused_Update()
        {
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).Image = currentScreenshotRenderTarget;
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).TintColour = Color.Gray;
            // Every paused view clears the tool, so a click on a panel does not also act in the
            // world.
            game.CurrentInteractionTool = InteractionTool.None;

            if (((Button)ControlAccess["PausedResumeButton"]).OnRelease())
                game.GameState = GameStateMode.Game;

            if (((Button)ControlAccess["PausedSaveWorldButton"]).OnRelease())
            {
                // The save list is refreshed, and the name box gets a default built from the
                // current time, before the view switches.
                PopulateFileExplorer("SaveWorldFileExplorer", saveGameDirectory, ".sav");
                ((TextBox)ControlAccess["SaveWorldInputText"]).Text = "World " + DateTime.Now.ToString("yyyy-MM-dd HH-mm", CultureInfo.InvariantCulture);
                ActiveUIView = UIViews["SaveWorld"];
            }

            if (((Button)ControlAccess["PausedLoadWorldButton"]).OnRelease())
            {
                PopulateFileExplorer("LoadWorldFileExplorer", saveGameDirectory, ".sav");
                ActiveUIView = UIViews["PLoadWorld"];
            }

            if (((Button)ControlAccess["PausedOptionsButton"]).OnRelease())
            {
                // The shared panel is filled with the running world's options before the paused
                // options view shows it.
                PullWorldOptionsToInputs();
                ActiveUIView = UIViews["PausedOptions"];
            }

            if (((Button)ControlAccess["PausedImportButton"]).OnRelease())
            {
                // Imported as specimens, not as a rover's or the nursery's target.
                selectingRoverTarget = false;
                selectingNurseryTarget = false;
                // The list is filled before ShowFirstImportFile runs, because that method reads
                // the first file and the selected index.
                PopulateFileExplorer("ImportFileExplorer", saveCreaturesDirectory, ".txt");
                ShowFirstImportFile();
                ActiveUIView = UIViews["Import"];
            }

            if (((Button)ControlAccess["PausedQuitButton"]).OnRelease())
            {
                // Leaving for the main menu also resets loadScreenDrawn, like the other paths into
                // and out of loading.
                game.GameState = GameStateMode.MainMenu;
                game.loadScreenDrawn = false;
            }
        }

        private void Paused_SaveWorld_Update()
        {
            ((PictureBox)ControlAccess["GameScreenshotSprite"]).TintColour = Color.Gray;
            game.CurrentInteractionTool = InteractionTool.None;

            TextBox name = (TextBox)ControlAccess["SaveWorldInputText"];
            // Focus is set on every frame this view runs, so typing always goes to the name box.
            name.HasFocus = true;

            // Choosing a save offers its name, to overwrite it.
            FileExplorer saves = (FileExplorer)ControlAccess["SaveWorldFileExplorer"];
            // A selection that differs from the last drawn one copies the text of the explorer's
            // label at that index into the name box.
            if (saves.SelectedIndex != saves.OldSelectedIndex && saves.Controls.Count > 0)
                name.Text = ((Label)saves.Controls[saves.SelectedIndex]).Text;

            if (((Button)ControlAccess["SaveWorldBackButton"]).OnRelease())
                ActiveUIView = UIViews["Paused"];

            // A name made only of spaces is refused. Otherwise the trimmed name is used, so "Alpha
            // " is saved as Alpha.sav in the saves folder.
            if (((Button)ControlAccess["SaveWorldSaveButton"]).OnRelease() && name.Text.Trim() != "")
            {
                world.SaveGame(saveGameDirectory + "\\" + name.Text.Trim() + ".sav");
                // Returns to the paused panel right after saving.
                ActiveUIView = UIViews["Paused"];
            }
        }

        /// <summary>
        /// The compact view's sidebar and labels are HUD figures that Update refreshes in every
        /// in-game view, so the view itself has nothing more to do.
        /// </summary>
        private void Compact_Update()
        {
        }

        /// <summary>
        /// The HUD's ultra time button switches between the ultra time view, in which the world runs
        /// without being drawn, and the compact view. Opening another panel also ends ultra time, so
        /// the flag and the view stay together (None, shown while the UI is hidden or an autosave
        /// captures the screen, leaves it as it is).
        /// </summary>
        private void UltraTimeButton_Update()
        {
            // The view follows the flag: ultra time on shows the ultra time view, and off shows
            // the compact view.
            if (((Button)ControlAccess["UltraTimeButton"]).OnRelease())
            {
                game.ultraTime = !game.ultraTime;
                if (game.ultraTime)
                    ActiveUIView = UIViews["UltraTime"];
                else
                    ActiveUIView = UIViews["Compact"];
            }
            else if (game.ultraTime && ActiveUIView != UIViews["UltraTime"] && ActiveUIView != UIViews["None"])
                game.ultraTime = false;
        }

        private void Creature_Update()
        {
            // The close button is checked by its Down state rather than OnRelease. It is put back
            // Up at once so the next frame doesn't close the panel again.
            if (((Button)ControlAccess["CreatureCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["CreatureCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }

            Creature creature = selectedCreature;
            // With no creature selected, the name and info labels fall back to placeholder text,
            // and the energy graph below is cleared.
            if (creature != null)
            {
                ((Label)ControlAccess["CreatureNameLabel"]).Text = (creature.species != null ? creature.species.Name.ToString() : "") + " (generation " + creature.generation + ")";
                ((Label)ControlAccess["CreatureInfoLabel"]).Text = creature.FiniteStateMachine + "\r\n" + creature.GetStat("age").GetNameAndValue(1);
            }
            else
            {
                ((Label)ControlAccess["CreatureNameLabel"]).Text = "No creature selected";
                ((Label)ControlAccess["CreatureInfoLabel"]).Text = "";
            }

            ((PictureBox)ControlAccess["CreatureEnergyGraphPictureBox"]).Image = creature != null ? creatureEnergyGraph : null;
        }

        private void Species_Update(GameMouse gameMouse, Vector2 MousePosition, bool isMouseDown)
        {
            if (((Button)ControlAccess["SpeciesCloseButton"]).State == ButtonState.Down)
            {
                ((Button)ControlAccess["SpeciesCloseButton"]).State = ButtonState.Up;
                ActiveUIView = UIViews["Compact"];
            }

            Species species = game.selectedSpecies;
            // The age is shown in minutes, rounded to one decimal. For example, 930 seconds after
            // the species' origin shows as 15.5 min.
            if (species != null)
            {
                ((Label)ControlAccess["SpeciesNameLabel"]).Text = species.Name.ToString();
                ((Label)ControlAccess["SpeciesInfoLabel"]).Text = "Population: " + species.creatures.Count
                    + "\r\nAge: " + Math.Round((world.totalSimulationTime - species.timeOrigin) / 60f, 1) + " min"
                    + "\r\nAverage generation: " + Math.Round(species.averageGeneration, 1)
                    + "\r\nFossils: " + species.fossils.Count
                    + "\r\nParent: " + (species.Parent != null ? species.Parent.Name.ToString() : "none");
            }
            else
            {
                ((Label)ControlAccess["SpeciesNameLabel"]).Text = "No species selected";
                ((Label)ControlAccess["SpeciesInfoLabel"]).Text = "";
            }

            // In species mode the display sprite is the species' average creature.
            PictureBox preview = (PictureBox)ControlAccess["SpeciesPictureBox"];
            // The display sprite is shown only while a species is selected.
            preview.Image = species != null ? creatureDisplaySprite : null;
            ((PictureBox)ControlAccess["SpeciesHistoryPictureBox"]).Image = speciesHistoryGraph;

            // The preview's pixel rectangle comes from its relative size. At 1280 by 720, for
            // example, Square(0.22) gives about 158 by 158 pixels, which is the area where
            // dragging turns the camera.
            UseMouseToRotateCreatureDisplaySpriteCamera(gameMouse, new Rectangle((int)preview.ToScreenPosition.X, (int)preview.ToScreenPosition.Y, (int)(preview.Size.X * screenWidth), (int)(preview.Size.Y * screenHeight)), MousePosition, isMouseDown);
        }

        /// <summary>
        /// Shows the selected file's picture and whether it can be imported, as the import view
        /// does when the selection changes: the explorer's Draw sets OldSelectedIndex to
        /// SelectedIndex before the import view's first update, so that update sees no change.
        /// With no file there is nothing to import.
        /// </summary>
        private void ShowFirstImportFile()
        {
            FileExplorer files = (FileExplorer)ControlAccess["ImportFileExplorer"];
            Button load = (Button)ControlAccess["ImportLoadButton"];
            ((PictureBox)ControlAccess["ImportScreenshotPicBox"]).Image = null;
            ((Label)ControlAccess["importStatLabel"]).Text = "";
            // IMPORT is shown only when the list has files. The genome check below can hide it
            // again.
            load.Visible = files.FilePaths.Count > 0;
            if (files.FilePaths.Count == 0)
                return;

            string file = files.FilePaths[files.SelectedIndex];
            // Drops the four-character extension and appends _Thumb.png, so Rex.txt looks for
            // Rex_Thumb.png beside it.
            string screen = file.Substring(0, file.Length - 4) + "_Thumb.png";
            // A missing thumbnail leaves the picture cleared, as it was set above.
            if (File.Exists(screen))
                ((PictureBox)ControlAccess["ImportScreenshotPicBox"]).Image = Texture2D.FromFile(GraphicsDevice, screen);

            // A genome made in the editor cannot be placed as specimens.
            if (ExtractExportedCreatureStatsFromFile(file) == 0)
            {
                // A synthetic genome (flag 0) hides IMPORT and says so in the label.
                load.Visible = false;
                ((Label)ControlAccess["importStatLabel"]).Text = "Synthetic Genome \r\n\r\nCannot be imported";
            }
            else
                ((Label)ControlAccess["importStatLabel"]).Text = "Specimens Available";
        }

        /// <summary>
        /// Lists the folder's files with the extension and selects the first.
        /// </summary>
        private void PopulateFileExplorer(string key, string directory, string extension)
        {
            FileExplorer fileExplorer = (FileExplorer)ControlAccess[key];
            fileExplorer.PopulateFileExplorer(directory, extension);
            // Both indices are set to 0, so the views that compare SelectedIndex with
            // OldSelectedIndex see no change until the player picks another file.
            fileExplorer.SelectedIndex = 0;
            fileExplorer.OldSelectedIndex = 0;
        }
        #endregion
    }
}
