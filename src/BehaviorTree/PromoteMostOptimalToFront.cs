using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Moves the edible with the highest FoodSourceOptimality (as last calculated for the parent)
    /// to index 0 of the list, swapping it with the one there; the rest keep their places. Fails
    /// on an empty list, so nothing later reads a missing first entry.
    /// </summary>
    public class PromoteMostOptimalToFront : Leaf
    {
        private Creature parent;
        private Func<List<IEdible>> edibles;

        public PromoteMostOptimalToFront(Creature parent, Func<List<IEdible>> edibles)
        {
            this.parent = parent;
            this.edibles = edibles;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            List<IEdible> list = edibles();

            if (list.Count == 0)
            {
                Fail();
                return;
            }

            // Ties keep the earlier entry.
            int best = 0;
            for (int i = 1; i < list.Count; i++)
            {
                if (list[i].FoodSourceOptimality > list[best].FoodSourceOptimality)
                    best = i;
            }

            if (best != 0)
            {
                IEdible front = list[0];
                list[0] = list[best];
                list[best] = front;
            }

            Succeed();
        }
    }
}
