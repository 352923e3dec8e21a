/*
 * Behavior tree leaf that clears the closest creature match held in a creature's context by
 * setting it to null, then reports success.
 */
using Microsoft.Xna.Framework;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using System.Collections.Generic;

namespace SpeciesALRE.BehaviorTree
{
    public class ClearClosestCreatureMatch : Leaf
    {
        public ClearClosestCreatureMatch()
            : base()
        {
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature creature = entity as Creature;
            creature.Context.ClosestCreatureMatch = null;
            Succeed();
        }
    }
}
