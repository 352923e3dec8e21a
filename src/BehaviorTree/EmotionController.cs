/*
 * Runs one creature's emotional decision-making each tick as a behavior-tree composite. On_Act
 * updates all six emotions and routes pending sensory pings to them. Pings that are seen but not
 * heard are held back until a scan finishes. It then chooses which emotion's subtree acts, using
 * the highest emotion and emergency thresholds. It also derives a happiness score and a mood word
 * from the strongest emotion. The fields highestEmotion, currentEmotion and the scanning state
 * carry over between ticks, so results depend on the order of earlier calls.
 */
using System.Collections.Generic;
using System.Linq;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Creatures.AI;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// A composite behavior, the Emotion Controller keeps track of all the Emotions associated with a Creature, and the Behavior Trees, sorted into Emotions, that define the Creature's current FiniteStateMachine-associated state. This typical consideration of FSMs is useful, but this a more flexible formulation.
    /// </summary>
    public class EmotionController : Composite
    {
        /// <summary>
        /// Recomputed at the end of every On_Act from the highest emotion's Value.
        /// </summary>
        private float happiness;
        public float Happiness
        {
            get { return happiness; }
            private set { happiness = value; }
        }

        /// <summary>
        /// Chosen from the happiness bands in On_Act; it is either an emotion's adjective or a
        /// fixed word.
        /// </summary>
        private string happinessDescriptor;
        public string HappinessDescriptor
        {
            get { return happinessDescriptor; }
            private set { happinessDescriptor = value; }
        }

        /// <summary>
        /// The highest-valued Emotion that the Creature has.
        /// </summary>
        public Emotion highestEmotion = null;

        /// <summary>
        /// The current emotion in use by the Creature.
        /// </summary>
        public Emotion currentEmotion = null;

        /// <summary>
        /// All the potential emotions a Creature can have, keyed to context-specific names.
        /// </summary>
        public Dictionary<string, Emotion> emotions = new Dictionary<string,Emotion>();

        /// <summary>
        /// Scanning state persists across ticks: pings collected here wait until scanTimer passes
        /// its limit before the emotions see them.
        /// </summary>
        private bool isScanning = false;
        private float scanTimer = 0f;
        private List<PingMessage> scannedPings = new List<PingMessage>();

        /// <summary>
        /// Initializes a new Emotion Controller for a Creature, giving it all of the potential emotions it will ever have.
        /// </summary>
        /// <param name="creature">The Creature to control</param>
        public EmotionController(Creature creature)
        {
            // The numeric second arguments are passed straight to each emotion's constructor;
            // their meaning lives in those classes.
            emotions.Add("Hunger", new Hunger(creature, 0.4f).Reportable());
            emotions.Add("Anger", new Anger(creature, 1f).Reportable());
            emotions.Add("Amorousness", new Amorousness(creature, 0.1f).Reportable());
            emotions.Add("Discomfort", new Discomfort(creature, 0.3f).Reportable());
            emotions.Add("Fear", new Fear(creature, 1f).Reportable());
            emotions.Add("Fatigue", new Fatigue(creature, 0.2f).Reportable());

            // Hunger is the starting emotion, both here and after Reset.
            highestEmotion = emotions["Hunger"];
            currentEmotion = highestEmotion;

            // Children is built from the same dictionary values, so Reset and the per-tick updates
            // cover the same six emotions.
            Children = emotions.Values.ToArray();

            // Until the first On_Act these placeholder values are what callers read.
            Happiness = 0.5f;
            HappinessDescriptor = "Unknown";
        }

        public override void Reset()
        {
            foreach (var e in Children) e.Reset();
            // Only the emotions are reset; scanning state and queued pings are left as they are.
            highestEmotion = emotions["Hunger"];
            currentEmotion = highestEmotion;
        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Zeroes every emotion's values but keeps highestEmotion and currentEmotion pointing at
        /// the same objects.
        /// </summary>
        public void Clear()
        {
            foreach (var emotion in emotions.Values)
            {
                emotion.floatingValue = 0f;
                emotion.baselineValue = 0f;
            }
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature creature = entity as Creature;

            emotions["Hunger"].Update(world.gameSpeedMultiplier);
            emotions["Fatigue"].Update(world.gameSpeedMultiplier);
            emotions["Anger"].Update(world.gameSpeedMultiplier);
            emotions["Fear"].Update(world.gameSpeedMultiplier);
            emotions["Amorousness"].Update(world.gameSpeedMultiplier);
            emotions["Discomfort"].Update(world.gameSpeedMultiplier);

            // Drains the creature's pending pings; the loop ends only once LastPingIndex is no
            // longer above zero. A ping that is seen and heard is interpreted visually at once.
            // One that is only seen is deferred to the scan. One that is only heard is interpreted
            // audibly. One that is neither is dropped.
            while (creature.Context.LastPingIndex > 0)
            {
                var ping = creature.Context.GetPing();

                if (ping.Reciever.CanSeePosition(ping.Sender._position))
                {
                    if (ping.Reciever.CanHearPosition(ping.Sender._position))
                    {
                        foreach (var e in emotions.Values)
                        {
                            e.InterpretVisualPing(ping, creature);
                        }
                    }
                    else
                    {
                        scannedPings.Add(ping);
                        isScanning = true;
                    }
                }
                else
                {
                    if (ping.Reciever.CanHearPosition(ping.Sender._position))
                    {
                        foreach (var e in emotions.Values)
                        {
                            e.InterpretAudiblePing(ping, creature);
                        }
                    }
                }
            }

            // highestEmotion is not reset first, so it changes only when another emotion's Value
            // beats its current one. An emotion whose Value exceeds the current emotion's by more
            // than its emergencyThreshold becomes highest and fails the running subtree. The break
            // stops the remaining emotions from being compared on that tick.
            foreach (var e in emotions.Values)
            {
                if (e.Value > highestEmotion.Value)
                {
                    highestEmotion = e;
                }

                if (e.Value - e.emergencyThreshold > currentEmotion.Value)
                {
                    highestEmotion = e;
                    currentEmotion.FailBackwards();
                    break;
                }
            }
            
            // When the running subtree has finished either way, control moves to the highest
            // emotion, which is restarted from a fresh child.
            if (currentEmotion.HasSucceeded())
            {
                currentEmotion = highestEmotion;
                currentEmotion.ResetChild();
                currentEmotion.Start();
            }
            else if (currentEmotion.HasFailed())
            {
                currentEmotion = highestEmotion;
                currentEmotion.ResetChild();
                currentEmotion.Start();
            }

            // While scanning, no subtree acts. This includes the tick on which scanning began,
            // because the flag is set in the ping loop above.
            if (!isScanning)
            {
                if (currentEmotion.IsRunning())
                {
                    currentEmotion.Act(entity, world, ref routineTree);
                }
            }

            // Happiness is 1 minus the square of the highest emotion's Value. For example, 0.9
            // gives 0.19, which picks the emphatic adjective. A value of 0.8 gives 0.36, which
            // picks the plain adjective. A value of 0.7 gives 0.51, which gives "Okay".
            Happiness = 1f - (highestEmotion.Value * highestEmotion.Value); // math is nice

            if (Happiness < 0.2f) HappinessDescriptor = highestEmotion.EmphaticAdjective;
            else if (Happiness < 0.4f) HappinessDescriptor = highestEmotion.Adjective;
            else if (Happiness < 0.6f) HappinessDescriptor = "Okay";
            else HappinessDescriptor = "Content";


            if (isScanning)
            {
                // Time advances by the game speed. At a multiplier of 1 the scan lasts 91 ticks
                // before the deferred pings are interpreted visually and cleared.
                scanTimer += world.gameSpeedMultiplier;
                creature.FiniteStateMachine = CreatureFSM.Scanning;

                if (scanTimer > 90)
                {
                    scanTimer = 0;
                    isScanning = false;

                    foreach (var ping in scannedPings)
                    {
                        foreach (var e in emotions.Values)
                        {
                            e.InterpretVisualPing(ping, creature);
                        }
                    }
                    scannedPings.Clear();
                }
            }
        }
    }
}
