using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Sleeps, healing at the cost of energy, until health is back to its maximum or there is no
    /// energy left to heal with; the creature then wakes (success). Fails for a dead creature.
    /// </summary>
    public class Sleep : Leaf
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;

            if (!self.CapableOfMovement)
            {
                Fail();
                return;
            }

            self.Sleep(world, world.gameSpeedMultiplier, world.totalSimulationTime);

            if (self.Health.Value >= self.MaximumHealth || self.Energy.Value <= 0)
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Succeed();
            }
        }
    }
}
