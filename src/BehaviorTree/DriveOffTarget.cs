using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Chases the target and attacks it whenever it is within reach, until it has been driven out
    /// of sight or is dead (success). Fails when there is no target or the creature cannot move.
    /// </summary>
    public class DriveOffTarget : Leaf
    {
        private Func<Creature> target;

        public DriveOffTarget(Func<Creature> target)
        {
            this.target = target;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;
            Creature intruder = target();

            if (intruder == null || !self.CapableOfMovement)
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Fail();
                return;
            }

            // Gone, dead, or out of sight: the threat has been driven off.
            if (!intruder.isActive || intruder.FiniteStateMachine == CreatureFSM.Dead || !self.CanSeePosition(intruder._position))
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Succeed();
                return;
            }

            if (Kill.WithinReach(self, intruder, 1f))
            {
                self.FiniteStateMachine = CreatureFSM.Attacking;
                self.Attack(world, intruder, world.gameSpeedMultiplier);
            }
            else
            {
                self.PerceptionCircle.Update(intruder._position, intruder.SelectionCircleSize, true, false);
                self.RunTowards(intruder._position, world);
            }
        }
    }
}
