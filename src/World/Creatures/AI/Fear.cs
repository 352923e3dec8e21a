/*
 * Fear is the flight counterpart to Anger: it grows from sudden health loss scaled by Cowardice
 * and from seen hunting, killing or fighting-back pings, while heard pings change nothing. Each
 * counted ping stores its sender as the receiver's ScaryThing. When acted, the child selector
 * tries fleeing from that creature and then fleeing at random, each built with 9500. The level
 * decays each update at the same rate as Anger.
 */
using System;
using Microsoft.Xna.Framework;
using SpeciesALRE.BehaviorTree;

namespace SpeciesALRE.World.Creatures.AI
{
    public class Fear : Emotion
    {
        public Fear(Creature parent, float urgency) : base(parent, urgency)
        {
            // FleeTarget reads ScaryThing through a lambda, so it follows the most recently
            // recorded threat when it runs.
            Child = new Selector(new Routine[] {
                                    new FleeTarget(parent, () => parent.Context.ScaryThing, 9500).Reportable(),
                                    new FleeRandomly(parent, 9500).Reportable()
                                    });

            Description = "Fear \r\n\r\nOne half of the Fight Or Flight dichotomy. Scared creatures will flee and try to evade the threat.";
            Adjective = "Scared";
            EmphaticAdjective = "Terrified";
            name = this.GetType().Name;
        }

        protected override void GetBase(Creature creature)
        {
            baselineValue = 0;
        }

        protected override void DetectEvents(Creature creature, float gameSpeedMultiplier)
        {
            if (creature.Health.LastFrameDeltaTotal < -9 * gameSpeedMultiplier)
            {
                // Same threshold as Anger but a 0.05 factor: losing 20 health with Cowardice 0.5
                // adds 0.05 * 0.5 * 20 = 0.5.
                floatingValue += 0.05f * creature.Personality.Cowardice * -creature.Health.LastFrameDeltaTotal;
            }
        }

        /// <summary>
        /// Heard pings never raise fear.
        /// </summary>
        public override void InterpretAudiblePing(PingMessage ping, Creature creature)
        { }

        public override void InterpretVisualPing(PingMessage ping, Creature creature)
        {
            float attackerDanger = ping.Sender.Phenotype.AttackDamage.Value * ping.Sender.Health.Value;
            float recieverFraqileness = ping.Reciever.Phenotype.AttackDamage.Value * ping.Reciever.Health.Value;
            // Distance-only weight, 1 / max(1, d²), used for Hunting pings.
            float overallScariness = 1f / MathHelper.Max(1, Vector3.DistanceSquared(ping.Sender._position, ping.Reciever._position));
            // The inverse of Anger's ratio: the sender's attack times health over the receiver's.
            // Example: sender 1000, receiver 500, distance 2 gives 2 * 1/4 = 0.5.
            float relativeScariness = attackerDanger / recieverFraqileness * (1f / MathHelper.Max(1, Vector3.DistanceSquared(ping.Sender._position, ping.Reciever._position)));
            // Hunting ignores relative strength, while Killing and FightingBack scale by it.
            switch (ping.type)
            {
                case PingType.Hunting:
                    floatingValue += ping.Reciever.Personality.Cowardice * overallScariness;
                    RememberScaryCreature(ping, creature, overallScariness);
                    break;
                case PingType.Killing:
                    floatingValue += ping.Reciever.Personality.Cowardice * relativeScariness;
                    RememberScaryCreature(ping, creature, relativeScariness);
                    break;
                case PingType.FightingBack:
                    floatingValue += ping.Reciever.Personality.Cowardice * relativeScariness;
                    RememberScaryCreature(ping, creature, relativeScariness);
                    break;
            }
        }

        /// <summary>
        /// Writes to the ping receiver's context and overwrites any earlier threat regardless of
        /// its scariness.
        /// </summary>
        static void RememberScaryCreature(PingMessage ping, Creature creature, float scariness)
        {
            ping.Reciever.Context.ScaryThing = ping.Sender;
            ping.Reciever.Context.ScaryThingScariness = scariness;
        }

        void DoTheThing(PingMessage ping, Creature creature, float relativeScariness)
        {

        }

        /// <summary>
        /// Same speed-independent decay as Anger: multiplier 2 gives about 0.994 per update.
        /// </summary>
        protected override void Fade(Creature creature, float gameSpeedMultiplier)
        {
            // *.997 on a 60fps scale
            floatingValue *= (float)Math.Pow(0.996999979019165d, gameSpeedMultiplier);
        }
    }
}
