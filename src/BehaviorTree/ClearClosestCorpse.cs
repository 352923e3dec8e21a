/*
 * Behavior-tree leaf that makes the creature forget its remembered closest corpse by nulling it in
 * the creature's context, then succeeds in the same tick.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    public class ClearClosestCorpse : Leaf
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature cRef = entity as Creature;
            cRef.Context.ClosestCorpse = null;
            Succeed();
        }
    }
}
