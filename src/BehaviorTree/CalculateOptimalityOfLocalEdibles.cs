/*
 * Runs a behavior-tree routine in which each edible in the creature's local context scores its
 * optimality for that creature; the routine then succeeds unconditionally.
 */
using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    public class CalculateOptimalityOfLocalEdibles : Routine
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            // The cast assumes a creature, since any other entity leaves self null.
            var self = entity as World.Creatures.Creature;
            foreach(var edible in self.Context.LocalEdibles)
            {
                edible.CalculateOptimality(self);
            }

            Succeed();
        }
    }
}
