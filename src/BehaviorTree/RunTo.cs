/*
 * Moves a creature toward either a fixed location or an entity, each read fresh through a delegate
 * on every act. Each act updates the perception circle around the target and calls RunTowards. The
 * routine succeeds once RunTowards returns true, and it fails if the creature cannot move or the
 * target entity is no longer active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree {
  public class RunTo : Leaf {
    Creature parent;
    public Func<Vector3> TargetLocation { get; set; }
    public Func<Entity> TargetEntity { get; set; }
    public RunTo(Creature parent, Func<Vector3> TargetLocation) {
      this.parent = parent;
      this.TargetLocation = TargetLocation;
      this.TargetEntity = null;
    }
    public RunTo(Creature parent, Func<Entity> TargetEntity) {
      this.parent = parent;
      this.TargetLocation = null;
      this.TargetEntity = TargetEntity;
    }
    protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree) {

      Creature creature = entity as Creature;

      if (entity != null) {
        if (!creature.CapableOfMovement) {
          Fail();
          return;
        }
        else {
          bool result;

          // A null TargetLocation means entity mode, as set up by the second constructor.
          if (TargetLocation == null) {
            if (TargetEntity().isActive) {
              // Selectable targets size the perception circle by their own selection circle, while
              // other targets use a radius of 30.
              if (TargetEntity() is ISelectable)
                creature.PerceptionCircle.Update(TargetEntity()._position, ((ISelectable)TargetEntity()).SelectionCircleSize, true, false);
              else
                creature.PerceptionCircle.Update(TargetEntity()._position, 30f, true, false);
              result = creature.RunTowards(TargetEntity()._position, world);
            }
            else {
              Fail();
              return;
            }
          }
          else {
            creature.PerceptionCircle.Update(TargetLocation(), 30, true, true);
            result = creature.RunTowards(TargetLocation(), world);
          }

          // A false result leaves the routine's status unchanged, so nothing is decided on this
          // act.
          if (result) Succeed();
          else return;
        }
      }
      else
        throw new ArgumentException("The entity passed into a MoveTo routine must implement the ISelfPropelled interface.", "entity");
    }
  }
}
