using System;
using SpeciesALRE.BehaviorTree;

namespace SpeciesALRE.World.Creatures.AI
{
    /// <summary>
    /// The urge to mate. It looks for the closest living creature of its own species, walks to it
    /// and mates; if no partner is near, the creature wanders off to look for one.
    /// </summary>
    public class Amorousness : Emotion
    {
        /// <summary>
        /// Set to 1 when a mating ends and fading back to 0 afterwards; it holds the urge down
        /// for a while after each mating.
        /// </summary>
        private float satisfaction = 0;
        private bool wasMating = false;

        public Amorousness(Creature parent, float urgency)
            : base(parent, urgency)
        {
            Child = new Selector(new Routine[] {
                new Sequence(
                    new FindClosestCreatureMatch(parent,
                        new IsAlive(() => parent.Context.NextCreature),
                        new IsSameSpecies(() => parent.Context.NextCreature)),
                    new WalkToEntity(parent, () => parent.Context.ClosestCreatureMatch).Reportable(),
                    new Mate(() => parent.Context.ClosestCreatureMatch).Reportable()
                    ),
                new Wander(parent, 500).Reportable()
            });

            Description = @"Amorousness

Amorous creatures will seek out a mate of their own species.";

            Adjective = "Amorous";
            EmphaticAdjective = "Lovesick";
            name = this.GetType().Name;
        }

        public override void Reset()
        {
            base.Reset();
            satisfaction = 0;
            wasMating = false;
        }

        protected override void GetBase(Creature creature)
        {
            // Children and pregnant creatures feel no urge. Otherwise it follows the square of
            // the health fraction: at full health with amorousness 1 the baseline is 1, at half
            // health 0.25, and just after mating it is held down by the satisfaction.
            if (creature.Specimen.isChild || creature.isPregnant)
            {
                baselineValue = 0;
            }
            else
            {
                float healthFactor = creature.Health.Value / creature.Health.Maximum;
                baselineValue = healthFactor * healthFactor * creature.Personality.Amorousness * (1 - satisfaction);
            }
        }

        protected override void DetectEvents(Creature creature, float gameSpeedMultiplier)
        {
            // A mating has ended when the creature was mating on the last update and is not now.
            if (wasMating && !creature.Specimen.isMating)
            {
                satisfaction = 1;
            }
            wasMating = creature.Specimen.isMating;
        }

        public override void InterpretAudiblePing(PingMessage ping, Creature creature)
        {
        }

        public override void InterpretVisualPing(PingMessage ping, Creature creature)
        {
        }

        protected override void Fade(Creature creature, float gameSpeedMultiplier)
        {
            // Satisfaction halves in about 1400 updates at speed 1 (about 23 seconds).
            satisfaction *= (float)Math.Pow(0.9995f, gameSpeedMultiplier);
            floatingValue *= (float)Math.Pow(0.995f, gameSpeedMultiplier);
        }
    }
}
