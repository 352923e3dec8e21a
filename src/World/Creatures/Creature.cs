/*
 * Models one simulated animal as a bundle of genome, body plan, phenotype, specimen stats,
 * personality and brain. The constructor only allocates these parts. One of the Initialise*
 * methods must then fill them in the order genome, body plan, phenotype, specimen, and AddToWorld
 * activates the creature and gives it an ID. Each simulation tick UpdateBehaviorals first resolves
 * the stat changes queued during the previous tick, then applies environment costs, runs the
 * brain, moves and grounds the body, and handles pregnancy and birth. Rendering runs separately
 * through UpdateDrawables, PrepareDraw and one of the two draw methods. The world matrix that
 * PrepareDraw computes is what UpdateBehaviorals uses for the bounds. Health, energy, biomass and
 * pregnancy change through QueueChange rather than by direct assignment, and Save/Load round-trip
 * the state as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE;
using SpeciesALRE.BehaviorTree;
using SpeciesALRE.UI;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A creature is at once an actor and a food source. As IEdible it exposes its biomass to
    /// eaters and loses biomass in Consume, and other creatures score it as prey through
    /// CalculateOptimality. The same instance can be reused from a queue: every Initialise* path
    /// starts with Reset, which clears genome, specimen and brain before they are rebuilt.
    /// </summary>
    public class Creature : Entity, ISelectable, IEdible, ISmellable, IAudible, ISaveLoadable
    {
        /// <summary>
        /// DetermineBestSense returns one of these values. Smell is the fallback, Hearing takes
        /// over inside hearing range for IAudible targets, and Sight overrides both inside eyesight
        /// range.
        /// </summary>
        public enum NavigationMode
        {
            Smell,
            Hearing,
            Sight
        }

        /// <summary>
        /// Decay removes this much biomass per call, scaled by game speed, so at a multiplier of 2
        /// a corpse queues a loss of 0.4. The grazing branch of Eat also uses it as the slope of
        /// its diet curve.
        /// </summary>
        public const float decayRate = 0.2f;
        /// <summary>
        /// Scales eatRate times head scale in the tree and meat branches of Eat. With eatRate 1 and
        /// head scale 1, a bite can remove up to 20 energy per tick at game speed 1.
        /// </summary>
        private const float foodEatRateModifier = 20;

        /// <summary>
        /// Stored on the genome, so assigning a different Genome also changes the ID. AddToWorld
        /// overwrites it from the shared static counter.
        /// </summary>
        public int ID { get { return Genome.ID; } set { Genome.ID = value; } }
        // IDs start at 1: key 0 of a genome's distance cache holds its last computed difference.
        private static int nextCreatureID = 1;

        /// <summary>
        /// Kept from construction so that Load can build a fresh Genome with the same data.
        /// </summary>
        private CreatureData cData;
        private StatData sData;

        /// <summary>
        /// A 2D layout point that is separate from the world position. A blank slate gets a random
        /// point, and an offspring gets its parent's point plus up to 5 units of jitter on each
        /// axis.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 WebLocation = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// Zeroed whenever WebLocation is reseeded.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 WebForce = Microsoft.Xna.Framework.Vector2.Zero;

        /// <summary>
        /// Must be set before UpdateBehaviorals, which throws when it is null. Die and Save also
        /// read it to update the species totals and to find its list index.
        /// </summary>
        public SpeciesALRE.World.Speciation.Species species;
        /// <summary>
        /// Zero for blank, random and genome-seeded creatures, and parent plus one for newborns.
        /// </summary>
        public int generation = 0;
        public PerceptionDisplayCircle PerceptionCircle = new PerceptionDisplayCircle();

        private Genome genome;
        private BodyPlan bodyPlan;
        private Phenotype phenotype;
        private Specimen specimen;
        public SpeciesALRE.World.Creatures.AI.Brain brain;
        private Personality personality;

        /// <summary>
        /// Snapshot of CurrentAction that UpdateCreatureMotion takes at the end of each tick, so it
        /// holds the previous tick's action.
        /// </summary>
        public ActionType OldCurrentAction;
        private ActionType currentAction = ActionType.None;
        private float currentActionTimer;

        /// <summary>
        /// Use the PerceptionTarget property so that assigning a target marks the cached distance
        /// as stale.
        /// </summary>
        private Entity perceptionTarget;
        /// <summary>
        /// Squared horizontal distance from the head bone to the last walked, run or attacked
        /// location. WalkTowards compares it with reach and RunAwayFrom compares it with the
        /// requested separation.
        /// </summary>
        public float perceptionDistanceSquared;
        private bool perceptionDistanceUpToDate = true;

        /// <summary>
        /// Newborns inherit the parent's owner. Die sets it back to Wild when a player-owned
        /// creature is removed from the nursery.
        /// </summary>
        public SpeciesALRE.World.Speciation.Ownership Owner = SpeciesALRE.World.Speciation.Ownership.Wild;
        private Microsoft.Xna.Framework.Graphics.Texture2D creatureThumbnail;

        /// <summary>
        /// The constructor fills this list with 17 GrazeSpot instances, which matches the initial
        /// capacity, so the list never grows during construction.
        /// </summary>
        public List<GrazeSpot> grazingLocations = new List<GrazeSpot>(17);
        public float grazingFertilityLossTimer = 0;

        public int rand500;

        /// <summary>
        /// A second genome buffer built alongside the main one. Mate replaces its gene values with
        /// the partner's, and GiveBirth merges it with this creature's own genome once the creature
        /// is no longer a virgin.
        /// </summary>
        public Genome lastMateGenome;

        public int testInt;

        /// <summary>
        /// Initialise clears both flags. DrawCreatureStateBatched sets beenDrawn and
        /// UpdateBehaviorals sets beenUpdated.
        /// </summary>
        public bool beenDrawn;
        public bool beenUpdated;

        public Microsoft.Xna.Framework.Vector3 moveTarget;

        /// <summary>
        /// The position recorded after the fence correction and before the map-boundary clamp. The
        /// next tick's DoFenceStuff compares against it, and GiveBirth sets a newborn's value to
        /// its mother's position.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 oldPosition { get; private set; }

        public float mutationHightlightLevel = 0;

        public int highlightLevel = 0;

        /// <summary>
        /// Set by UpdateBehaviorals when ReadyToBreed passes, and cleared only after a successful
        /// birth.
        /// </summary>
        public bool isPregnant = false;

        /// <summary>
        /// Amount moved per tick, scaled by game speed, from health into pregnancy while pregnant.
        /// At a multiplier of 2, health loses 1 and pregnancy gains 1 each tick.
        /// </summary>
        public float pregnancyGrowthRate = 0.5f;
        /// <summary>
        /// UpdateBehaviorals lowers it by 0.01 times game speed each tick. Mate sets it to 1, so at
        /// game speed 1 mating lasts about 100 ticks.
        /// </summary>
        public float actionTimer = 0;

        /// <summary>
        /// Flat lookup of every stat from genome, body plan, phenotype and specimen. The key is the
        /// stat name plus its DuplicateIndex, with nothing appended for index 0, so a stat X with
        /// DuplicateIndex 2 is stored as "X2". Dictionary.Add throws if two sources produce the
        /// same key.
        /// </summary>
        private Dictionary<string, IStat> statCollection = new Dictionary<string, IStat>();

        public bool toBeDrawn = false;
        //Flag added for making sure creatures are removed after SpatialHashing's cleaning pass
        public bool needsDeletion = false;
        /// <summary>
        /// Die clears this flag.
        /// </summary>
        public bool isSelected = false;
        public LevelOfDetail LOD = new LevelOfDetail();
        /// <summary>
        /// Attack lowers it by 0.02 times game speed per call and strikes once it drops below zero,
        /// then sets it back to 1. At game speed 1 that is a strike about every fifty calls.
        /// </summary>
        public float attackTimer = 1;
        /// <summary>
        /// Written each motion update from the smoothed terrain normal with its Y and Z components
        /// swapped.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 groundNormal = Microsoft.Xna.Framework.Vector3.Up;
        public HighlightTint highlightTint = new HighlightTint();
        /// <summary>
        /// The fence check in UpdateCreatureMotion runs only while this is exactly zero.
        /// </summary>
        public float beingLifted = 0;
        /// <summary>
        /// Use this when the user is taking a picture
        ///Used simply to determine whether or not to draw the
        ///the picture board for this creature.
        ///Intended to be used INDEPENDENTLY from the sprite text box on the
        /// picture board, which is expected to be rendered separately and
        /// to be shown for 10 ticks after being set in the information system.
        /// </summary>
        public float CurrentPictureBoardOpacity = 1;
        public BehaviorSprite CurrentPictureBoard = BehaviorSprite.Wander;



        #region Timers and Counters

        /// <summary>
        /// Radians turned per call of cTurnTowardsTargetRot, multiplied by game speed, so at speed
        /// 1 a half turn of π takes about 63 calls.
        /// </summary>
        public float turnSpeed = 0.05f;

        /// <summary>
        /// UpdateCreatureMotion resets this to false every tick.
        /// </summary>
        public bool displayGrazing = false;

        /// <summary>
        /// Used as a counter for when to generate the fire particle effect
        /// </summary>
        private int fireTimer = 0;

        /// <summary>
        /// Filled in Initialise from the body plan's own estimate.
        /// </summary>
        public int drawCost = 0;

        /// <summary>
        /// Counting timer used to eliminate searching for a new destination over and over without changing when blind
        /// </summary>
        private int blindNavTimer = 300;

        /// <summary>
        /// Counts swimming steps in MoveInDirection, which adds a splash particle on every seventh
        /// step.
        /// </summary>
        private int splashTimer = 0;

        /// <summary>
        /// Accumulates game speed while sleeping and adds a Z particle once it exceeds 60.
        /// </summary>
        private float sleepZTimer = 0;

        #endregion

        #region Finite State Machine

        #region Properties

        /// <summary>
        /// The selection ring matches the bounding sphere radius. Eat and Attack also pass it to
        /// the perception circle when a creature is the target.
        /// </summary>
        public float SelectionCircleSize
        {
            get
            {
                return this.BoundingSphere.Radius * 1f;
            }
        }

        /// <summary>
        /// 
        /// Creature's DNA Capsule (it's genome)
        /// 
        /// </summary>
        public Genome Genome
        {
            get { return this.genome; }
            set { this.genome = value; }
        }

        /// <summary>
        /// Creature's genotype (body plan)
        /// </summary>
        public BodyPlan BodyPlan
        {
            get { return this.bodyPlan; }
            set { this.bodyPlan = value; }
        }

        /// <summary>
        /// 
        /// Creature's phenotype
        /// 
        /// </summary>
        public Phenotype Phenotype
        {
            get { return this.phenotype; }
            set { this.phenotype = value; }
        }

        /// <summary>
        /// 
        /// Creature's stats which change for the life of the creature
        /// 
        /// </summary>
        public Specimen Specimen
        {
            get { return this.specimen; }
            set { this.specimen = value; }
        }


        /// <summary>
        /// Creature's personality
        /// </summary>
        public Personality Personality
        {
            get { return this.personality; }
        }


        /// <summary>
        /// Animation that is currently applied to this creature
        /// </summary>
        public ActionType CurrentAction
        {
            get { return this.currentAction; }
            // Every assignment restarts the display timer at 1, even when the action is unchanged.
            // At 0.01 per UpdateCurrentActionTimer call, an action stays visible for about 100
            // ticks.
            set { this.currentAction = value; this.currentActionTimer = 1; }
        }

        /// <summary>
        /// Time left before current action is set back to none
        /// </summary>
        public float CurrentActionTimer
        {
            get { return this.currentActionTimer; }
        }

        /// <summary>
        /// Interval method, currently called from UpdateBehaviourals to countdown from the currentActionTimer inorder to clear the overhead action header bubble
        /// </summary>
        internal void UpdateCurrentActionTimer()
        {
            //Only update the timer if an action is being displayed
            if (currentAction != ActionType.None)
                //This only happends once at the end of a bubble's life
                if (currentActionTimer <= 0)
                {
                    currentActionTimer = 0;
                    currentAction = ActionType.None;
                }
                //Otherwise, just count down at a predetermined rate
                else
                {
                    // Counts down from 1, so about 100 ticks pass before the branch above clears
                    // the action.
                    currentActionTimer -= 0.01f;
                }
        }

        /// <summary>
        /// The creature's target entity for its sensory navigation processing
        /// </summary>
        public Entity PerceptionTarget
        {
            get { return this.perceptionTarget; }
            // The setter marks the cached distance as stale. Only WalkTowards, RunTowards,
            // RunAwayFrom and Attack recompute the distance and mark it current again.
            set { this.perceptionTarget = value; this.perceptionDistanceUpToDate = false; }
        }

        /// <summary>
        /// 
        /// Behavior tree memory and shared data storage container used to store temporary memories and data needed for quick access during the tree's execution
        /// 
        /// </summary>
        public BehaviorTreeContext Context { get; set; }

        /// <summary>
        /// 
        /// High-level FSM instance the pivotal state machine that denotes a brain's current overall state
        /// 
        /// </summary>
        public CreatureFSM FiniteStateMachine { get; set; }

        /// <summary>
        /// A creature is edible when it is active
        /// </summary>
        public bool IsEdible
        {
            // A creature that is still queued or not yet added to the world (isActive false)
            // cannot be eaten.
            get { return isActive; }
        }

        /// <summary>
        /// - The amount of available health
        /// </summary>
        public UpdatableStat Health
        {
            get { return this.specimen.Health; }
        }

        /// <summary>
        /// - The pregnancy progress
        /// </summary>
        public UpdatableStat Pregnancy
        {
            get { return this.specimen.Pregnancy; }
        }

        public float MaximumHealth
        {
            // The ceiling comes from the phenotype, while the current Health value lives on the
            // specimen.
            get { return this.phenotype.hPMax.Value; }
        }

        /// <summary>
        /// - The amount of available energy
        /// </summary>
        public UpdatableStat Energy
        {
            get { return this.specimen.Energy; }
        }

        /// <summary>
        /// Short-hand for the caller, avoids two levels of indirection
        /// </summary>
        public float MaximumEnergy
        {
            get { return this.phenotype.energyMax.Value; }
        }

        /// <summary>
        /// - The amount of available biomass
        /// </summary>
        public UpdatableStat Biomass
        {
            get { return this.specimen.Biomass; }
        }

        /// <summary>
        /// - Short-hand for the caller, avoids two levels of indirection
        /// </summary>
        public float MaximumBiomass
        {
            get 
            {
                // A corpse reports the biomass ceiling that Die reset to biomass plus energy plus
                // health at death. A living creature reports its current biomass instead, so the
                // maximum equals the value until death.
                if (this.FiniteStateMachine == CreatureFSM.Dead)
                    return this.specimen.Biomass.Maximum;
                else
                    return this.specimen.Biomass.Value;
            }
        }

        /// <summary>
        /// - Haploid mutation rate
        /// </summary>
        public float MutationRate
        {
            get { return this.specimen.mutationRate; }
            set { this.specimen.mutationRate = value; }
        }

        /// <summary>
        /// - The color of the creature related to its first genetic parameter
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 PrimaryColour
        {
            get { return this.bodyPlan.BodyCovering.PrimaryColour.RGBVector; }
        }

        /// <summary>
        /// - The color of the creature related to its second genetic parameter
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 SecondaryColour
        {
            get { return this.bodyPlan.BodyCovering.SecondaryColour.RGBVector; }
        }

        /// <summary>
        /// - Age counter for the specimen
        /// </summary>
        public float Age
        {
            get { return this.specimen.age.Value; }
        }

        /// <summary>
        /// - Currently used for hit detection only
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            // Initialise sets the radius once, and UpdateBehaviorals moves the centre every tick.
            get { return this.specimen.boundingSphere; }
        }

        /// <summary>
        /// - Bounding box of the creature
        /// </summary>
        public BoundingBox BoundingBox
        {
            get { return this.specimen.boundingBox; }
        }

        /// <summary>
        /// - Same as base, but offset by a variable amount depending on the creature's size
        /// </summary>
        public override Microsoft.Xna.Framework.Vector3 _positionWithHeight
        {
            get
            {
                // Raised by the torso's offset height. Particles and attack effects use this point
                // so that they appear at body height rather than at the feet.
                Microsoft.Xna.Framework.Vector3 temp = this._position;
                temp.Y += this.bodyPlan.Torso.OffsetHeight;
                return temp;
            }
        }

        /// <summary>
        /// - Set of real values [0,1] used to denote the entire DNA Capsule
        /// </summary>
        public List<float> GeneticValues
        {
            get { return this.Genome.GeneticValues; }
        }

        /// <summary>
        /// - The thumbnail picture
        /// </summary>
        public Texture2D Thumbnail
        {
            get { return creatureThumbnail; }
            set { creatureThumbnail = value; }
        }

        /// <summary>
        /// Flag for a creature that is waiting in the queue and has not been added to the world
        /// </summary>
        public bool inQueue { get; set; } 

        public bool inNursery { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Looks up by the combined name-plus-duplicate-index key built in the constructor. An
        /// unknown key makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public IStat GetStat(string name)
        {
            return statCollection[name];
        }

        /// <summary>
        /// Allocates every part in dependency order, because the body plan needs the genome, and
        /// then indexes all their stats. The parts hold no creature yet, so a caller must run one
        /// of the Initialise* methods before using it. The instance starts inactive and queued
        /// until AddToWorld.
        /// </summary>
        public Creature(CreatureData cData, StatData sData)
        {
            this.cData = cData;
            this.sData = sData;

            genome = new Genome(cData, sData);
            // A separate buffer for the mate's genes, built with the same data so that MergeFrom
            // can combine it with the main genome.
            lastMateGenome = new Genome(cData, sData);
            bodyPlan = new BodyPlan(cData, sData, genome);
            phenotype = new Phenotype(sData);
            specimen = new Specimen(sData);
            personality = new Personality();
            Context = new BehaviorTreeContext();
            brain = new AI.Brain(this);
            // Fills the grazing list with exactly 17 reusable spots.
            for (int i = 0; i < 17; i++)
                grazingLocations.Add(new GrazeSpot());

            // The genome's collection is enumerated directly, while the other three are
            // dictionaries enumerated by value. All four share one key space.
            foreach (IStat stat in genome.StatCollection)
            {
                string duplicateIndexString = stat.DuplicateIndex == 0 ? "" : stat.DuplicateIndex.ToString();
                statCollection.Add(stat.Name+duplicateIndexString, stat);
            }

            foreach (IStat stat in bodyPlan.StatCollection.Values)
            {
                string duplicateIndexString = stat.DuplicateIndex == 0 ? "" : stat.DuplicateIndex.ToString();
                statCollection.Add(stat.Name + duplicateIndexString, stat);
            }

            foreach (IStat stat in phenotype.StatCollection.Values)
            {
                string duplicateIndexString = stat.DuplicateIndex == 0 ? "" : stat.DuplicateIndex.ToString();
                statCollection.Add(stat.Name + duplicateIndexString, stat);
            }

            foreach (IStat stat in specimen.StatCollection.Values)
            {
                string duplicateIndexString = stat.DuplicateIndex == 0 ? "" : stat.DuplicateIndex.ToString();
                statCollection.Add(stat.Name + duplicateIndexString, stat);
            }

            // Stays out of the world and edible checks (IsEdible is false) until AddToWorld flips
            // both flags.
            isActive = false;
            inQueue = true;
        }
        #region Set Calls
        /// <summary>
        /// The common final step of every Initialise* method. It needs the body plan already built
        /// because it reads the bone layout, the local bounding box and the draw cost. Example
        /// radius: a local box from (-1,0,-2) to (1,2,2) has a diagonal of (2,2,4) with length √24
        /// ≈ 4.9, giving a radius of about 2.45.
        /// </summary>
        private void Initialise()
        {
            // Points the head along the creature's current facing so that it does not snap at its
            // first look.
            this.bodyPlan.headAnimationController.CurrentLookDirection = Microsoft.Xna.Framework.Matrix.CreateRotationY(this._rotation).Forward;

            // Assigned through the property, so the cached perception distance is also marked
            // stale.
            PerceptionTarget = null;

            personality.Initialise(this.Genome.Personality);

            beenDrawn = false;
            beenUpdated = false;


            isPregnant = false;
            specimen.boundingSphere.Radius = (bodyPlan.LocalBoundingBox.Max - bodyPlan.LocalBoundingBox.Min).Length() * 0.5f;
            drawCost = bodyPlan.DetermineCreatureDrawCost();

            // Puts a reused creature, even one that died, back into the Idle state.
            FiniteStateMachine = CreatureFSM.Idle;
        }

        /// <summary>
        /// 
        /// Add this creature to the game world
        /// 
        /// </summary>
        /// <param name="world"></param>
        public void AddToWorld(World world)
        {
            AddToWorld(world, null);
        }

        /// <summary>
        ///
        /// Add this creature to the game world
        ///
        /// </summary>
        /// <param name="world"></param>
        /// <param name="parentCreature"></param>
        public void AddToWorld(World world, Creature parentCreature)
        {
            // IDs come from one static counter shared by all creatures, so each call to AddToWorld
            // consumes the next number, even for an instance that was added before.
            this.ID = nextCreatureID;
            nextCreatureID++;

            // A random heading in [0, 2π). UpdateDrawables later wraps it into [-π, π].
            _rotation = (float)GameRandom.NextDouble() * MathHelper.Pi * 2;

            isActive = true;
            inQueue = false;


            // Adding to creatureList is left to the caller. GiveBirth, for example, calls
            // world.creatureList.Add after this method returns.
            this.brain.Start();

            //If there is a parent,
            if (parentCreature != null)
            {
                // A newborn joins the nursery only when its parent is already in it, and a null
                // parent skips the check entirely.
                if (world.Nursery.Creatures.Contains(parentCreature))
                {
                    world.Nursery.AddCreature(this, parentCreature);
                }
            }
        }


        /// <summary>
        /// 
        /// Resets the genome, specimen and brain
        /// 
        /// </summary>
        private void Reset()
        {
            // Runs first in every Initialise* path so that a reused instance carries nothing over
            // from its previous life.
            genome.Reset();
            specimen.Reset();
            brain.Reset();
        }

        /// <summary>
        /// 
        /// Set a creature to a blank slate state
        /// Defined as a genome that is completely void of information
        /// 
        /// </summary>
        /// <param name="cData"></param>
        /// <returns></returns>
        public Creature InitialiseBlankSlate(CreatureData cData)
        {
            // Random.Next bounds are exclusive, so X is 0–1599 and Y is 0–899.
            WebLocation = new Vector2(GameRandom.Next(1600), GameRandom.Next(900));
            WebForce = Vector2.Zero;

            // Each later step builds from the previous one: the body plan from the genome, the
            // phenotype from both, and the specimen's starting stats from the phenotype.
            Reset();
            genome.SetToBlank(cData);
            bodyPlan.BuildFromGenome(genome, cData);
            phenotype.Build(genome, bodyPlan, cData);
            specimen.InitialiseStarting(phenotype);

            Initialise();
            generation = 0;
            return this;
        }

        /// <summary>
        /// 
        /// Reset with a random genome
        /// 
        /// </summary>
        /// <param name="cData">@SpeciesALRE.World.Creatures.CreatureData</param>
        /// <returns>@SpeciesALRE.World.Creatures.Creature</returns>
        public Creature InitialiseRandom(CreatureData cData)
        {
            // Unlike the blank-slate path, this leaves WebLocation, WebForce and Owner as they
            // were before the call.
            Reset();
            genome.SetToRandom(cData);
            bodyPlan.BuildFromGenome(genome, cData);
            phenotype.Build(genome, bodyPlan, cData);
            specimen.InitialiseStarting(phenotype);

            Initialise();
            generation = 0;
            return this;
        }

        /// <summary>
        /// 
        /// Reset, select, from parent
        /// 
        /// Asexual breeding (Single parent)
        /// 
        /// </summary>
        /// <param name="cData"></param>
        /// <param name="parentCreature"></param>
        /// <returns></returns>
        public Creature InitialiseSingleParent(CreatureData cData, Creature parentCreature)
        {
            Reset();
            // Mutates the copy at the parent's specimen mutation rate. InitialiseNewborn (rather
            // than InitialiseStarting) lets the specimen start from values tied to the parent.
            genome.CopyFrom(parentCreature.Genome, parentCreature.specimen.mutationRate, cData);
            bodyPlan.BuildFromGenome(this.Genome, cData);
            phenotype.Build(this.Genome, bodyPlan, cData);
            specimen.InitialiseNewborn(phenotype, parentCreature);

            //Initialise instance state
            Initialise();
            //Record change of ownership to the same owner of the parent
            Owner = parentCreature.Owner;
            generation = parentCreature.generation + 1;
            // Each axis gets NextDouble×10−5, a value in [-5, 5). A draw of 0.8 moves the point by
            // +3.
            WebLocation = parentCreature.WebLocation + new Vector2((float)GameRandom.NextDouble() * 10 - 5, (float)GameRandom.NextDouble() * 10 - 5);
            WebForce = Vector2.Zero;

            return this;
        }

        /// <summary>
        /// 
        /// Reset, select item, from `ProtoProgenitor` or otherwise
        /// 
        /// </summary>
        /// <param name="cData"></param>
        /// <param name="mutationRate"></param>
        /// <param name="parentCapsule"></param>
        /// <returns></returns>
        public Creature InitialiseFromGenome(CreatureData cData, float mutationRate, Genome parentCapsule)
        {
            // Load calls this with a mutation rate of 0 to rebuild the body plan, phenotype and
            // specimen from the genome it just read.
            Reset();
            genome.CopyFrom(parentCapsule, mutationRate, cData);
            bodyPlan.BuildFromGenome(genome, cData);
            phenotype.Build(genome, bodyPlan, cData);
            specimen.InitialiseStarting(phenotype);

            Initialise();
            generation = 0;
            return this;
        }

        /// <summary>
        /// 
        /// Reset, select, from parents.
        /// 
        /// - Select randomly from one of the parents DNA capsules to become the new DNA Capsule.
        /// - Therefore, 1 time out of 2 for a single locus
        /// 
        /// </summary>
        /// <param name="cData"></param>
        /// <param name="parentCapsule1"></param>
        /// <param name="parentCapsule2"></param>
        /// <param name="motherCreature"></param>
        /// <returns></returns>
        public Creature InitialiseTwoDNACapsule(CreatureData cData, Genome parentCapsule1, Genome parentCapsule2, Creature motherCreature)
        {
            Reset();
            // Mutation during the merge uses the mother's rate, not the rate of either genome's
            // owner.
            genome.MergeFrom(parentCapsule1, parentCapsule2, motherCreature.specimen.mutationRate, cData);
            bodyPlan.BuildFromGenome(genome, cData);
            phenotype.Build(genome, bodyPlan, cData);
            specimen.InitialiseNewborn(phenotype, motherCreature);

            Initialise();
            Owner = motherCreature.Owner;

            generation = motherCreature.generation + 1;
            WebLocation = motherCreature.WebLocation + new Vector2((float)GameRandom.NextDouble() * 10 - 5, (float)GameRandom.NextDouble() * 10 - 5);
            WebForce = Vector2.Zero;

            return this;
        }
        #endregion
        #region Action Handling

        /// <summary>
        /// 
        /// Act on the world
        /// 
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="world"></param>
        /// These are specific creature functions
        public void UpdateBehaviorals(Microsoft.Xna.Framework.GameTime gameTime, World world,
              ref bool hittingCreatureCap)
        {
            // Die and Save also read species, so it is checked here before any state changes.
            if (species == null)
                throw new Exception("Creature does not accept null for its Species");

            int iLocalVegetationNodeIndex = 0;
            // Applies the changes that were queued last tick before this tick queues new ones.
            this.Specimen.ResolveLastFramesEnergyChanges();

            if (this.FiniteStateMachine != CreatureFSM.Dead)
            {
                // Keeps the lookup point inside the terrain on both axes. With a width of 1000, an
                // X of -3 becomes 0.01 and an X of 1005 becomes 999.99. The same width is used for
                // Z.
                Vector2 vSafeposition = new Vector2(
                    MathHelper.Clamp(_position.X, 0.01f, world.terrain.AbsoluteTerrainWidth - 0.01f),
                    MathHelper.Clamp(_position.Z, 0.01f, world.terrain.AbsoluteTerrainWidth - 0.01f));

                Specimen.UpdateFertilityTemperature(world.vegeGrid, world.eData, vSafeposition, world.terrain.AbsoluteTerrainWidth);
                // Corpses skip both the environment update and the energy generation.
                Specimen.GenerateEnergyChanges(phenotype, bodyPlan, gameTime, world.gameSpeedMultiplier);
            }
            #region Update particle effects
            // Burning and freezing share fireTimer, so either effect emits on every ninth tick.
            // Dead or sleeping creatures emit at ground level because they lie down.
            if (Specimen.OnFire)
            {
                fireTimer++;
                if (fireTimer > 8)
                {
                    Microsoft.Xna.Framework.Vector3 particlePosition = this._positionWithHeight;

                    if (this.FiniteStateMachine == CreatureFSM.Dead || this.FiniteStateMachine == CreatureFSM.Sleeping)
                        particlePosition = this._position;
                    
                    world.particleManager.fireParticles.AddParticle(particlePosition, Vector3.Zero);
                    world.particleManager.emberParticles.AddParticle(particlePosition, Vector3.Zero);
                    fireTimer = 0;
                }
            }
            else if (specimen.Freezing)
            {
                fireTimer++;
                if (fireTimer > 8)
                {
                    Microsoft.Xna.Framework.Vector3 particlePosition = this._positionWithHeight;

                    if (this.FiniteStateMachine == CreatureFSM.Dead || this.FiniteStateMachine == CreatureFSM.Sleeping)
                        particlePosition = this._position;

                    world.particleManager.mistParticles.AddParticle(particlePosition, Vector3.Zero);
                    world.particleManager.wheelIceDustParticles.AddParticle(particlePosition, Vector3.Zero);
                    fireTimer = 0;
                }
            }
            #endregion

            // The mating countdown runs down here at 0.01 per tick times game speed.
            actionTimer -= 0.01f * world.gameSpeedMultiplier;

            // A zero translation means the world matrix has not been built yet by PrepareDraw, so
            // the body centre is placed at the raised position instead.
            if (this.bodyPlan.creatureWorldMatrix.Translation != Vector3.Zero)
                specimen.boundingSphere.Center = Vector3.Transform(this.bodyPlan.Center, this.bodyPlan.creatureWorldMatrix);
            else specimen.boundingSphere.Center = Vector3.Transform(this.bodyPlan.Center, Matrix.CreateTranslation(this._positionWithHeight));

            // Only the transformed min and max corners of the local box are used, so the world box
            // is the axis-aligned box spanning those two points.
            Vector3[] corners = new Vector3[2];
            corners[0] = Vector3.Transform(this.bodyPlan.LocalBoundingBox.Min, this.bodyPlan.creatureWorldMatrix);
            corners[1] = Vector3.Transform(this.bodyPlan.LocalBoundingBox.Max, this.bodyPlan.creatureWorldMatrix);
            specimen.boundingBox = BoundingBox.CreateFromPoints(corners);
            // Caps the mutation rate at 10 each tick, whatever raised it.
            if (this.MutationRate > 10)
                this.MutationRate = 10;

            brain.Act(world);//loops through all available actions
            this.UpdateCurrentActionTimer();

            beenUpdated = true;

            // Motion runs after the brain, so grounding, the fence check and boundary clamping
            // apply to wherever the brain's actions moved the creature.
            this.UpdateCreatureMotion(gameTime, world, ref hittingCreatureCap);
            #region Special Status Effects
            if (this.ReadyToBreed())
            {
                this.isPregnant = true;
            }
            if (this.isPregnant)
            {
                // A full pregnancy is emptied either way. The cap flag is passed back through the
                // ref argument so the caller knows whether births are being blocked.
                if (this.Pregnancy.Value >= this.Pregnancy.Maximum)
                {
                    if (world.creatureList.Count < ProfileOptions.creatureTotalCap)
                    {
                        hittingCreatureCap = false;
                        Pregnancy.QueueChange(PregnancyDeltaType.Birth, -Pregnancy.Value * world.gameSpeedMultiplier);
                        GiveBirth(world);
                        this.isPregnant = false;
                    }
                    else
                    {
                        // isPregnant stays true, so the growing branch below refills the pregnancy
                        // on later ticks and another birth is attempted when it is full again.
                        hittingCreatureCap = true;
                        Pregnancy.QueueChange(PregnancyDeltaType.Birth, -Pregnancy.Value * world.gameSpeedMultiplier);
                    }
                }
                else
                {
                    // Growth is paid for one-to-one from health. At game speed 1, each tick moves
                    // 0.5 from health into pregnancy.
                    Health.QueueChange(HealthDeltaType.Pregnancy, -pregnancyGrowthRate * world.gameSpeedMultiplier);
                    Pregnancy.QueueChange(PregnancyDeltaType.Growing, pregnancyGrowthRate * world.gameSpeedMultiplier);
                }
            }

            #endregion
        }

        /// <summary>
        /// Runs once per frame before drawing. It advances childhood growth with head scale times
        /// body size, fades the picture board, wraps the heading and refreshes the highlight tint
        /// for the current selection.
        /// </summary>
        public void UpdateDrawables(SpeciesALRE.World.Speciation.Species selectedSpecies, SpeciesALRE.World.Speciation.Species semiSelectedSpecies, SelectionMode selectionMode, HighlightFilter highlightFilter)
        {
            specimen.GrowOutOfChildhood(this.phenotype, bodyPlan, genome.Head.HeadScale * genome.GSize.Size);

            // Starting at 1, the opacity reaches 0 after about 100 calls and keeps falling
            // afterwards.
            CurrentPictureBoardOpacity -= 0.01f;

            //Wrap facing amount around so that it stays within a range of -pi to pi
            if (_rotation > Math.PI)
            {
                // A single correction is enough while the heading has drifted less than 2π past
                // the limit. For example, 3.5 becomes 3.5 − 6.283 ≈ −2.78.
                _rotation -= MathHelper.TwoPi;
            }
            if (_rotation < -Math.PI)
            {
                _rotation += MathHelper.TwoPi;
            }

            //Update this creatures highlight tints
            highlightTint.Update(this, selectedSpecies, semiSelectedSpecies, selectionMode, highlightFilter);
        }
        /// <summary>
        /// The world matrix must be computed before the body plan prepares its parts.
        /// UpdateBehaviorals reads the same matrix on the next tick for the bounds.
        /// </summary>
        public void PrepareDraw(Microsoft.Xna.Framework.Vector3 CameraPosition, float terrainY, float totalSimulationTime, float gameSpeedMultiplier, bool applyLod)
        {
            bodyPlan.CalculateCreatureWorldMatrix(this, applyLod);
            bodyPlan.PrepareDraw(this, CameraPosition, terrainY, totalSimulationTime, gameSpeedMultiplier, applyLod);
        }
        public void DrawCreatureWithoutStateBatching(GraphicsDevice device, CameraMatrices cameraMatrices, bool drawBones)
        {
            // Sets the face culling this creature's mesh is drawn with.
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            // Draw for this animation frame
            bodyPlan.DrawWithoutStateBatching(device, cameraMatrices, highlightTint.FinalTint);

            if (drawBones)
            {
                // Depth testing is turned off only while the skeleton is drawn, so the bones show
                // through the mesh, and is restored afterwards.
                device.RenderState.DepthBufferEnable = false;
                bodyPlan.Torso.Bones[0].Draw(bodyPlan.creatureWorldMatrix, cameraMatrices, _rotation, specimen.isChild);
                device.RenderState.DepthBufferEnable = true;
            }
        }
        /// <summary>
        /// Corpses skip the batched mesh, but their bones are still drawn when requested. Only this
        /// path sets beenDrawn.
        /// </summary>
        public void DrawCreatureStateBatched(GraphicsDevice device, GameCamera cCamera, bool drawBones)
        {
            if (FiniteStateMachine != CreatureFSM.Dead)
            {
                // Draw for this animation frame
                bodyPlan.DrawWithStateBatching(device, cCamera.CameraMatrices, highlightTint.FinalTint, LOD);
            }

            if (drawBones)
            {
                device.RenderState.DepthBufferEnable = false;
                bodyPlan.Torso.Bones[0].Draw(bodyPlan.creatureWorldMatrix, cCamera.CameraMatrices, _rotation, specimen.isChild);
                device.RenderState.DepthBufferEnable = true;
            }

            beenDrawn = true;
        }
        #endregion
        #region Action Methods
        private void UpdateCreatureMotion(Microsoft.Xna.Framework.GameTime gameTime, World world, ref bool hittingCreatureCap)
        {
            #region Keep the creature on the ground or water surface
            if (this.FiniteStateMachine != CreatureFSM.Dead)
            {
                // A living creature's feet rest at the terrain or at half a torso below the water
                // surface, whichever is higher, so swimmers float partly submerged. With water at
                // 10 and a torso offset of 4, terrain at 5 puts the creature at 8. Below 0.21
                // external temperature it sits at 10 instead.
                float waterOffset = world.waterPlane.waterHeight - bodyPlan.Torso.OffsetHeight / 2f;
                //Prevent froze creatures from walking on top of water
                if (specimen.externalTemperature < 0.21f)
                {
                    waterOffset = world.waterPlane.waterHeight;
                }
                _position = new Vector3(_position.X, Math.Max(world.terrain.getHeight(_position.X, _position.Z), waterOffset), _position.Z);
            }
            else
            {
                // Corpses follow only the terrain, so they settle onto the bed under water.
                _position = new Vector3(_position.X, world.terrain.getHeight(_position.X, _position.Z), _position.Z);
            }
            #endregion
            #region Set up normals
            Vector3 normal = world.terrain.getNormalSmooth(_position.X, _position.Z);
            //To reorient the creature to be on top of the ground; required for the mesh transform to work properly
            groundNormal = new Vector3(normal.X, normal.Z, normal.Y);
            #endregion
            #region Set up posibility for being on (semi)selected species
            displayGrazing = false;
            #endregion
            #region Prevent walking through fences
            // DoFenceStuff compares against the oldPosition stored on the previous tick, so it
            // must run before that value is replaced below.
            if (beingLifted == 0)
                DoFenceStuff(world);
            #endregion
            // Recorded after the fence correction but before the boundary clamp, so the next fence
            // check starts from an unclamped point.
            oldPosition = _position;
            OldCurrentAction = CurrentAction;
            //Only constrain creatures in worlds that allow it
            if (world.currentBackgroundSetting.HasInvisibleWalls)
            {
                _position = world.MapBoundaries.ClampPosition(_position);
            }
        }

        /// <summary>
        /// 
        /// Internal invariants:
        /// - Not dead
        /// - Not a child
        /// - No pregnant
        /// - Health is above some threshold %
        /// - Enough health to afford to give birth
        /// 
        /// </summary>
        /// <returns></returns>
        private bool ReadyToBreed()
        {
            // All checks must pass. Health must exceed 40% of its maximum and must also exceed the
            // birth energy cost. With a maximum of 100 and health of 45, the first check passes,
            // but a birth cost of 50 still fails the second. Outside Individual mode a virgin can
            // conceive, which leads to the single-parent path in GiveBirth.
            if (this.FiniteStateMachine != CreatureFSM.Dead)
            {
                if (!specimen.isChild && !isPregnant)
                {
                    if (WorldOptions.ReproductionMode != (int)WorldOptions.Reproduction.Individual || !specimen.isVirgin) //individual reproduction mode means can't form a pregnancy unless you have a mate
                    {
                        if (Health.Value > Health.Maximum * (1 - .6f) && Health.Value > this.phenotype.birthEnergyCost)
                        {
                            return true;
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// 
        /// Creates a newborn from this creature and adds it to the world
        /// 
        /// </summary>
        /// <param name="world"></param>
        private void GiveBirth(World world)
        {
            // Takes a recycled creature from the queue and builds it from this creature's genome.
            // A creature that has mated merges its own genome with lastMateGenome, and a virgin
            // copies its own. The newborn is then activated and placed at the mother's position,
            // both current and old, so its first fence check has a valid starting point.
            if (this.FiniteStateMachine != CreatureFSM.Dead)
            {
                int iLocalVegetationNodeIndex = 0;

                //note: the gifting parent of a child must be the direct parent for record keeping
                Creature Target;
                if (!specimen.isVirgin)
                    Target = world.creatureList.GetCreatureFromQueue().InitialiseTwoDNACapsule(world.cData, this.genome, this.lastMateGenome, this);
                else Target = world.creatureList.GetCreatureFromQueue().InitialiseSingleParent(world.cData, this);
                #region Hook newborn offspring into the world
                Target.AddToWorld(world, this);
                #endregion

                #region Physically put target in the same spot as the mother
                Target._position = _position;
                Target.oldPosition = _position;
                // Registers the newborn with the vegetation grid at its new position right away,
                // instead of waiting for its first move.
                Target.UpdateLocalVegeNodes(world.vegeGrid, world.terrain.AbsoluteTerrainWidth, false);
                #endregion

                specimen.childrenBirthed++;

                // The newborn is listed under the mother's species.
                world.creatureList.Add(Target, this.species);

                // Computes the newborn's genetic difference against its mother right after birth.
                Target.Genome.GetGeneticDifference(this);
            }
        }

        /// <summary>
        /// 
        /// Stops creatures from walking through a fence
        /// 
        /// </summary>
        /// <param name="world"></param>
        private void DoFenceStuff(World world)
        {
            //First position is always Vector3.Zero, or when something really weird happens
            if (oldPosition != Vector3.Zero)
            {
                // Each fence's world matrix is inverted on every call, and every fence is checked.
                // In fence space the fence runs along Z from 0 to minus its length, with a 20-unit
                // band around X = 0 that cannot be entered.
                foreach (SpeciesALRE.World.Artificial.Fence fence in world.fenceList.Fences)
                {
                    //Calculate the inverse of the world matrix since it works the same for inverting what the fence does
                    Matrix worldInverted = Matrix.Invert(fence.worldMatrix);
                    //Put old and new positions of the creature in the Fence's coordinate system
                    Vector3 localOldPosition = Vector3.Transform(oldPosition, worldInverted);
                    // Only the old position's Z is tested for being alongside the fence. The new
                    // position's Z is not tested.
                    Vector3 localNewPosition = Vector3.Transform(_position, worldInverted);
                    
                    //Checks to see if it is within the general area of the fence first
                    if (localOldPosition.Z < 0 && localOldPosition.Z > -fence.direction.Length())
                    {
                        //Now, checks to see if there was a clear intersection out of the Fence's opening
                        if (localOldPosition.X < -10 && localNewPosition.X > -10)
                        {
                            // Crossing X = -10 from outside pushes the creature back to X = -15
                            // and keeps its Y and Z. For example, an old X of -12 and a new X of
                            // -9 give X = -15.
                            _position = Vector3.Transform(new Vector3(-15, localNewPosition.Y, localNewPosition.Z), fence.worldMatrix);
                        }
                        else if (localOldPosition.X > 10 && localNewPosition.X < 10)
                        {
                            // The mirror case: crossing X = 10 from the positive side pushes the
                            // creature back to X = 15.
                            _position = Vector3.Transform(new Vector3(15, localNewPosition.Y, localNewPosition.Z), fence.worldMatrix);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Walks towards a location; returns true once the location is within reach
        /// 
        /// </summary>
        /// <param name="_location"></param>
        /// <param name="world"></param>
        /// <param name="isBlind"></param>
        /// <returns></returns>
        public bool WalkTowards(Vector3 _location, World world, bool isBlind)
        {
            // Measures the squared horizontal distance from the head bone, not the body origin,
            // and compares that squared value directly with reach.Value. A head 3 units away gives
            // 9, which counts as within a reach value of 10. When blind, the walk target is offset
            // sideways to make the path weave, and blindNavTimer alternates walking with standing.
            float angleToTarget;
            Vector3 headPosition = Vector3.Transform(this.BodyPlan.Head.Bones[0].skeletalLocation, this.BodyPlan.creatureWorldMatrix);
            perceptionDistanceSquared =
                (new Vector2(_location.X, _location.Z) -
                new Vector2(headPosition.X, headPosition.Z)).LengthSquared();
            perceptionDistanceUpToDate = true;

            Vector3 targetLocation = _location;

            #region Navigate straight when blind
            if (isBlind)
            {
                Vector3 targetVector = _location - this._position;
                // Limits the vector to 1000 units so the sideways offset stays bounded. The offset
                // is at most 1000 × 0.05 × 0.6 = 30 units.
                if (targetVector.Length() > 1000)
                {
                    targetVector.Normalize();
                    targetVector *= 1000;
                }
                // Crossing with Up gives a horizontal direction perpendicular to the target. The
                // sine term swings it from side to side over simulation time.
                Vector3 unitEscapeVector = Vector3.Cross(targetVector, Vector3.Up) * 0.05f;
                Single sin = (float)Math.Sin(world.totalSimulationTime * 0.25f);
                targetLocation = _location + (unitEscapeVector * sin * 0.6f);
                
                // The game speed is truncated to an int, so multipliers below 1 leave the timer
                // unchanged.
                blindNavTimer -= (int)world.gameSpeedMultiplier;
                if (blindNavTimer < 1)
                {
                    blindNavTimer = 500;
                }
            }
            else
            {
                // Sighted walking keeps the timer high, so the branch below always walks.
                blindNavTimer = 500;
            }
            #endregion

            if (blindNavTimer > 61)
            {


                // angleToTarget is the heading angle towards the target, and it is passed to
                // MoveInDirection as the rotation to face.
                angleToTarget = VectorMath.GetAngleToTarget(_position, targetLocation);
               
                MoveInDirection(angleToTarget, world, false);

                // Body and limb animation is skipped for creatures at a level of detail that is
                // not rendered. Their movement still happens.
                if (LOD.LODLevel < LODLevel.NotRendered)
                {
                    // The wriggle phase advances in proportion to walk speed over adult size, so
                    // large creatures sway more slowly.
                    bodyPlan.Torso.Wriggle(bodyPlan.Limbs, 30f * world.totalSimulationTime / phenotype.adultSize * phenotype.WalkSpeed);

                    foreach (Limb limb in bodyPlan.Limbs)
                        limb.RunWalkAnimation(phenotype.WalkSpeed, genome.GSize.Size, world.gameSpeedMultiplier, true);
                }
            }
            else
            {
                FiniteStateMachine = CreatureFSM.Idle;
            }

            // Straightens the torso only on arrival. While the creature is still travelling, the
            // wriggle pose stays.
            if (perceptionDistanceSquared < phenotype.reach.Value)
            {
                bodyPlan.Torso.Straighten();
                return true;
            }
            else
            {
                return false;
            }
        }


        public bool WalkTowards(Vector3 _location, World world)
        {
            return WalkTowards(_location, world,false);
        }

        /// <summary>
        /// Works like WalkTowards without the blind weaving. It uses run speed and run energy cost,
        /// a faster wriggle (50 instead of 30) and limbs animated at three times walk speed.
        /// </summary>
        public bool RunTowards(Vector3 _location, World world)
        {
            float angleToTarget;
            Vector3 headPosition = Vector3.Transform(this.BodyPlan.Head.Bones[0].skeletalLocation, this.BodyPlan.creatureWorldMatrix);
            perceptionDistanceSquared =
                (new Vector2(_location.X,_location.Z) -
                new Vector2(headPosition.X, headPosition.Z)).LengthSquared();
            perceptionDistanceUpToDate = true;

            angleToTarget = VectorMath.GetAngleToTarget(_position, _location);
            
            MoveInDirection(angleToTarget, world, true);

            if (LOD.LODLevel < LODLevel.NotRendered)
            {
                bodyPlan.Torso.Wriggle(bodyPlan.Limbs, 50f * world.totalSimulationTime / phenotype.adultSize * phenotype.WalkSpeed);

                foreach (Limb limb in bodyPlan.Limbs)
                    limb.RunWalkAnimation(phenotype.WalkSpeed * 3, genome.GSize.Size, world.gameSpeedMultiplier, true);
            }

            if (perceptionDistanceSquared < phenotype.reach.Value)
            {
                bodyPlan.Torso.Straighten();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Heads directly away by flipping the target angle by π. distanceToPutBetween is compared
        /// with the squared distance, so a separation of 20 units needs an argument of 400.
        /// </summary>
        public bool RunAwayFrom(Vector3 _location, World world, float distanceToPutBetween)
        {
            float angleToTarget;
            Vector3 headPosition = Vector3.Transform(this.BodyPlan.Head.Bones[0].skeletalLocation, this.BodyPlan.creatureWorldMatrix);
            perceptionDistanceSquared = 
                (new Vector2(_location.X, _location.Z) - 
                new Vector2(headPosition.X,headPosition.Z)).LengthSquared();
            perceptionDistanceUpToDate = true;
            angleToTarget = VectorMath.GetAngleToTarget(_position, _location) - (float)Math.PI;
            MoveInDirection(angleToTarget, world,true);

            if (LOD.LODLevel < LODLevel.NotRendered)
            {
                bodyPlan.Torso.Wriggle(bodyPlan.Limbs, 50f * world.totalSimulationTime/phenotype.adultSize* phenotype.WalkSpeed);

                foreach (Limb limb in bodyPlan.Limbs)
                    limb.RunWalkAnimation(phenotype.WalkSpeed * 3, genome.GSize.Size, world.gameSpeedMultiplier, true);
            }

            if (perceptionDistanceSquared > distanceToPutBetween)
            {
                bodyPlan.Torso.Straighten();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Turns first, then steps along the heading after that turn, which may not yet face the
        /// target, so a creature arcs toward its goal. Water is treated as land when the creature
        /// is too cold, matching the grounding rule.
        /// </summary>
        private void MoveInDirection(float targetrotation, World world, bool running)
        {
            FiniteStateMachine = CreatureFSM.Moving;
            cTurnTowardsTargetRot(targetrotation,world.gameSpeedMultiplier);

            bool onLand = world.terrain.getHeight(_position.X, _position.Z) > world.waterPlane.waterHeight - bodyPlan.Torso.OffsetHeight / 2f || specimen.externalTemperature < .21f;

            // Walk and run differ only in the speed and cost picked here.
            float speed = running ? phenotype.RunSpeed : phenotype.WalkSpeed;
            float energyLoss = running ? phenotype.energyRunLoss : phenotype.energyWalkLoss;

            if (onLand)
            {
                _position += Matrix.CreateRotationY(_rotation).Forward * speed *
                             world.gameSpeedMultiplier;
                
            }
            else
            {
                // At 0.3 times speed, a walk speed of 2 covers 2 units per tick on land but only
                // 0.6 in water.
                _position += Matrix.CreateRotationY(_rotation).Forward * speed * world.gameSpeedMultiplier * 0.3f; //swimming is a bit slower

                splashTimer++;
                if (splashTimer > 6)
                {
                    world.particleManager.splashParticles.AddParticle(_position, Vector3.Zero);
                    splashTimer = 0;
                }
            }

            // The movement cost is queued against Health, not Energy.
            Health.QueueChange(HealthDeltaType.Moving, -energyLoss * world.gameSpeedMultiplier);

            // Keeps this creature's local vegetation lookup in step with its new position.
            UpdateLocalVegeNodes(world.vegeGrid, world.terrain.AbsoluteTerrainWidth, false);
        }

        public bool CapableOfMovement
        {
            get
            {
                return this.FiniteStateMachine != CreatureFSM.Dead;
            }
        }

        /// <summary>
        /// Compares the possible turning distances and turns the creature by its turn speed
        /// in the shortest direction towards the target rotation
        /// </summary>
        /// <param name="targetrotation"></param>
        /// <param name="gameSpeedMultiplier"></param>
        private void cTurnTowardsTargetRot(float targetrotation, float gameSpeedMultiplier)
        {
            #region non-negative modulo
            // Both angles are wrapped into [-π, π], so their raw difference lies in (-2π, 2π). The
            // candidates d, d−2π and d+2π then include the shortest signed turn. For a target of
            // 3.0 and a heading of -3.0: d = 6.0 and d−2π ≈ −0.28, so the creature turns
            // negatively by the short way.
            float targetModulo = MathHelper.WrapAngle(targetrotation);
            float rotationModulo = MathHelper.WrapAngle(_rotation);

            #region Turning
            float difference = targetModulo - rotationModulo;
            float differenceLess2Pi = targetModulo - rotationModulo - MathHelper.TwoPi;
            float differencePlus2Pi = targetModulo - rotationModulo + MathHelper.TwoPi;
            float distance = Math.Abs(difference);

            float distanceLess2Pi = Math.Abs(differenceLess2Pi);

            float distancePlus2Pi = Math.Abs(differencePlus2Pi);

            float choice = 0;

            if (distancePlus2Pi < distanceLess2Pi)
            {
                if (distance < distancePlus2Pi)
                {
                    choice = difference;
                }
                else
                {
                    choice = differencePlus2Pi;
                }
            }
            else
            {
                if (distance < distanceLess2Pi)
                {
                    choice = difference;
                }
                else
                {
                    choice = differenceLess2Pi;
                }
            }
            // Within 0.1 rad the heading snaps to the target. Otherwise it steps by turnSpeed
            // times game speed, which is 0.05 rad at speed 1, and the head is recentred.
            if (choice < -0.1f)
            {

                _rotation -= turnSpeed * gameSpeedMultiplier;
                bodyPlan.headAnimationController.LookForward(bodyPlan);
            }
            else if (choice > 0.1f)
            {

                _rotation += turnSpeed * gameSpeedMultiplier;
                bodyPlan.headAnimationController.LookForward(bodyPlan);

            }
            else _rotation = MathHelper.WrapAngle(targetrotation);
            #endregion
            #endregion
        }

        /// <summary>
        /// 
        /// Eats from the given food source, moving energy to this creature.
        /// 
        /// </summary>
        /// <param name="foodSource"></param>
        /// <param name="gameSpeedMultiplier"></param>
        /// <param name="totalSimulationTime"></param>
        internal void Eat(IEdible foodSource, float gameSpeedMultiplier, float totalSimulationTime)
        {
            // Each food type splits a bite in two. energyRemoved is what the source loses,
            // amountToEat is what this creature gains as energy after efficiency and diet, and the
            // gap is queued as biomass. Tree example at speed 1: eatRate 1 and head scale 1 give a
            // raw bite of 20. With efficiency 1, source efficiency 0.5 and vegetation diet 0.5,
            // the gain is 1×0.6×20×0.5×0.5 = 3, the tree loses 20 and biomass rises by 17. Sources
            // that are not edible are ignored.
            if (foodSource.IsEdible)
            {
                this.CurrentAction = ActionType.OM_NOM_NOM;

                float amountToEat;
                float energyRemoved;
                float extraBiomassDelta;


                if (foodSource is Ecosystem.TreeObject)
                {
                    bodyPlan.headAnimationController.LookAt((Entity)foodSource);
                    bodyPlan.headAnimationController.NodHead(totalSimulationTime);
                    // If the tree has only 2 energy left, both values become 2 and the biomass
                    // delta is 0.
                    amountToEat = MathHelper.Min(
                        WorldOptions.VegetationEfficiency * (0.6f) * (phenotype.eatRate * bodyPlan.Head.actualScale * foodEatRateModifier) * gameSpeedMultiplier * foodSource.Efficiency * phenotype.vegeDiet.Value,
                        foodSource.EdibleEnergy
                        );//The minimum method prevents a creature from eating more than what's in the tree

                    energyRemoved = MathHelper.Min(
                        phenotype.eatRate * bodyPlan.Head.actualScale * foodEatRateModifier * gameSpeedMultiplier,
                        foodSource.EdibleEnergy
                        );

                    extraBiomassDelta = energyRemoved - amountToEat;


                    this.Energy.QueueChange(EnergyDeltaType.EatingVegetation, amountToEat);
                    this.Biomass.QueueChange(BiomassDeltaType.EatingVegetationInefficiency, extraBiomassDelta);

                    foodSource.Consume(energyRemoved);
                    PerceptionCircle.Update(((Ecosystem.TreeObject)foodSource)._position, 30, true, false);
                    treeEnergyConsumedThisFrame += amountToEat;
                }
                else if (foodSource is Creature)
                {
                    bodyPlan.headAnimationController.LookAt((Entity)foodSource);
                    bodyPlan.headAnimationController.NodHead(totalSimulationTime);
                    // When another creature is the food source, its Efficiency of 0.8 applies, and
                    // the meat diet replaces the vegetation diet.
                    amountToEat = MathHelper.Min(
                        WorldOptions.MeatEfficiency * (0.6f) * (phenotype.eatRate * bodyPlan.Head.actualScale * foodEatRateModifier) * gameSpeedMultiplier * foodSource.Efficiency * phenotype.meatDiet.Value,
                        foodSource.EdibleEnergy
                        );//The minimum method prevents a creature from eating more than what's in the source

                    energyRemoved = MathHelper.Min(
                        phenotype.eatRate * bodyPlan.Head.actualScale * foodEatRateModifier * gameSpeedMultiplier,
                        foodSource.EdibleEnergy
                        );

                    extraBiomassDelta = energyRemoved - amountToEat;


                    this.Energy.QueueChange(EnergyDeltaType.EatingMeat, amountToEat);
                    this.Biomass.QueueChange(BiomassDeltaType.EatingMeatInefficiency, extraBiomassDelta);

                    foodSource.Consume(energyRemoved);
                    PerceptionCircle.Update(((Creature)foodSource)._position, ((Creature)foodSource).SelectionCircleSize, true, false);
                    meatEnergyConsumedThisFrame += amountToEat;
                }
                else if (foodSource is GrazeSpot)
                {
                    // Caps diet benefit on grass: min(v, 0.2v + 0.4). A diet of 0.25 gives 0.25
                    // and a diet of 1 gives 0.6. The two terms cross at v = 0.5, beyond which
                    // benefit grows slowly.
                    float fertilityTimesVegeDiet = MathHelper.Min(phenotype.vegeDiet.Value,phenotype.vegeDiet.Value*decayRate+0.4f);
                    amountToEat = MathHelper.Min(
                        WorldOptions.GrazingEfficiency * (0.020f * 6f) * gameSpeedMultiplier * foodSource.Efficiency * fertilityTimesVegeDiet,
                        foodSource.EdibleEnergy
                        );//The minimum method prevents a creature from eating more than what's in the source

                    // The amount taken from a graze spot is fixed at 0.16 times game speed and
                    // does not depend on head size or eat rate.
                    energyRemoved = MathHelper.Min(
                        (0.020f * 8f) * gameSpeedMultiplier,
                        foodSource.EdibleEnergy
                        );

                    extraBiomassDelta = energyRemoved - amountToEat;

                    this.Energy.QueueChange(EnergyDeltaType.Grazing, amountToEat);
                    this.Biomass.QueueChange(BiomassDeltaType.EatingVegetationInefficiency, extraBiomassDelta);
                    foodSource.Consume(energyRemoved);
                    bodyPlan.headAnimationController.Graze(bodyPlan.orientation, totalSimulationTime);
                    PerceptionCircle.Update(((GrazeSpot)foodSource)._position, 30, true, true);
                    grassEnergyConsumedThisFrame += amountToEat;
                }
            }
        }


        /// <summary>
        /// 
        /// Returns whether the currentTree, in regards to what the world indicates to us about it, is edible given the caller's internal conditions
        /// 
        /// </summary>
        /// <param name="currentTree"></param>
        /// <param name="world"></param>
        /// <returns></returns>
        internal bool CanEat(Ecosystem.TreeObject currentTree, World world)
        {
            // A tree is edible only when its foliage is below head height, its size is above 1, it
            // lies inside the map boundaries and no fence stands between it and this creature.
            if (currentTree.FoliageHeight < this.BodyPlan.HeadHeight && currentTree.size > 1f)
                if (world.MapBoundaries.Contains(currentTree._position))
                    if (!world.fenceList.FenceBetween(currentTree._position, _position))
                        return true;
            return false;
        }


        /// <summary>
        /// Turns creature into IEdible instance
        /// </summary>
        /// <param name="world"></param>
        /// <param name="speciesList"></param>
        /// <param name="totalSimulationTime"></param>
        public void Die(World world, SpeciesALRE.World.Speciation.SpeciesList speciesList, float totalSimulationTime)
        {
            // Does nothing if the creature is already dead, so repeat calls are harmless. It
            // converts the creature into a corpse whose energy and health become biomass, updates
            // the species records and, if this was the last member, marks the species extinct and
            // fossilises it.
            if (this.FiniteStateMachine != CreatureFSM.Dead)
            {

                if (isSelected)
                    isSelected = false;

                FiniteStateMachine = CreatureFSM.Dead;

                //Copy over species instantaneously for when the creature gets removed from this.species
                species.meatEnergyConsumed += meatEnergyConsumed;
                species.grassEnergyConsumed += grassEnergyConsumed;
                species.treeEnergyConsumed += treeEnergyConsumed;

                // Queues energy and health to drop by their current values and biomass to rise by
                // the same amounts. ResetMaximum then sets the biomass ceiling to the total of the
                // three values as read here.
                this.Energy.QueueChange(EnergyDeltaType.DeathTransferToBiomass, -this.Energy.Value);
                this.Health.QueueChange(HealthDeltaType.DeathTransferToBiomass, -this.Health.Value);

                this.Biomass.QueueChange(BiomassDeltaType.DeathTransferFromEnergy, this.Energy.Value);
                this.Biomass.QueueChange(BiomassDeltaType.DeathTransferFromHealth, this.Health.Value);

                this.Biomass.ResetMaximum(this.Biomass.Value + this.Energy.Value + this.Health.Value);

                this.CurrentAction = ActionType.DED;
                PerceptionCircle.Update(Vector3.Zero, 0, false, false);

                for (int i = 0; i < 10; i++)
                    world.particleManager.bloodParticles.AddParticle(_positionWithHeight, Vector3.Zero);

                if (species != null)
                {
                    species.RemoveCreature(this);

                    if (species.creatures.Count == 0)
                    {
                        // The extinction time and message are set only once. A species whose
                        // timeExtinction is already non-zero still moves to the Extinct list.
                        if (species.timeExtinction == 0)
                        {
                            species.timeExtinction = totalSimulationTime;
                            species.isExtinct = true;
                            UIManager.CurrentInstance.MessagingHandler.AddMessage(species.Name.ToString() + " has gone extinct.");
                        }

                        speciesList.Extinct.Add(species);
                        speciesList.Remove(species);
                        // This body still lies in the world, so the species always gets its fossil.
                        world.FossiliseSpecies();
                    }
                }
                //Check if the creature was in our nursery, remove it.
                if (this.Owner == SpeciesALRE.World.Speciation.Ownership.PlayerOwned)
                {
                    // Only player-owned creatures are checked against the nursery on death; when
                    // one is found, it is removed and its owner reverts to Wild.
                    if (world.Nursery.Creatures.Contains(this))
                    {
                        world.Nursery.RemoveCreature(this);
                        Owner = SpeciesALRE.World.Speciation.Ownership.Wild;
                    }
                }
            }
        }

        /// <summary>
        /// Samples headings from 0 to just under π in 0.1π steps, each shifted by a random offset
        /// in [-π/2, π/2). It keeps the spot whose temperature in degrees is closest to the skin's
        /// optimum. Angles are absolute, not relative to the current facing. The winner is clamped
        /// to the map afterwards, so the returned point can differ from the one sampled.
        /// </summary>
        internal Vector3 FindComfortableSpot(float distance, World world)
        {
            float comfortDifference = float.MaxValue;
            Vector3 comfortSpot = Vector3.Zero;

            for (float angle = 0; angle < MathHelper.Pi; angle += MathHelper.Pi * 0.1f)
            {
                Vector3 testSpot = _position + Matrix.CreateRotationY(angle + GameRandom.NextFloat() * MathHelper.Pi - MathHelper.PiOver2).Forward * distance;
                Vector2 vSafeposition = new Vector2(MathHelper.Clamp(testSpot.X, 0.01f, world.terrain.AbsoluteTerrainWidth - 0.01f), MathHelper.Clamp(testSpot.Z, 0.01f, world.terrain.AbsoluteTerrainWidth - 0.01f));
                Rg32 fertTemp = world.vegeGrid.GetFertilityTemperatureAtLocation(vSafeposition, world.terrain.AbsoluteTerrainWidth);
                float degreePositionTemp = World.TemperatureToDegrees(fertTemp.ToVector2().X);

                float testDifference = Math.Abs(degreePositionTemp - Phenotype.Skin.OptimalTemperature);

                if (testDifference < comfortDifference)
                {
                    comfortDifference = testDifference;
                    comfortSpot = testSpot;
                }
            }
            comfortSpot = world.MapBoundaries.ClampPosition(comfortSpot);

            PerceptionCircle.Update(comfortSpot, 20, false, true);
            return comfortSpot;
        }

        /// <summary>
        /// Each call heals at a factor of 0.25 and keeps the head forward. Z particles appear only
        /// when the creature still has energy and more than 60 game-speed units have passed since
        /// the last one.
        /// </summary>
        internal void Sleep(World world, float gameSpeedMultiplier, float totalSimulationTIme)
        {
            CurrentAction = ActionType.ZZzzz;
            FiniteStateMachine = CreatureFSM.Sleeping;
            this.Specimen.Heal(this.Phenotype, gameSpeedMultiplier, .25f);
            bodyPlan.headAnimationController.LookForward(this.BodyPlan);
            sleepZTimer += gameSpeedMultiplier;
            if (sleepZTimer > 60 && Energy.Value > 0)
            {
                world.particleManager.sleepZParticles.AddParticle(_position, Vector3.Zero);
                sleepZTimer = 0;
            }

            PerceptionCircle.Update(Vector3.Zero, 0, false, false);
        }

        /// <summary>
        /// Corpses shrink by decayRate per call. Once their biomass is gone they offer no edible
        /// energy.
        /// </summary>
        public void Decay(float gameSpeedMultiplier)
        {
            float biomassChange = decayRate * gameSpeedMultiplier;

            this.Biomass.QueueChange(BiomassDeltaType.Decay, -biomassChange);

            PerceptionCircle.Update(Vector3.Zero, 0, false, false);
        }
        #endregion
        #region IEdible Members
        /// <summary>
        /// Eaters queue their bite here as lost biomass, and EdibleEnergy reports the same biomass,
        /// so both sides of Eat see one pool.
        /// </summary>
        public void Consume(float amount)
        {
            Biomass.QueueChange(BiomassDeltaType.BeingEaten, -amount);
        }

        /// <summary>
        /// Fraction applied by predators in Eat's meat branch and in CalculateOptimality's food
        /// score.
        /// </summary>
        public float Efficiency { get { return 0.8f; } }

        public float EdibleEnergy { get { return Biomass.Value; } }

        #endregion
        #region Mating Methods and Variables
        /// <summary>
        /// The first call starts intimacy and sets actionTimer to 1. Later calls show MATE until
        /// UpdateBehaviorals has run the timer below zero, about 100 ticks at speed 1. Then the
        /// partner's genes are copied. Only this creature records the partner; the Target's own
        /// state is not changed here.
        /// </summary>
        public void Mate(Creature Target, float gameSpeedMultiplier)
        {
            float angleToTarget = VectorMath.GetAngleToTarget(_position, Target._position);

            cTurnTowardsTargetRot(angleToTarget,gameSpeedMultiplier);

             PerceptionCircle.Update(Target._position, Target.SelectionCircleSize, true, false);

            //Standard time=1 second for intimacy
            if (!specimen.isMating)
            {
                specimen.isMating = true;
                actionTimer = 1;
            }
            else
            {
                if (actionTimer > 0)
                {
                    this.CurrentAction = ActionType.MATE;
                }
                else
                {
                    // Mating replaces lastMateGenome's gene list with the partner's; GiveBirth
                    // merges this genome with the creature's own when the creature is no longer a
                    // virgin.
                    lastMateGenome.GeneticValues.Clear();
                    lastMateGenome.GeneticValues.AddRange(Target.GeneticValues);
                    specimen.isVirgin = false;
                    specimen.isMating = false;
                    this.CurrentAction = ActionType.DONE;
                }
            }

        }
        #endregion
        #region Fight
        /// <summary>
        /// Each call faces the target and moves away from it by 0.2 units at speed 1, which adds up
        /// to about 10 units over the fifty calls until attackTimer runs out. Then it lunges 10
        /// units back and strikes. Damage is AttackDamage × DamageModifier ÷ (armour + 0.2). Damage
        /// 5, modifier 1 and armour 0.8 give 5, moved from the target's health into its biomass.
        /// </summary>
        internal void Attack(World world, Creature Target, float gameSpeedMultiplier)
        {
            float globalAttackTimer = 0.020f;
            float numActions = 1 / globalAttackTimer;

            float attackDistance = 10;

            float angleToTarget = VectorMath.GetAngleToTarget(_position, Target._position);
            cTurnTowardsTargetRot(angleToTarget, gameSpeedMultiplier);

            Vector3 difference = _position - Target._position;
            // Normalising a zero vector would give NaN, so overlapping creatures use a fixed
            // direction instead.
            if (difference == Vector3.Zero)
                difference = Vector3.Forward;
            difference.Normalize();

            _position += difference * gameSpeedMultiplier * globalAttackTimer * attackDistance;

            attackTimer -= globalAttackTimer * gameSpeedMultiplier;
            PerceptionCircle.Update(Target._position, Target.SelectionCircleSize, true, false);
            //Just got done with running up
            if (attackTimer < 0)
            {
                Vector3 headPosition = Vector3.Transform(this.BodyPlan.Head.Bones[0].skeletalLocation, this.BodyPlan.creatureWorldMatrix);
                perceptionDistanceSquared =
                    (new Vector2(Target._position.X, Target._position.Z) -
                    new Vector2(headPosition.X, headPosition.Z)).LengthSquared();
                perceptionDistanceUpToDate = true;

                #region Perform attack
                this.CurrentAction = ActionType.ATTACK;
                    float deltaDamage = phenotype.AttackDamage.Value * WorldOptions.DamageModifier / (Target.phenotype.Skin.Armour + 0.2f);
                    Target.Biomass.QueueChange(BiomassDeltaType.Damage, deltaDamage);
                    Target.Health.QueueChange(HealthDeltaType.Damage, -deltaDamage);

                    Target.CurrentAction = ActionType.OW;

                    _position -= difference * attackDistance;
                    attackTimer = 1;

                    world.particleManager.attackParticles.AddParticle(Target._positionWithHeight, Vector3.Zero);
                #endregion
            }
        }
        #endregion
        #region Sensory Methods
        /// <summary>
        /// Divides the food score, so prey that several creatures are already chasing looks less
        /// attractive.
        /// </summary>
        public int NumberOfCreaturesTryingToEatMe { get; set; }

        private float foodSourceOptimality = 0;
        public float FoodSourceOptimality
        {
            get
            {
                return foodSourceOptimality;
            }
        }
        /// <summary>
        /// Scores this creature as prey for the given predator. The food score is capped by the
        /// predator's missing energy. From it the code subtracts travel cost (distance ÷ walk speed
        /// × walk energy cost), expected retaliation and a kinship threat. The threat is max(200 −
        /// 3 × genetic difference, 0) × empathy, so a difference of 50 gives 50 and anything at or
        /// above about 66.7 gives 0. Motivation multiplies the food side and divides the danger
        /// side.
        /// </summary>
        public void CalculateOptimality(Creature predator)
        {
            //Positive score is your potential energy to gain
            float foodScore = MathHelper.Min((Biomass.Value + Health.Value + Energy.Value) * this.Efficiency * predator.Phenotype.meatDiet.Value,
                predator.MaximumEnergy - predator.Energy.Value);

            //Negative score is the distance to travel
            float locationScore = Vector3.Distance(predator._position, _position) /predator.Phenotype.WalkSpeed * predator.Phenotype.energyWalkLoss;

            //Negative score is how much he'll attack back
            float attackScore = 0;
            if (FiniteStateMachine != CreatureFSM.Dead)
                attackScore = predator.Health.Value * 0.5f;

            float threatScore =0;

            // Inside sight or hearing range this replaces the default retaliation, even for a
            // corpse. It is multiplied by 10 when it would exceed the predator's health and by 2
            // otherwise.
            if (predator.CanSeePosition( _position) || predator.CanHearPosition( _position))
            {
                attackScore = phenotype.AttackDamage.Value * ( ( Health.Value ) / ( predator.phenotype.AttackDamage.Value ) );
                
                if (attackScore > predator.Health.Value)
                    attackScore *= 10;
                else attackScore *= 2;

                threatScore = MathHelper.Max(200 - Genome.GetGeneticDifference(predator) * 3, 0) ;

                threatScore *= predator.Personality.Empathy;

                // A corpse keeps only 1% of the kinship threat.
                if (FiniteStateMachine == CreatureFSM.Dead)
                    threatScore *= .01f;
            }


            float focusScore = foodScore / (NumberOfCreaturesTryingToEatMe + 1);

            focusScore *= predator.Personality.Motivation;

            float dangerScore = attackScore + threatScore + locationScore;

            dangerScore /= predator.Personality.Motivation;

            foodSourceOptimality = focusScore - dangerScore;
        }

        
        /// <summary>
        /// 
        /// Determines which sense the creature navigates towards the entity with
        /// 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        internal NavigationMode DetermineBestSense(Entity entity)
        {
            // Later checks override earlier ones, so eyesight beats hearing whenever both ranges
            // cover the target. The heard location is still stored in the context in that case. An
            // entity that is not IAudible can only be sensed by smell or sight.
            NavigationMode selectedSense = NavigationMode.Smell;
            {
                float distanceToTarget = Vector3.Distance(entity._position, _position);

                if (distanceToTarget < phenotype.hearingRange && entity is IAudible)
                {
                    selectedSense = NavigationMode.Hearing;
                    Context.LastHeardTargetLocation = entity._position;//target
                }
                if (distanceToTarget < phenotype.eyesightRange)
                {
                    selectedSense = NavigationMode.Sight;
                }
            }

            return selectedSense;
        }

        internal void ScanNearbyCreatures()
        {
        }

        internal bool ScanForSpecificTarget(Entity target)
        {
            return false;
        }

        internal bool CanSeePosition(Vector3 target)
        {
            // Compares squared 3D distances to avoid a square root, so height differences count
            // toward the range.
            if (Vector3.DistanceSquared(_position,target) < phenotype.eyesightRange * phenotype.eyesightRange)
                return true;
            else return false;
        }

        internal bool CanHearPosition(Vector3 target)
        {
            if (Vector3.DistanceSquared(_position, target) < phenotype.hearingRange*phenotype.hearingRange)
                return true;
            else return false;
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// 
        /// Saves creature state
        /// 
        /// </summary>
        /// <param name="writer">Xml writer to save to</param>
        public void Save(XmlWriter writer)
        {
            // Writes the scalar state as attributes, then child elements for the genome and brain
            // in the order Load relies on. The species is stored as an index rather than a
            // reference. A species found in neither the live list nor the Extinct list writes
            // IsAlive false with index -1.
            writer.WriteStartElement("Creature");

            writer.WriteAttribute("_position", _position);
            writer.WriteAttribute("_rotation", _rotation);
            writer.WriteAttribute("Health", this.Health.Value);
            writer.WriteAttribute("Energy", this.Energy.Value);
            writer.WriteAttribute("Pregnancy", Pregnancy.Value);
            writer.WriteAttribute("Biomass", this.Biomass.Value);
            writer.WriteAttribute("State", (int)this.FiniteStateMachine);
            writer.WriteAttribute("Age", Specimen.age.Value);
            writer.WriteAttribute("EnergySpentOnChildhood", Specimen.EnergySpentOnChildhood);
            writer.WriteAttribute("Generation", generation);
            writer.WriteAttribute("IsActive", isActive);
            writer.WriteAttribute("Owner", (int)Owner);
            writer.WriteAttribute("InNursery", inNursery);

            //Save genome (before the brain: loading the genome resets the brain)
            Genome.Save(writer);

            //Save brain
            brain.Save(writer);

            //Save index of the species
            writer.WriteStartElement("SpeciesIndex");

            // A live species is saved by its index in SpeciesList. Otherwise IsAlive false tells
            // the loader to use the Extinct list instead.
            int index = species.SpeciesList.IndexOf(species);
            if (index == -1)
            {
                writer.WriteAttribute("IsAlive", "false");
                index = species.SpeciesList.Extinct.IndexOf(species);
            }
            else
                writer.WriteAttribute("IsAlive", "true");

            writer.WriteAttribute("Index", index);

            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        /// <summary>
        /// 
        /// Used during the load-phase to link back to the proper species.
        /// 
        /// </summary>
        private bool justLoadedSpeciesIsAlive = false;
        /// <summary>
        /// Load only stores the flag and index. Whoever restores species links must choose the live
        /// or extinct list from this flag.
        /// </summary>
        public bool JustLoadedSpeciesIsAlive { get { return this.justLoadedSpeciesIsAlive; } private set { this.justLoadedSpeciesIsAlive = value; } }

        /// <summary>
        /// 
        /// Related to `JustLoadedSpeciesIsAlive`
        /// 
        /// </summary>
        private int justLoadedSpeciesIsAliveIndex;
        public int JustLoadedSpeciesIndex { get { return this.justLoadedSpeciesIsAliveIndex; } private set { this.justLoadedSpeciesIsAliveIndex = value; } }

        /// <summary>
        /// 
        /// Loads state from a saved creature node
        /// 
        /// </summary>
        /// <param name="creatureNode">Saved creature node</param>
        public void Load(XmlNode creatureNode)
        {
            // Uses a new local genome rather than the field. It is read first and then copied into
            // this creature with no mutation, which rebuilds body plan, phenotype and specimen. A
            // Brain element processed after that resets and reloads the brain. The attributes are
            // applied last, so the saved stats override the rebuilt starting values and are
            // bounded by the rebuilt phenotype. Pregnancy, for example, ranges from 0 to the birth
            // energy cost.
            Genome genome = new Genome(cData, sData);
            foreach (XmlNode node in creatureNode)
            {
                switch (node.LocalName)
                {
                    case "Genome":
                        genome.Load(node);
                        InitialiseFromGenome(cData, 0, genome);
                        break;
                    case "Brain":
                        brain.Reset();
                        brain.Start();
                        brain.Load(node);
                        break;
                    case "SpeciesIndex":
                        JustLoadedSpeciesIsAlive = bool.Parse(node.Attributes["IsAlive"].Value);
                        JustLoadedSpeciesIndex = int.Parse(node.Attributes["Index"].Value);
                        break;
                }
            }

            _position = creatureNode.Attributes["_position"].ValueToVector3();
            _rotation = creatureNode.Attributes["_rotation"].ValueToFloat();
            Health.Initialise(creatureNode.Attributes["Health"].ValueToFloat(), 0, Phenotype.hPMax.Value);
            Energy.Initialise(creatureNode.Attributes["Energy"].ValueToFloat(), 0, Phenotype.energyMax.Value);
            Pregnancy.Initialise(creatureNode.Attributes["Pregnancy"].ValueToFloat(), 0, Phenotype.birthEnergyCost);
            Biomass.Initialise(creatureNode.Attributes["Biomass"].ValueToFloat());
            // State and Owner were saved as integers. Enum.Parse accepts numeric strings, so they
            // map back to the same members.
            FiniteStateMachine = (CreatureFSM)Enum.Parse(typeof(CreatureFSM), creatureNode.Attributes["State"].Value);
            Specimen.age.Initialise(creatureNode.Attributes["Age"].ValueToFloat());
            Specimen.EnergySpentOnChildhood = creatureNode.Attributes["EnergySpentOnChildhood"].ValueToFloat();
            generation = creatureNode.Attributes["Generation"].ValueToInt();
            isActive = creatureNode.Attributes["IsActive"].ValueToBool();
            // Keeps the two flags complementary, as AddToWorld and the constructor do.
            inQueue = !isActive;
            Owner = (Speciation.Ownership)Enum.Parse(typeof(Speciation.Ownership), creatureNode.Attributes["Owner"].Value);
            inNursery = bool.Parse(creatureNode.Attributes["InNursery"].Value);
        }
        #endregion
        #region Diet and Food

        /// <summary>
        /// Lifetime totals that Die adds to the species. The per-frame counters below are raised by
        /// Eat by the energy each bite actually gives this creature.
        /// </summary>
        public float meatEnergyConsumed = 0;
        public float treeEnergyConsumed = 0;
        public float grassEnergyConsumed = 0;

        public float meatEnergyConsumedThisFrame = 0;
        public float treeEnergyConsumedThisFrame = 0;
        public float grassEnergyConsumedThisFrame = 0;

        #endregion
    }
}
