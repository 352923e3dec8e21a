/*
 * Decorator that holds a creature in its scanning state for a fixed number of seconds, using an
 * Idle child as the timer. On each tick it sets the Scanning state and sweeps the head animation
 * using the total simulation time, then consults the timer.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    public class Scan : Decorator
    {
        private Creature parent;
        /// <summary>
        /// Typed view of the decorator's Child, so that Start, Reset and On_Act all work on the
        /// same Idle timer.
        /// </summary>
        private Idle idle
        {
            get { return Child as Idle; }
            set { Child = value; }
        }
        
        private float distance;

        public Scan(Creature parent, float seconds)
        {
            this.parent = parent;
            idle = new Idle(seconds);
        }

        public override void Start()
        {
            base.Start();
            idle.Start();
        }

        public override void Reset()
        {
            idle.Reset();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature cRef = entity as Creature;
            cRef.FiniteStateMachine = CreatureFSM.Scanning;
            cRef.BodyPlan.headAnimationController.LookAt(cRef);
            cRef.BodyPlan.headAnimationController.ScanArea(cRef.BodyPlan.orientation,
                world.totalSimulationTime);
            
            // The timer's status is read before it acts, so a timer that finishes in this tick is
            // noticed on the next one. On success the timer is reset so that the scan can run
            // again.
            if (idle.HasSucceeded())
            {
                idle.Reset();
                Succeed();
            }
            else if (idle.HasFailed())
            {
                Fail();
            }
            else if (idle.IsRunning())
            {
                idle.Act(entity, world, ref routineTree);
            }
        }
    }
}
