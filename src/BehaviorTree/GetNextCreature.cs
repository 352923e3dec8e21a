/*
 * Hands out the next active creature from a list supplied by a delegate, using an index kept in
 * the creature's Context so each call continues where the last one stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;

//Context:
//-List of Creatures
//-current index

namespace SpeciesALRE.BehaviorTree {
  public class GetNextCreature : Leaf {
    Func<List<Creature>> Target { get; set; }
    public GetNextCreature(Func<List<Creature>> TargetCreatureList) {
      this.Target = TargetCreatureList;
    }

    protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree) {
      Creature creature = entity as Creature;

      List<Creature> TargetList = Target();

      // Inactive entries are skipped, and the index advances before the check so a returned
      // creature is not handed out again.
      while (creature.Context.GetNextCreature_Index < TargetList.Count) {
        Creature target = TargetList[creature.Context.GetNextCreature_Index];
        creature.Context.GetNextCreature_Index++;
        if (target.isActive) {
          creature.Context.NextCreature = target;
          Succeed();
          return;
        }
      }

      // Rewinding when the list runs out lets the next pass start from the beginning, and the
      // failure ends an enclosing loop.
      creature.Context.GetNextCreature_Index = 0;
      Fail();
    }
  }
}
