/*
 * Sorts a creature list, supplied by a delegate, in place by squared distance from the parent
 * creature, nearest first, and fails when the list is empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;


//Needs:
//    list of creatures to sort,
//    creature to sort them relative to


namespace SpeciesALRE.BehaviorTree {
  public class SortCreatureList : Leaf {
    Creature parent;
    public Func<List<Creature>> CreatureList { get; set; }

    public SortCreatureList(Creature parent, Func<List<Creature>> CreatureList) {
      this.parent = parent;
      this.CreatureList = CreatureList;
    }

    protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree) {
      Creature creature = entity as Creature;
      if (CreatureList().Count == 0) {
        Fail();
        return;
      }

      // The sort works in place, so the list the delegate returns is reordered for every later
      // reader of it.
      CreatureList().Sort(SimpleDistanceComparer);

      Succeed();
    }

    /// <summary>
    /// Squared distance gives the same order as real distance without a square root; for example,
    /// creatures 3 and 4 units away compare as 9 and 16.
    /// </summary>
    int SimpleDistanceComparer(Entity X, Entity Y) {
      float comparison1 = Vector3.DistanceSquared(X._position, parent._position);
      float comparison2 = Vector3.DistanceSquared(Y._position, parent._position);
      return comparison1.CompareTo(comparison2);
    }
  }
}
