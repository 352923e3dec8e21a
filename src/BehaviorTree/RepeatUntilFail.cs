/*
 * Keeps restarting a child routine after every success and turns the child's first failure into
 * success, so it finishes only when the child fails. The child is ticked before its state is
 * checked, so a result reached in that tick is handled in the same call.
 */
using System.Collections.Generic;

namespace SpeciesALRE.BehaviorTree
{
    using SpeciesALRE.World;

    public class RepeatUntilFail : Decorator
    {
        public RepeatUntilFail(Routine routine)
        {
            Child = routine;
        }

        public override void Start()
        {
            base.Start();
            Child.Start();
        }

        public override void Reset()
        {
            Child.Reset();
        }

        protected override void On_Act(Entity entity, World world, ref List<Routine> routineTree)
        {
            if (Child.IsRunning())
            {
                Child.Act(entity, world, ref routineTree);
            }

            if (Child.HasFailed())
            {
                Succeed();
            }
            else if (Child.HasSucceeded())
            {
                Child.Reset();
                Child.Start();
            }
        }
    }
}
