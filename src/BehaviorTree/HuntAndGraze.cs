/*
 * Two behaviour-tree decorators that each wrap a fixed Sequence of child routines and drive it one
 * tick at a time. Hunt pings, runs to, pings again, kills and eats a creature, and Graze walks to
 * a graze spot and eats it. The child lambdas read parent.Context.OptimalFoodSource each time they
 * are invoked, so the target can change after construction. Both forward Reset and Start to the
 * child, act it while it runs, and take on its failure or success.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    public class Hunt : Decorator
    {
        /// <summary>
        /// The creature whose Context supplies the food target and, for Hunt, the corpse check
        /// after success.
        /// </summary>
        Creature parent;
        public Hunt(Creature parent)
        {
            this.parent = parent;
            // Each Hunt lambda except Eat's casts to Creature, so the food source must be a
            // Creature or null whenever a child invokes it.
            this.Child = new Sequence(
            new Ping(() => (Creature)parent.Context.OptimalFoodSource, PingType.Hunting),
            new RunTo(parent, () => (Creature)parent.Context.OptimalFoodSource).Reportable(),
            new Ping(() => (Creature)parent.Context.OptimalFoodSource, PingType.Killing),
            new Kill(() => (Creature)parent.Context.OptimalFoodSource).Reportable(),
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
                // The status is read right after acting, so a child that finishes within this call
                // ends Hunt in the same tick.
                this.Child.Act(entity, world, ref routineTree);
            }

            if (this.Child.HasFailed())
            {
                this.Fail();
            }
            else if (this.Child.HasSucceeded())
            {
                // A successful sequence still makes Hunt fail when the context holds no closest
                // corpse.
                if (parent.Context.ClosestCorpse == null)
                    Fail();
                else
                    this.Succeed();
            }
        }
    }

    public class Graze : Decorator
    {
        Creature parent;
        /// <summary>
        /// Accumulates gameSpeedMultiplier once per act and is compared against grazeMaxTime.
        /// </summary>
        float grazeTimer = 0;
        float grazeMaxTime = 1800;
        public Graze(Creature parent) : base()
        {
            this.parent = parent;
            this.Child = new Sequence(
            new WalkToEntity(parent, () => parent.Context.OptimalFoodSource as GrazeSpot).Reportable(),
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
            grazeTimer = 0;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            // The timer advances by the game speed multiplier, so the cap counts simulated time.
            // At multiplier 2 it trips on tick 901, since 1802 > 1800. It is reset when it trips
            // and when a graze starts.
            grazeTimer += world.gameSpeedMultiplier;
            if (grazeTimer > grazeMaxTime)
            {
                // Forcing the child to fail lets the status checks below end Graze as a failure
                // once the cap is passed.
                this.Child.Fail();
                grazeTimer = 0;
            }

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
