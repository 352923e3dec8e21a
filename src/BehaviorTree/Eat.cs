using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Eats from the food source one bite per tick. The meal ends in success when the creature is
    /// full, or when the food runs out after at least one bite; food that is missing or inedible
    /// from the start makes it fail. The food source is looked up again on every tick.
    /// </summary>
    public class Eat : Leaf
    {
        private Func<IEdible> foodSource;
        private bool hasEaten = false;

        public Eat(Func<IEdible> foodSource)
        {
            this.foodSource = foodSource;
        }

        public override void Start()
        {
            base.Start();
            hasEaten = false;
        }

        public override void Reset()
        {
            hasEaten = false;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;
            IEdible food = foodSource();

            if (food == null || !food.IsEdible || food.EdibleEnergy <= 0)
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                if (hasEaten)
                    Succeed();
                else
                    Fail();
                return;
            }

            // Energy changes are resolved at the start of the next update, so a full stomach is
            // noticed one tick after the last bite.
            if (self.Energy.Value >= self.Energy.Maximum)
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Succeed();
                return;
            }

            self.FiniteStateMachine = CreatureFSM.Eating;
            self.Eat(food, world.gameSpeedMultiplier, world.totalSimulationTime);
            hasEaten = true;
        }
    }
}
