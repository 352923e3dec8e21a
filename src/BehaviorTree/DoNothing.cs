using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Leaf that does nothing and never finishes, so the branch above it rests here. It ends the
    /// death sequence, after the creature has been deactivated.
    /// </summary>
    public class DoNothing : Leaf
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
        }
    }
}
