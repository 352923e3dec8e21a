using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Walks to the tree chosen as food source and eats its foliage, the way Graze eats grass.
    /// Both steps read OptimalFoodSource through lambdas, so the current value is used each tick.
    /// </summary>
    public class Browse : Decorator
    {
        Creature parent;

        public Browse(Creature parent)
        {
            this.parent = parent;
            this.Child = new Sequence(
            new WalkToEntity(parent, () => parent.Context.OptimalFoodSource as TreeObject).Reportable(),
            new Eat(() => parent.Context.OptimalFoodSource).Reportable());
        }

        public override void Reset()
        {
            this.Child.Reset();
        }

        public override void Start()
        {
            base.Start();
            this.Child.Start();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            if (this.Child.IsRunning())
            {
                this.Child.Act(entity, world, ref routineTree);
            }

            if (this.Child.HasFailed())
            {
                this.Fail();
            }
            else if (this.Child.HasSucceeded())
            {
                this.Succeed();
            }
        }
    }
}
