/*
 * Leaf condition that succeeds when the acting creature's genetic difference from the supplied
 * creature is below WorldOptions.speciesGeneticRange, and fails otherwise.
 */
using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    public class IsSameSpecies : Leaf
    {
        public Func<Creature> creature;
        public IsSameSpecies(Func<Creature> creature)
        {
            this.creature = creature;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            // The acting entity must be a Creature, because as yields null otherwise and the next
            // use throws.
            Creature creature1 = entity as Creature;
            var creature2 = creature();

            // The comparison is strict, so a difference exactly equal to the range counts as
            // another species.
            if (creature1.Genome.GetGeneticDifference(creature2) < WorldOptions.speciesGeneticRange)
                Succeed();
            else
                Fail();
        }
    }
}
