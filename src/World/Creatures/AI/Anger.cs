/*
 * Anger builds up when the creature loses health fast or perceives hunting, fighting-back or
 * killing pings, scaled by its Aggression and weakened by squared distance. Each counted ping
 * records its sender on the creature's context as AnnoyingThing. When acted, the child sequence
 * pings that creature with FightingBack and then drives it off. Every update the value decays
 * geometrically, so anger fades unless new events keep feeding it.
 */
using System;
using Microsoft.Xna.Framework;
using SpeciesALRE.BehaviorTree;

namespace SpeciesALRE.World.Creatures.AI
{
    public class Anger : Emotion
    {
        public Anger(Creature parent, float urgency): base(parent, urgency)
        {
           // Both children read AnnoyingThing through lambdas, so the target is whatever was last
           // recorded when the routine runs, not when Anger was built.
           Child = new Sequence(
               new Ping(() => (Creature)parent.Context.AnnoyingThing, PingType.FightingBack),
               new DriveOffTarget(() => (Creature)parent.Context.AnnoyingThing).Reportable());

            Description = "Anger \r\n\r\nOne half of the Fight Or Flight dichotomy: Angry creatures will lash out and attempt to drive away the threat.";
            Adjective = "Annoyed";
            EmphaticAdjective = "Angry";
            name = this.GetType().Name;
        }
        protected override void GetBase(Creature creature)
        {
            // With the baseline pinned to zero, Value comes only from floatingValue.
            baselineValue = 0;
        }
        protected override void DetectEvents(Creature creature, float gameSpeedMultiplier)
        {
            // The damage threshold scales with game speed: at multiplier 1 more than 9 health must
            // be lost in a frame, at 2 more than 18. Example: losing 20 with Aggression 0.5 adds
            // 0.04 * 0.5 * 20 = 0.4.
            if (creature.Health.LastFrameDeltaTotal < -9 * gameSpeedMultiplier)
            {
                floatingValue += 0.04f * creature.Personality.Aggression * -creature.Health.LastFrameDeltaTotal;
            }
        }
        public override void InterpretAudiblePing(PingMessage ping, Creature creature)
        {
            // Inverse squared distance, capped at 1 inside one unit: a ping from distance 10 gives
            // 1 / 100 = 0.01.
            float overallAnnoyance = 1f / MathHelper.Max(1, Vector3.DistanceSquared(ping.Sender._position, ping.Reciever._position));
            // The three ping types are weighted the same; any other type is ignored.
            switch (ping.type)
            {
                case PingType.Hunting:
                    floatingValue += ping.Reciever.Personality.Aggression * overallAnnoyance;
                    RememberAnnoyance(ping, creature, overallAnnoyance);
                    break;
                case PingType.FightingBack:
                    floatingValue += ping.Reciever.Personality.Aggression * overallAnnoyance;
                    RememberAnnoyance(ping, creature, overallAnnoyance);
                    break;
                case PingType.Killing:
                    floatingValue += ping.Reciever.Personality.Aggression * overallAnnoyance;
                    RememberAnnoyance(ping, creature, overallAnnoyance);
                    break;
            }
        }
        public override void InterpretVisualPing(PingMessage ping, Creature creature)
        {
            float attackerDanger = ping.Sender.Phenotype.AttackDamage.Value * ping.Sender.Health.Value;
            float recieverFraqileness = ping.Reciever.Phenotype.AttackDamage.Value * ping.Reciever.Health.Value;
            // The ratio is the receiver's attack times health over the sender's, so a stronger
            // receiver gets angrier. Example: receiver 10 * 100 = 1000, sender 5 * 100 = 500,
            // distance 2 gives 2 * 1/4 = 0.5.
            float fragileness = recieverFraqileness / attackerDanger * (1f / MathHelper.Max(1, Vector3.DistanceSquared(ping.Sender._position, ping.Reciever._position)));
            switch (ping.type)
            {
                case PingType.Hunting:
                    floatingValue += ping.Reciever.Personality.Aggression * fragileness;
                    RememberAnnoyance(ping, creature, fragileness);
                    break;
                case PingType.FightingBack:
                    floatingValue += ping.Reciever.Personality.Aggression * fragileness;
                    RememberAnnoyance(ping, creature, fragileness);
                    break;
                case PingType.Killing:
                    floatingValue += ping.Reciever.Personality.Aggression * fragileness;
                    RememberAnnoyance(ping, creature, fragileness);
                    break;
            }
        }
        /// <summary>
        /// Overwrites the previous target with no comparison, so the last counted ping in a frame
        /// wins even if weaker.
        /// </summary>
        static void RememberAnnoyance(PingMessage ping, Creature creature, float annoyance)
        {
            creature.Context.AnnoyingThing = ping.Sender;
            creature.Context.AnnoyingThingAnnoyingness = annoyance;
        }
        /// <summary>
        /// Raising the factor to the multiplier keeps decay consistent at any game speed: at
        /// multiplier 2 it is about 0.994, the same as two steps at 1.
        /// </summary>
        protected override void Fade(Creature creature, float gameSpeedMultiplier)
        {
            // *.997 on a 60fps scale
            floatingValue *= (float)Math.Pow(0.996999979019165d, gameSpeedMultiplier);
        }
    }
}
