/*
 * Leaf routine that moves a creature one step toward a target position each time it acts. It fails
 * if the creature cannot move or a fence blocks the way, and succeeds once WalkTowards reports
 * arrival. The target is re-read from the delegate on every call, so a moving target is followed.
 */
using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.BehaviorTree
{
    public class WalkToLocation: Leaf
    {
        private Creature parent;
        private Func<Vector3> targetPosition;
        public Func<Vector3> TargetLocation
        {
            get { return targetPosition; }
            set { targetPosition = value; }
        }

        public WalkToLocation(Creature parent, Func<Vector3> TargetLocation)
        {
            this.parent = parent;
            this.TargetLocation = TargetLocation;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature c = entity as Creature;

            if (c != null)
            {
                if (c.CapableOfMovement == false)
                {
                    Fail();
                }
                else
                {
                    Vector3 source = TargetLocation.Invoke();
                    // Clamping happens before the fence check, so both the check and the walk use
                    // the in-bounds point.
                    Vector3 target = world.MapBoundaries.ClampPosition(source);

                    if (world.fenceList.FenceBetween(c._position, target))
                    {
                        Fail();
                    }
                    else
                    {
                        // The perception circle is updated toward the target before moving.
                        c.PerceptionCircle.Update(target, 30f, true, true);

                        bool reached = c.WalkTowards(target, world);

                        // If the target is not yet reached, no result is set on this tick.
                        if (reached == true)
                        {
                            Succeed();
                        }
                    }
                    
                    
                }
            }
            else
            {
                // Any entity other than a Creature is rejected with an exception instead of a
                // result.
                throw new ArgumentException("\"entity\" needs to be a Creature");
            }
        }
    }
}
