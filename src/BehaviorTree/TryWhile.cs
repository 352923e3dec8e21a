using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Runs the body for as long as the condition holds. The condition is run afresh on every
    /// tick before the body acts; the moment it fails, the body is failed with it and this
    /// routine fails. Otherwise this routine ends with the body's own result.
    /// </summary>
    public class TryWhile : Composite
    {
        private Routine condition;
        private Routine body;

        /// <summary>
        /// Set at construction and by Reset, so the next act starts both children again even when
        /// no parent calls Start.
        /// </summary>
        private bool restartPending = true;

        public TryWhile(Routine condition, Routine body)
        {
            this.condition = condition;
            this.body = body;
            Children = new Routine[] { condition, body };
        }

        public override void Start()
        {
            base.Start();
            restartPending = false;
            condition.Start();
            body.Start();
        }

        public override void Reset()
        {
            restartPending = true;
            condition.Reset();
            body.Reset();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            if (restartPending)
                Start();

            if (!IsRunning())
                return;

            // A condition that finished on an earlier tick is asked again; one that is still
            // running counts as holding.
            if (!condition.IsRunning())
                condition.Start();
            condition.Act(entity, world, ref routineTree);

            if (condition.HasFailed())
            {
                body.FailBackwards();
                Fail();
                return;
            }

            if (body.IsRunning())
                body.Act(entity, world, ref routineTree);

            if (body.HasFailed())
                Fail();
            else if (body.HasSucceeded())
                Succeed();
        }
    }
}
