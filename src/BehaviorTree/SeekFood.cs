/*
 * Composite that picks one of four food routines from the runtime type of
 * Context.OptimalFoodSource on every tick. A living creature leads to Hunt, a dead one to
 * Scavenge, a TreeObject to Browse and a GrazeSpot to Graze. Each branch also points the
 * perception circle at the target. The chosen routine is started if it is not running, acted, and
 * its outcome becomes this composite's outcome. CurrentRoutine persists between ticks, so a source
 * matching none of the types reuses the last choice.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    public class SeekFood : Composite
    {
        Hunt hunt;
        Scavenge scavenge;
        Browse browse;
        Graze graze;
        /// <summary>
        /// Starts out null, so a food source of one of the three types is needed before the first
        /// act.
        /// </summary>
        public Routine CurrentRoutine;

        public SeekFood(Creature parent)
        {
            this.hunt = new Hunt(parent).Reportable() as Hunt;
            this.scavenge = new Scavenge(parent).Reportable() as Scavenge;
            this.browse = new Browse(parent).Reportable() as Browse;
            this.graze = new Graze(parent).Reportable() as Graze;
            Children = new Routine[] { hunt, scavenge, browse, graze };
        }

        public override void Reset()
        {
            foreach (Routine rout in Children)
            {
                rout.Reset();
            }
        }

        public override void Start()
        {
            base.Start();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            var creature = entity as Creature;

            

            // Living and dead creatures are told apart by FiniteStateMachine, and both use the
            // creature's SelectionCircleSize as the circle size.
            if (creature.Context.OptimalFoodSource is Creature)
            {
                if ((creature.Context.OptimalFoodSource as Creature).FiniteStateMachine != CreatureFSM.Dead)
                {
                    creature.PerceptionCircle.Update(creature.Context.OptimalFoodSource._position, (creature.Context.OptimalFoodSource as Creature).SelectionCircleSize, true);
                    CurrentRoutine = hunt;
                }
                else
                {
                    creature.PerceptionCircle.Update(creature.Context.OptimalFoodSource._position, (creature.Context.OptimalFoodSource as Creature).SelectionCircleSize, true);
                    CurrentRoutine = scavenge;
                }
            }
            else if (creature.Context.OptimalFoodSource is TreeObject)
            {
               
                    // Trees use a fixed size of 30, and graze spots use 0 together with the extra
                    // flag.
                    creature.PerceptionCircle.Update(creature.Context.OptimalFoodSource._position, 30f, true);
                    CurrentRoutine = browse;
            }
            else if (creature.Context.OptimalFoodSource is GrazeSpot)
            {

                creature.PerceptionCircle.Update(creature.Context.OptimalFoodSource._position, 0f, true, true);
                CurrentRoutine = graze;
            }

            if (!CurrentRoutine.IsRunning())
            {
                CurrentRoutine.Start();
            }

            // The routine is acted on the same tick it was started.
            CurrentRoutine.Act(entity, world, ref routineTree);

            if (CurrentRoutine.HasFailed())
            {
                Fail();
            }
            else if (CurrentRoutine.HasSucceeded())
            {
                Succeed();
            }

        }
    }
}
