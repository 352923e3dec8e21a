/*
 * Emotion that moves a creature away from uncomfortable temperatures: its behaviour finds a
 * comfortable spot and walks there. Its urgency grows with the gap between the outside temperature
 * and the skin's optimum, and its label switches between Cold and Hot.
 */
using System;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.BehaviorTree;

namespace SpeciesALRE.World.Creatures.AI
{
    public class Discomfort : Emotion
    {
        public Discomfort(Creature parent, float urgency)
            : base(parent, urgency)
        {
            // The lambda reads MoveToLocation when the walk runs, not when the tree is built.
            Child = new Sequence(
                new FindComfortableSpot(200),
                new WalkToLocation(parent, () => parent.Context.MoveToLocation).Reportable()
                );

            Description =@"Discomfort. 

Uncomfortable creatures will migrate out of area's that are too hot, cold, wet or dry for them.";

            Adjective = "Uncomfortable";
            EmphaticAdjective = "Really Uncomfortable";
        }

        protected override void GetBase(Creature creature)
        {
            // Example: 10 degrees off the optimum with sensitivity 1 gives 0.5; being on fire or
            // freezing raises that to 2.5.
            baselineValue = Math.Abs(creature.Specimen.externalTemperature - creature.Phenotype.Skin.OptimalTemperature) * 0.05f * creature.Personality.Sensitivity;

            if (creature.Specimen.OnFire || creature.Specimen.Freezing)
                baselineValue *= 5;
        }

        protected override void DetectEvents(Creature creature, float gameSpeedMultiplier)
        {
            float temperatureDifference = creature.Phenotype.Skin.OptimalTemperature - creature.Specimen.externalTemperature;

            // A positive value means the surroundings are colder than the optimum. An exact match
            // counts as Hot.
            if (temperatureDifference > 0)
            {
                name = "Cold";
                Adjective = "Cold";
                EmphaticAdjective = "Freezing";
            }
            else
            {
                name = "Hot";
                Adjective = "Hot";
                EmphaticAdjective = "Burning";
            }
        }

        public override void InterpretAudiblePing(PingMessage ping, Creature creature)
        {
        }

        public override void InterpretVisualPing(PingMessage ping, Creature creature)
        {
        }

        protected override void Fade(Creature creature, float gameSpeedMultiplier)
        {
        }
    }
}
