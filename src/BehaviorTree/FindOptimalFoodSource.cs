/*
 * Decorator that runs a fixed food-finding pipeline for its parent creature: a four-second scan,
 * clearing the old choice, gathering and scoring nearby edibles, moving the best one to the front,
 * and storing it. The pipeline is wrapped in a Succeeder, so the child's own result says nothing
 * about whether food was found, and this decorator decides the outcome itself.
 */
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    public class FindOptimalFoodSource : Decorator
    {
        private Creature parent;
        
        public FindOptimalFoodSource(Creature parent)
        {
            this.parent = parent;
            Child = new Succeeder(new Sequence(new Routine[]
                {
                    new Scan(parent, 4f).Reportable(),
                    new ClearOptimalFoodSource(),
                    new PopulateLocalEdibles(),
                    new CalculateOptimalityOfLocalEdibles(),
                    new PromoteMostOptimalToFront(parent, () => parent.Context.LocalEdibles),
                    new StoreOptimalFoodSource(() => parent.Context.LocalEdibles[0])
                })
            );
        }

        public override void Reset()
        {
            Child.Reset();
        }

        public override void Start()
        {
            base.Start();

            Child.Start();
        }
        
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            // The status checks come after acting, so a pipeline that finishes in this tick is
            // judged in the same tick.
            if (Child.IsRunning())
            {
                Child.Act(entity, world, ref routineTree);
            }
            
            if (Child.HasFailed())
            {
                Fail();
            }
            else if (Child.HasSucceeded())
            {
                // The old source is cleared early in the pipeline, so a null here means no source
                // was stored on this run, and the search fails even though the Succeeder reported
                // success.
                if (parent.Context.OptimalFoodSource == null)
                {
                    Fail();
                }
                else
                {
                    Succeed();
                }    
            }
        }
    }
}
