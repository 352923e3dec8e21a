/*
 * Decorator that flips its child's outcome. It advances a running child, succeeds when the child
 * fails, fails when the child succeeds, and otherwise stays running.
 */
using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    public class Inverter : Decorator
    {
        public Inverter(Routine routine)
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
        
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            // The status is checked after acting, so a child that finishes during this tick has
            // its result inverted in the same tick rather than the next one.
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
                Fail();
            }
        }
    }
}
