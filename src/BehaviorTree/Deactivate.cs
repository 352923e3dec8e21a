using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Takes the acting creature out of the world: it leaves the grid node that lists it and is
    /// flagged for deletion, which the creature list carries out right after this update. Always
    /// succeeds.
    /// </summary>
    public class Deactivate : Leaf
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature creature = entity as Creature;

            // The node that holds the creature drops it, and the cleared node list lets the next
            // UpdateLocalVegeNodes add it again when its queue slot is reused.
            if (creature.oldNode != null)
            {
                creature.oldNode.creaturesInNode.Remove(creature);
                creature.oldNode.localEdibles.Remove(creature);
                creature.oldNode = null;
            }
            creature.closest9Nodes.Clear();

            creature.needsDeletion = true;
            Succeed();
        }
    }
}
