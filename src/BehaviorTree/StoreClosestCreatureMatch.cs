using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Stores the creature given by the delegate as the acting creature's closest match. The
    /// candidates are visited nearest first, so the first one stored is the closest. Always
    /// succeeds.
    /// </summary>
    public class StoreClosestCreatureMatch : Leaf
    {
        private Func<Creature> creature;

        public StoreClosestCreatureMatch(Func<Creature> creature)
        {
            this.creature = creature;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;
            self.Context.ClosestCreatureMatch = creature();
            Succeed();
        }
    }
}
