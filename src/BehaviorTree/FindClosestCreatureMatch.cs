/*
 * Finds the nearest local creature that passes the caller's routines. The subtree clears the
 * previous match, gathers nearby creatures, sorts them by distance to the parent and steps through
 * them. Each candidate runs through an inverted sequence, so a stored match ends the repeat loop
 * and a failed check moves on to the next creature.
 */
using System.Collections.Generic;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree {
  public class FindClosestCreatureMatch : Decorator {
    Creature parent;
    public FindClosestCreatureMatch(Creature parent, params Routine[] routines) {
      this.parent = parent;

      // IsNotSelf comes first and StoreClosestCreatureMatch comes last, so a candidate is stored
      // only after passing every check; the array holds routines.Length + 2 entries.
      Routine[] iterationRoutines = new Routine[routines.Length + 2];
      iterationRoutines[0] = new IsNotSelf(() => parent.Context.NextCreature);
      for (int i = 0; i < routines.Length; i++) iterationRoutines[i + 1] = routines[i];
      iterationRoutines[routines.Length + 1] = new StoreClosestCreatureMatch(() => parent.Context.NextCreature);

      Child = new Sequence(
        new ClearClosestCreatureMatch(),
        new PopulateLocalCreatures(),
        new SortCreatureList(parent, ()=>parent.Context.LocalCreatures),
        new RepeatUntilFail(
          new Sequence(
            new GetNextCreature(()=>parent.Context.LocalCreatures),
            new Inverter(
              new Sequence(iterationRoutines)
              )
            )
          )
        );
    }

    public override void Reset() {
      Child.Reset();
    }

    public override void Start() {
      base.Start();
      Child.Start();
    }

    protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree) {
      if (Child.IsRunning()) {
        Child.Act(entity, world, ref routineTree);
      }

      if (Child.HasFailed()) {
        Fail();
      }
      else if (Child.HasSucceeded()) {
        // The child can finish without any candidate having matched, so the stored match, not the
        // child's status, decides the result.
        if (parent.Context.ClosestCreatureMatch == null)
          Fail();
        else
          Succeed();
      }
    }
  }
}
