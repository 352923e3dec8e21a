/*
 * Takes a food source from a supplied delegate and stores it in the creature's context. The
 * routine succeeds if the source is edible. Otherwise it clears the stored source and fails, so
 * later routines never see an inedible food source.
 */
using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    public class StoreOptimalFoodSource : Routine
    {
        private Func<IEdible> foodSource;
        public StoreOptimalFoodSource(Func<IEdible> foodSource)
        {
            this.foodSource = foodSource;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            var c = entity as Creature;

            c.Context.OptimalFoodSource = foodSource.Invoke();

            if (c.Context.OptimalFoodSource.IsEdible)
            {
                Succeed();
            }
            else
            {
                c.Context.OptimalFoodSource = null;
                Fail();
            }
        }
    }
}
