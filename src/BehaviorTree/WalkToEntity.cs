/*
 * A behaviour-tree leaf that walks a creature toward an entity given by a delegate, looking up the
 * target again each time it acts. On_Act first checks that the actor can move and that the target
 * is active. It then refreshes the creature's perception circle around the target and fails if a
 * fence lies between them. Finally it walks by whichever sense the creature judges best and
 * succeeds when WalkTowards returns true.
 */
using System;
using System.Collections.Generic;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree {
    public class WalkToEntity : Leaf {
        private Creature parent;
        /// <summary>
        /// Called again on every act, so the target can change between calls. It must return a
        /// non-null entity, because its result is dereferenced without a check.
        /// </summary>
        private Func<World.Entity> _targetEntity;

        public Func<World.Entity> TargetEntity {
            get { return _targetEntity; }
            set { _targetEntity = value; }
        }

        public WalkToEntity(Creature parent, Func<World.Entity> TargetEntity) {
            this.parent = parent;
            this.TargetEntity = TargetEntity;
        }

        /// <summary>
        /// Reports only through Fail or Succeed. A call that walks without WalkTowards returning
        /// true reports neither.
        /// </summary>
        protected override void On_Act(World.Entity entity, World.World world, ref List<Routine> routineTree) {
            Creature creature = entity as Creature;
            if (creature != null) {
                if (!creature.CapableOfMovement) {
                    this.Fail();
                } else {
                    bool isSucess = false;
                    /* Here we set the awareness,
                     * in case the target has moved
                     * since we last acted on it.
                     */
                    if (TargetEntity().isActive) {
                        if (TargetEntity() is World.ISelectable) {
                            creature.PerceptionCircle.Update(TargetEntity()._position, (TargetEntity() as World.ISelectable).SelectionCircleSize);
                        } else {
                            // Entities that are not ISelectable get a fixed perception size of 30.
                            creature.PerceptionCircle.Update(TargetEntity()._position, 30);
                        }
                        /* We need to check first if there's a fence
                         * in between us and the target, because
                         * if there is, we fail.*/
                        if (world.fenceList.FenceBetween(creature._position, TargetEntity()._position)) {
                            this.Fail();
                            return;
                        }
                        // If the returned mode matches none of the cases below, isSucess stays
                        // false and nothing is reported.
                        var search = creature.DetermineBestSense(TargetEntity());
                        switch (search) {
                            case Creature.NavigationMode.Smell:
                                isSucess = creature.WalkTowards(TargetEntity()._position, world, true);
                                creature.BodyPlan.headAnimationController.LookAroundIdly(creature.BodyPlan.orientation, world.totalSimulationTime);
                                break;
                            case Creature.NavigationMode.Hearing:
                                // Hearing heads for the last heard location kept in the creature's
                                // context, not the target's current position, so the creature can
                                // trail a target that keeps moving.
                                isSucess = creature.WalkTowards(creature.Context.LastHeardTargetLocation, world);
                                creature.BodyPlan.headAnimationController.LookAt(TargetEntity());
                                break;
                            case Creature.NavigationMode.Sight:
                                isSucess = creature.WalkTowards(TargetEntity()._position, world);
                                creature.BodyPlan.headAnimationController.LookAt(TargetEntity());
                                break;
                        }
                    } else {
                        this.Fail();
                        return;
                    }
                    if (isSucess) {
                        this.Succeed();
                    }
                }
            } else {
                // Only creatures can run this leaf; any other entity, including null, throws here.
                throw new ArgumentException("\"entity\" needs to be a Creature");
            }
        }
    }
}
