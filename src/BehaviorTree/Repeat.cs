/*
 * Reruns a child routine each time it succeeds and fails as soon as the child fails; a counted
 * repeat succeeds once its count is spent, while an uncounted one never finishes through success.
 * Each On_Act call either restarts a finished child or ticks a running one, never both in the same
 * call.
 */
using System.Collections.Generic;

namespace SpeciesALRE.BehaviorTree
{
    using SpeciesALRE.World;

    public class Repeat : Decorator
    {
        int timesLeft;
        int timesToRepeat;

        public Repeat(Routine routine)
        {
            Child = routine;
            timesLeft = -1; //Infinite
            timesToRepeat = -1;
        }

        public Repeat(Routine routine, int times)
        {
            Child = routine;
            timesLeft = times;
            timesToRepeat = times;
        }

        public override void Start()
        {
            base.Start();
            Child.Start();
        }

        public override void Reset()
        {
            // Restores only the count; the child's own state is left as it is.
            this.timesLeft = timesToRepeat;
        }

        protected override void On_Act(Entity entity, World world, ref List<Routine> routineTree)
        {
            if (Child.HasFailed())
            {
                Fail();
            }
            else if (Child.HasSucceeded())
            {
                // With times = 2 the child runs three times: successes seen at counts 2 and 1
                // restart it, and the success seen at 0 ends the repeat.
                if (timesLeft == 0)
                {
                    //We have successfuly completed
                    Succeed();
                }
                else if (timesLeft > 0 || timesLeft <= -1)
                {
                    timesLeft--;
                    Child.Reset();
                    Child.Start();
                }
            }
            else if (Child.IsRunning())
            {
                Child.Act(entity, world, ref routineTree);
            }
        }
    }
}
