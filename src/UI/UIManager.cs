/*
 * Holds the shared state of the user interface: fonts, the sprite batch, views and controls keyed
 * by name, render targets for graphs and the pie chart, and the flags, timers and camera values
 * the interface reads between frames. The constructor copies the fonts and batch into static
 * fields and records itself as CurrentInstance, so static code can reach the most recently built
 * manager. GetNodeColour turns a creature and a highlight filter into a drawing colour.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Speciation;
using SpeciesALRE.Drawables;
using System.Resources;

namespace SpeciesALRE.UI
{
    public partial class UIManager
    {
        /// <summary>
        /// Assigned at the end of the constructor, so building a second manager replaces the one
        /// reached here.
        /// </summary>
        public static UIManager CurrentInstance;

        /// <summary>
        /// The fonts and sprite batch are static but set by each constructor call, so every
        /// instance shares the values passed most recently.
        /// </summary>
        public static SpriteFont messageSpriteFont;
        public static SpriteFont genericSpriteFont;
        public static SpriteFont fixedSpriteFont;
        public static SpriteFont headerSpriteFont;
        public static SpriteBatch spriteBatch;
        public GraphicsDevice GraphicsDevice;
        public static SoundPlayer soundPlayer;


        public Dictionary<String, UIView> UIViews = new Dictionary<string, UIView>();
        public Dictionary<String, Control> ControlAccess = new Dictionary<String, Control>();
        public List<Control> ControlActives = new List<Control>();

        public List<GeneValueSpinner> CreatureEditorGeneLabels = new List<GeneValueSpinner>();

        GameCamera cCamera;
        public static Creature selectedCreature;

        // Food Consumption Pie Chart
        public Texture2D pieChart;
        public FlatRenderTarget pieChartTarget;
        public Effect pieChartEffect;

        Game1 game;
        World.World world;

        //Graphical History
        public ResolveTexture2D currentScreenshotRenderTarget;

        public Texture2D speciesHistoryGraph;
        public Texture2D creatureEnergyGraph;
        public RenderTarget2D speciesHistoryRenderTarget;
        public RenderTarget2D creatureEnergyRenderTarget;

        //Species Display Sprite
        public Texture2D creatureDisplaySprite;

        // Nursery Target Pulldown Sprite
        public Texture2D nurseryTargetDisplaySprite;

        //Gene Pressures
        public bool[] ActiveGenePressures;

        //Chat and News Bulletin
        private GameMessagingHandler messagingHandler;

        /// <summary>
        /// The setter is private, so only this class can replace the messaging handler.
        /// </summary>
        public GameMessagingHandler MessagingHandler
        {
            get { return messagingHandler; }
            private set { messagingHandler = value; }
        }

        /// <summary>
        /// Thought bubbles, camera mode and rover drive mode start switched on; both
        /// target-selection modes start off.
        /// </summary>
        private bool thoughtBubbleToggle = true;
        private bool cameraModeToggle = true;
        bool roverDriveModeToggle = true;
        bool selectingRoverTarget = false;
        bool selectingNurseryTarget = false;

        float lastSpeciesHistoryUpdate;
        float lastCreatureEnergyUpdate;

        private Vector2 oldMousePosition;

        public int ecoChangingTimer = 0;


        /// <summary>
        /// Read through ProfileOptions on each access rather than cached, so a changed resolution
        /// is seen at once.
        /// </summary>
        private static int screenWidth { get { return ProfileOptions.screenWidth; } }
        private static int screenHeight { get { return ProfileOptions.screenHeight; } }



        /// <summary>
        /// Lines are split with \r\n, and the blank line comes from two breaks in a row.
        /// </summary>
        String mutationRateMenuToolTip = "Determines the magnitude of normal, background mutation. Higher values result in more random\r\ndifferences between parent and child.\r\n\r\nNote that a high mutation rate will result in a lot of genetic drift, which can drown out the\r\neffects of natural selection. Lower mutation rates are often better.";


        //Save properties
        public String saveGameDirectory = @"C:\Species";

        public String saveCreaturesDirectory = @"C:\Species";


        //Setting to Genetic Engineer
        public bool geneticEngineer = true;

        //Creature selection clade deletion
        public int randomCreatureCladeDeletion = 0;
        public int randomCreatureCladeDeletionLength = 20000;

        // Random Creature Display sprite

        private Creature randomCreature;

        
        public List<Creature> exportedCreatures;
        ExportSource ExportSource = ExportSource.IndividualCreature;


        private float TreeOfLifeContinualRotation = 0f;

        private float TreeOfLifeModifierTarget = 0f;
        private float TreeOfLifeScreenRotation = 0f;
        private float TreeOfLifeSpinRotation = 0f;
        private float TreeOfLifeSpinVelocity = 0f;
        private float TreeOfLifeCatchMousePosition = 0f;

        bool wasMouseDown = false;
        int oldMouseScroll = 0;

        float displaySpriteCameraDistance = 300;
        /// <summary>
        /// 3π/4 radians, which is 135 degrees of rotation around the sprite.
        /// </summary>
        float displaySpriteCameraRotation = 3f * (float)Math.PI / 4f;
        /// <summary>
        /// 0.35 × π/2 is about 0.55 radians, roughly 31.5 degrees of pitch.
        /// </summary>
        float displaySpriteCameraPitch = 0.35f * (float)Math.PI / 2f;

        /// <summary>
        /// Starts at -1, which no real count of features can equal.
        /// </summary>
        int oldNumberOfFeatures = -1;

        int randomCreatureThumbnailResetTimer = 0;

        int framesSinceLastGen = 0;


        int heatTemperatureWarnings = 0;
        int coldTemperatureWarnings = 0;
        int floodWarnings = 0;
        int saltWarnings = 0;

        bool heatTemperatureWarned = false;
        bool coldTemperatureWarned = false;
        bool floodWarned = false;
        bool saltWarned = false;

        /// <summary>
        /// In Default mode, a creature that is not wild gets orange multiplied by its primary
        /// colour and doubled. For example, a primary colour of (0.5, 0.5, 0.5) times orange (1,
        /// 0.647, 0) times 2 gives (1, 0.647, 0). Wild creatures, and every creature under the None
        /// filter, keep their primary colour unchanged. The Vector3 Color constructor clamps each
        /// channel to the range 0 to 1, so the doubling cannot overflow.
        /// </summary>
        public static Color GetNodeColour(Creature c, HighlightFilterType highlightFilter)
        {
            switch (highlightFilter)
            {
                case HighlightFilterType.Default:
                    if (c.Owner == Ownership.Wild)
                        return new Color(c.BodyPlan.BodyCovering.PrimaryColour.RGBVector);
                    else
                        return new Color(Color.Orange.ToVector3() * c.BodyPlan.BodyCovering.PrimaryColour.RGBVector * 2f);
                case HighlightFilterType.Species:
                    return new Color(c.species.IDcolour);
                case HighlightFilterType.StatBased:
                    return new Color(c.highlightTint.FinalTint);
                case HighlightFilterType.None:
                    return new Color(c.BodyPlan.BodyCovering.PrimaryColour.RGBVector);
                // Any filter value without its own case is drawn red.
                default:
                    return Color.Red;
            }
        }

        /// <summary>
        /// World is read from game1 only here, so this manager keeps that reference even if game1
        /// later points to another world.
        /// </summary>
        public UIManager(Game1 game1, GraphicsDevice device, SpriteFont genericFont, SpriteFont fixedFont, SpriteFont headerFont, SpriteFont messageFont, SpriteBatch batch)
        {
            genericSpriteFont = genericFont;
            fixedSpriteFont = fixedFont;
            headerSpriteFont = headerFont;
            messageSpriteFont = messageFont;
            spriteBatch = batch;

            GraphicsDevice = device;
            game = game1;
            world = game1.world;

            // Set last, after every field has been assigned, so code that reaches the manager
            // through CurrentInstance sees it fully set up.
            CurrentInstance = this;
        }
    }
}
