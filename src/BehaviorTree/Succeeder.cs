/*
 * Wraps a child routine so its outcome is reported as success whichever way it finishes. The child
 * is ticked while running, and either its success or its failure makes this routine succeed; Reset
 * passes straight through to the child.
 */
using System.Collections.Generic;

namespace SpeciesALRE.BehaviorTree
{
    using SpeciesALRE.World;

    public class Succeeder : Decorator
    {
        public Succeeder(Routine routine)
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
                Succeed();
            }
        }
    }
}
