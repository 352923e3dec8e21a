/*
 * Tests behaviour-tree routines on their own and whole simulated worlds. A single TestGame, shared
 * through the xUnit "Game" collection, gives each test a world; most tests load a fresh one first.
 * The WorldSetup helpers move or kill creatures the way the player's tools do. The tests then run
 * frames and check the creatures' context, emotions, energy and positions. Sequence and Selector
 * are driven tick by tick through Act, with the same routine list passed by ref on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using SpeciesALRE.BehaviorTree;
using SpeciesALRE.UI;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Creatures.AI;
using Xunit;

namespace SpeciesALRE.Tests
{
    /// <summary>
    /// Worlds built by the running game as the new world screen starts them, and the player's
    /// tools (carry, kill) done the way Game1 does them.
    /// </summary>
    static class WorldSetup
    {
        /// <summary>Move tool: a lifted creature is carried over fences.</summary>
        public static void Carry(World.World world, Creature creature, Vector3 to)
        {
            creature._position = to;
            // Set after the position change. The vege-node update that follows then runs for the
            // creature at its new place.
            creature.beingLifted = 1;
            creature.UpdateLocalVegeNodes(world.vegeGrid, world.terrain.AbsoluteTerrainWidth, true);
        }

        /// <summary>Kill tool, with damage enough for the whole of the creature's health.</summary>
        public static void Kill(Creature creature)
        {
            // Biomass gets the current health as a positive amount and Health gets it as a
            // negative one. Once applied, health reaches zero. Tests run frames after a kill
            // before checking the creature's state.
            creature.Biomass.QueueChange(BiomassDeltaType.Damage, creature.Health.Value);
            creature.Health.QueueChange(HealthDeltaType.Damage, -creature.Health.Value);
        }

        /// <summary>
        /// Emotion with the highest Value. OrderByDescending is stable, so among equal values the
        /// first in the dictionary's enumeration wins. First throws when the creature has no
        /// emotions.
        /// </summary>
        public static Emotion Strongest(Creature creature)
        {
            return creature.brain.emotions.Values.OrderByDescending(e => e.Value).First();
        }
    }

    [Collection("Game")]
    public class BehaviourTests
    {
        readonly TestGame game;

        public BehaviourTests(GameFixture fixture)
        {
            game = fixture.Game;
        }

        [Fact]
        public void SequenceStopsAtFirstFailureAndSelectorAtFirstSuccess()
        {
            World.World world = game.world;
            Creature self = new Creature(world.cData, world.sData);
            Creature a = new Creature(world.cData, world.sData);
            Creature b = new Creature(world.cData, world.sData);
            List<Routine> tree = new List<Routine>();
            // Succeeding writes the given creature into self.Context.ClosestCreatureMatch, so that
            // field shows which store routines ran.
            Func<Creature, Routine> store = c => new StoreClosestCreatureMatch(() => c);
            // Fails when the creature it is given is null, and passes when given a creature other
            // than self.
            Func<Routine> fails = () => new IsNotSelf(() => null);
            Func<Routine> passes = () => new IsNotSelf(() => a);

            // Traced: store(a) succeeds, then the null check fails. The sequence stops there, so
            // store(b) never runs and the match stays a.
            Routine sequence = new Sequence(store(a), fails(), store(b));
            sequence.Act(self, world, ref tree);
            Assert.True(sequence.HasFailed());
            Assert.Same(a, self.Context.ClosestCreatureMatch);

            // Traced: the first child fails, then store(b) succeeds. The selector stops, so
            // store(a) never overwrites b.
            Routine selector = new Selector(fails(), store(b), store(a));
            selector.Act(self, world, ref tree);
            Assert.True(selector.HasSucceeded());
            Assert.Same(b, self.Context.ClosestCreatureMatch);

            Routine allPass = new Sequence(passes(), passes());
            Routine allFail = new Selector(fails(), fails());
            allPass.Act(self, world, ref tree);
            allFail.Act(self, world, ref tree);
            Assert.True(allPass.HasSucceeded());
            Assert.True(allFail.HasFailed());

            // A child still running holds the sequence; the next child waits for a later tick.
            Routine waiting = new Sequence(new Idle(0.05f), store(a));
            // Cleared so a non-null match later can only come from store(a) running after the idle
            // ends.
            self.Context.ClosestCreatureMatch = null;
            waiting.Act(self, world, ref tree);
            Assert.True(waiting.IsRunning());
            Assert.Null(self.Context.ClosestCreatureMatch);
            // Within these three further ticks the idle finishes, store(a) runs, and the sequence
            // succeeds.
            for (int i = 0; i < 3; i++)
                waiting.Act(self, world, ref tree);
            Assert.True(waiting.HasSucceeded());
            Assert.Same(a, self.Context.ClosestCreatureMatch);
        }

        [Fact]
        public void HungryMeatEaterNextToCorpseEatsIt()
        {
            // First throws if the loaded world has no meat eater (meatDiet 1) whose strongest
            // emotion is Hunger.
            World.World world = game.LoadWorld(5, WorldCreaturesOption.Initialise_Random, 8);
            Creature eater = world.creatureList.First(c => c.Phenotype.meatDiet.Value == 1 && WorldSetup.Strongest(c) is Hunger);
            Creature corpse = world.creatureList.First(c => c != eater);
            WorldSetup.Kill(corpse);
            // Moved to a point exactly 20 along X from the corpse.
            WorldSetup.Carry(world, eater, corpse._position + new Vector3(20, 0, 0));
            float energy = eater.Energy.Value;

            // The eater has these 360 frames to reach the corpse and eat.
            game.Frames(360);

            Assert.Equal(CreatureFSM.Dead, corpse.FiniteStateMachine);
            Assert.Same(corpse, eater.Context.OptimalFoodSource);
            Assert.True(eater.Energy.Value > energy + 50, "energy " + energy + " -> " + eater.Energy.Value);
            Assert.True(eater.meatEnergyConsumed > 50);

            // Killed, the well-fed eater's energy goes into its body, and is gone from it.
            WorldSetup.Kill(eater);
            // Three frames are enough for the queued kill to take effect.
            game.Frames(3);
            Assert.Equal(CreatureFSM.Dead, eater.FiniteStateMachine);
            Assert.Equal(0, eater.Energy.Value);
        }

        [Fact]
        public void FrightenedCreatureRunsFromWhatItFears()
        {
            World.World world = game.LoadWorld(5, WorldCreaturesOption.Initialise_Random, 8);
            // Picks a creature whose weighted cowardice beats its weighted aggression. For
            // example, cowardice 0.5 gives 0.025, which beats any aggression below 0.625.
            Creature coward = world.creatureList.First(c => c.Personality.Cowardice * 0.05f > c.Personality.Aggression * 0.04f);
            Creature threat = world.creatureList.First(c => c != coward);
            // Placed exactly 30 along X from the coward, so the distance measured below starts at
            // 30.
            WorldSetup.Carry(world, threat, coward._position + new Vector3(30, 0, 0));

            // What a hunter does before it bites: a Killing ping, then the bite's damage.
            List<Routine> tree = new List<Routine>();
            new Ping(() => coward, PingType.Killing).Act(threat, world, ref tree);
            coward.Health.QueueChange(HealthDeltaType.Damage, -50f);
            float before = Vector3.Distance(coward._position, threat._position);

            game.Frames(60);

            Assert.Same(threat, coward.Context.ScaryThing);
            Assert.Same(coward.brain.emotions["Fear"], coward.brain.emotionController.currentEmotion);
            // From a start of 30, the coward must end more than 60 away within 60 frames.
            Assert.True(Vector3.Distance(coward._position, threat._position) > before + 30);
        }

        [Fact]
        public void TiredCreatureSleepsThenWakesAsFatigueFades()
        {
            World.World world = game.LoadWorld(5, WorldCreaturesOption.Initialise_Random, 8);
            // Any creature whose strongest emotion is under 0.8, so a fatigue of 1 outranks all
            // its emotions when loaded.
            Creature sleeper = world.creatureList.First(c => WorldSetup.Strongest(c).Value < 0.8f);
            // A save restores a tired creature's emotions this way.
            XmlDocument save = new XmlDocument();
            save.LoadXml("<Brain><Fatigue base='0' float='1'/></Brain>");
            // Load reads the Fatigue element from the document element, Brain.
            sleeper.brain.Load(save.DocumentElement);

            // One frame lets the brain choose, and its report then names the sleep behaviour.
            game.Frames(1);
            Assert.True(sleeper.brain.CurrentBrainReport.Contains("Sleep"));

            // After 300 more frames, fatigue must no longer lead and the report must drop Sleep.
            game.Frames(300);
            Assert.NotSame(sleeper.brain.emotions["Fatigue"], sleeper.brain.emotionController.currentEmotion);
            Assert.False(sleeper.brain.CurrentBrainReport.Contains("Sleep"));
        }

        [Fact]
        public void BlindCreatureHeadsForAFarTargetSwayingOnlyALittle()
        {
            World.World world = game.LoadWorld(5, WorldCreaturesOption.Initialise_Random, 8);
            Creature walker = world.creatureList.First();
            // Towards the middle of the map, 1000 away; the sway is at its widest at this time.
            float middle = world.terrain.AbsoluteTerrainWidth / 2;
            // 1000 along Z towards the middle. For example, Z 100 with middle 500 gives sign +1
            // and target Z 1100. A walker exactly at the middle gets sign 0, so the target is its
            // own position.
            Vector3 target = walker._position + new Vector3(0, 0, Math.Sign(middle - walker._position.Z) * 1000);
            world.totalSimulationTime = MathHelper.TwoPi;
            // As the walk routine calls it when the creature finds its target by smell.
            for (int i = 0; i < 100; i++)
                walker.WalkTowards(target, world, true);
            // WrapAngle keeps the difference in -π..π. A rotation of 6.2 against an angle of 0
            // wraps to about -0.08, which is inside the range.
            Assert.InRange(MathHelper.WrapAngle(walker._rotation - VectorMath.GetAngleToTarget(walker._position, target)), -0.1f, 0.1f);
        }
    }
}
