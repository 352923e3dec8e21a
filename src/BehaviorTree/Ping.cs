using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Sends a ping of the given type from the acting creature to the target, whose emotion
    /// controller reads it on its next update (fear, anger). Fails when there is no living,
    /// active target to receive it.
    /// </summary>
    public class Ping : Leaf
    {
        private Func<Creature> target;
        private PingType type;

        public Ping(Func<Creature> target, PingType type)
        {
            this.target = target;
            this.type = type;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;
            Creature receiver = target();

            if (receiver == null || !receiver.isActive || receiver.FiniteStateMachine == CreatureFSM.Dead)
            {
                Fail();
                return;
            }

            receiver.Context.SendPing(type, self, receiver);
            Succeed();
        }
    }
}
