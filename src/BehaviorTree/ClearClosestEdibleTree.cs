/*
 * Resets the creature's closest-edible-tree search by clearing the stored tree and rewinding the
 * tree index to zero, then always succeeds.
 */
using System.Collections.Generic;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree {
  public class ClearClosestEdibleTree : Leaf {
    protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree) {
      Creature creature = entity as Creature;
      creature.Context.ClosestEdibleTree = null;
      creature.Context.GetNextTree_Index = 0;
      Succeed();
    }
  }
}
