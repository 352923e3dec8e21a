using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Condition leaf: succeeds while the creature is alive, and fails once its health has run
    /// out or it is already dead. No creature at all counts as not alive.
    /// </summary>
    public class IsAlive : Leaf
    {
        private Func<Creature> creature;

        public IsAlive(Func<Creature> creature)
        {
            this.creature = creature;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature target = creature();

            // Health reaching zero is what ends a life: the death branch of the brain runs Die
            // only after this check fails.
            if (target != null && target.FiniteStateMachine != CreatureFSM.Dead && target.Health.Value > 0)
                Succeed();
            else
                Fail();
        }
    }
}
