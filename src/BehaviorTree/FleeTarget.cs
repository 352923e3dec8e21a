using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Runs directly away from the target until the squared distance between them is larger than
    /// the given one. Fails when there is no active target to flee from (so a random flight can
    /// take over); a target that has died leaves nothing to flee from and counts as escaped.
    /// </summary>
    public class FleeTarget : Leaf
    {
        private Creature parent;
        private Func<Entity> target;
        private float squaredDistance;

        public FleeTarget(Creature parent, Func<Entity> target, float squaredDistance)
        {
            this.parent = parent;
            this.target = target;
            this.squaredDistance = squaredDistance;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature c = entity as Creature;
            Entity threat = target();

            if (threat == null || !threat.isActive || !c.CapableOfMovement)
            {
                Fail();
                return;
            }

            Creature threatCreature = threat as Creature;
            if (threatCreature != null && threatCreature.FiniteStateMachine == CreatureFSM.Dead)
            {
                Succeed();
                return;
            }

            if (threat is ISelectable)
                c.PerceptionCircle.Update(threat._position, ((ISelectable)threat).SelectionCircleSize);
            else
                c.PerceptionCircle.Update(threat._position, 30f);

            if (c.RunAwayFrom(threat._position, world, squaredDistance))
                Succeed();
        }
    }
}
