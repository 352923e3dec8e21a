/*
 * Behaviour-tree leaf that treats the acting entity as a Creature and makes it die, passing the
 * world's species list and total simulation time, then reports success.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Genes;

namespace SpeciesALRE.BehaviorTree
{
    public class Die : Leaf
    {
             protected override void On_Act(World.Entity entity, World.World world, ref List<Routine> routineTree)
             {
                 // The as-cast gives null for any entity that is not a Creature, so this leaf
                 // expects to be run only for creatures.
                 Creature cCreature = entity as Creature;

                 cCreature.Die(world, world.speciesList, world.totalSimulationTime);
                 
                 Succeed();
            }
        

    }

}
