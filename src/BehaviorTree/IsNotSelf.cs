using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Condition leaf: succeeds when the creature given by the delegate is some creature other
    /// than the one acting, and fails when it is the actor itself or there is none.
    /// </summary>
    public class IsNotSelf : Leaf
    {
        private Func<Creature> creature;

        public IsNotSelf(Func<Creature> creature)
        {
            this.creature = creature;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature other = creature();

            if (other != null && other != entity)
                Succeed();
            else
                Fail();
        }
    }
}
