/*
 * Rebuilds the creature's LocalTrees list from the trees held by its closest9Nodes grid nodes,
 * then succeeds in the same tick.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.BehaviorTree
{
    public class PopulateLocalTrees : Routine
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature creature = entity as Creature;
            
            // The list is emptied first so that trees from nodes the creature has left do not stay
            // in it.
            creature.Context.LocalTrees.Clear();

            foreach (EntityGridNode node in creature.closest9Nodes)
            {
                if(node.nodeTrees.Count > 0)
                    creature.Context.LocalTrees.AddRange(node.nodeTrees);
            }
            Succeed();
        }
    }
}
