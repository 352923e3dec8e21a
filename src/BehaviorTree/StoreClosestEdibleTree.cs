using Microsoft.Xna.Framework;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using System;
using System.Collections.Generic;

namespace SpeciesALRE.BehaviorTree
{
    public class StoreClosestEdibleTree : Routine
    {
        private Func<TreeObject> tree;

        public StoreClosestEdibleTree(Func<TreeObject> tree)
        {
            this.tree = tree;
        }

        /// <summary>
        /// Assumes the entity is a Creature; any other type gives null and throws.
        /// </summary>
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature creature = entity as Creature;
            creature.Context.ClosestEdibleTree = tree();
            // The next-tree index is reset together with the closest tree, so the following search
            // starts from the first feasible tree.
            creature.Context.GetNextTree_Index = 0; // make sure it's also resetting the next tree index when resetting this so that it knows where to start feasible trees
            Succeed();
        }
    }
}
