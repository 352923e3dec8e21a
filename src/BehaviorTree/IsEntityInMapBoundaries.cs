using System;
using System.Collections.Generic;
using System.Linq;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Tests if an entity is inside the map boundaries.
    /// </summary>
    public class IsEntityInMapBoundaries: Routine
    {
        /// <summary>
        /// The entity is looked up only when the routine runs, so the check uses its current
        /// position.
        /// </summary>
        private Func<Entity> targetEntity;
        private Func<Entity> TargetEntity
        {
            get { return targetEntity; }
            set { targetEntity = value; }
        }

        /// <summary>
        /// Tests if an entity is inside the map boundaries.
        /// </summary>
        /// <param name="parent">Parent of this routine</param>
        /// <param name="TargetEntity">Entity to test within the map boundery</param>
        public IsEntityInMapBoundaries(Entity parent, Func<Entity> TargetEntity)
        {
            // The parent argument is accepted but never stored.
            this.TargetEntity = TargetEntity;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature c = entity as Creature;

            // Only the target entity is tested. The acting entity is cast above but not used.
            if (world.MapBoundaries.Contains(TargetEntity.Invoke()._position))
            {
                Succeed();
            }
            else
            {
                Fail();
            }
        }
    }
}
