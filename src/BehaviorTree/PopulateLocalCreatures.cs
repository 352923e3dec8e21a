/*
 * Rebuilds the creature's LocalCreatures list from the creatures in its closest9Nodes grid nodes,
 * clearing old contents first, and succeeds even when nothing is found.
 */
using System.Collections.Generic;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree {
  public class PopulateLocalCreatures : Routine {
    protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree) {
      Creature creature = entity as Creature;
      creature.Context.LocalCreatures.Clear();
      foreach (World.Ecosystem.EntityGridNode node in creature.closest9Nodes) {
        if (node.creaturesInNode.Count > 0) {
          creature.Context.LocalCreatures.AddRange(node.creaturesInNode);
        }
      }
      Succeed();
    }
  }
}
