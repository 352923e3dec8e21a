/*
 * Emotion that sends a creature to seek food, falling back to wandering. Its base urgency rises
 * with missing energy and health, weighted mostly to energy and scaled by gluttony.
 */
using System;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures.AI;
using SpeciesALRE.BehaviorTree;


namespace SpeciesALRE.World.Creatures.AI
{
    public class Hunger : Emotion
    {
        public Hunger(Creature parent, float urgency)
            : base(parent, urgency)
        {
            // Wander is reached only when the first sequence fails.
            Child = new Selector(new Routine[] {
                new Sequence(
                    new FindOptimalFoodSource(parent),
                    new Succeeder(new SeekFood(parent))
                    ),
                new Wander(parent, 500).Reportable()
            });

            Description = @"Hunger 

Hungry Creatures will seek out food based on their preferred diet and aggression.";

            Adjective = "Hungry";
            EmphaticAdjective = "Starving";
            name = this.GetType().Name;
        }

        protected override void GetBase(Creature creature)
        {
            float energyFactor = (1 - (creature.Energy.Value / creature.Energy.Maximum));
            float healthFactor = (1 - (creature.Health.Value / creature.Health.Maximum));

            float total = (energyFactor * 0.8f) + (healthFactor * 0.2f);

            // Example: half energy and full health give a total of 0.4, squared to 0.16, so
            // gluttony 1 yields 0.32. Squaring keeps mild hunger low.
            baselineValue = (total * total) * creature.Personality.Gluttony * 2;
        }

        protected override void DetectEvents(Creature creature, float gameSpeedMultiplier)
        {
        }

        public override void InterpretAudiblePing(PingMessage ping, Creature creature)
        {
        }

        public override void InterpretVisualPing(PingMessage ping, Creature creatre)
        {
        }

        protected override void Fade(Creature creature, float gameSpeedMultiplier)
        {
            // The decay compounds per unit of game speed: at multiplier 2 the value is multiplied
            // by about 0.990.
            floatingValue *= (float)Math.Pow(0.995f, gameSpeedMultiplier);
        }
    }
}
