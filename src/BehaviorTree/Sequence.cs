using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Runs its children in order. It fails at the first child that fails and succeeds once the
    /// last child has succeeded. A child that finishes is followed by the next one in the same
    /// tick, so a run of instant leaves completes at once, while a child that keeps running holds
    /// the sequence until a later tick. A Selector runs the same way with the outcomes swapped.
    /// </summary>
    public class Sequence : Composite
    {
        private int currentChild = 0;

        /// <summary>
        /// The outcome of a child that ends the run: failure for a sequence, success for a
        /// selector. The other outcome moves on to the next child.
        /// </summary>
        private readonly bool endsOnSuccess;

        /// <summary>
        /// Set at construction and by Reset, so the next act starts again from the first child
        /// even when no parent calls Start.
        /// </summary>
        private bool restartPending = true;

        public Sequence(params Routine[] routines)
            : this(false, routines)
        {
        }

        protected Sequence(bool endsOnSuccess, Routine[] routines)
        {
            this.endsOnSuccess = endsOnSuccess;
            Children = routines;
        }

        private void Finish(bool success)
        {
            if (success) Succeed(); else Fail();
        }

        public override void Start()
        {
            base.Start();
            currentChild = 0;
            restartPending = false;
            if (Children.Length > 0)
                Children[0].Start();
        }

        public override void Reset()
        {
            restartPending = true;
            foreach (Routine child in Children)
                child.Reset();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            if (restartPending)
                Start();

            // A finished sequence stays finished until it is started or reset again.
            if (!IsRunning())
                return;

            // An empty sequence has nothing that can fail, an empty selector nothing that can succeed.
            if (Children.Length == 0)
            {
                Finish(!endsOnSuccess);
                return;
            }

            while (true)
            {
                Routine child = Children[currentChild];

                if (child.IsRunning())
                    child.Act(entity, world, ref routineTree);

                // Still running: the sequence waits on this child until a later tick.
                if (child.IsRunning())
                    return;

                if (endsOnSuccess ? child.HasSucceeded() : child.HasFailed())
                {
                    Finish(endsOnSuccess);
                    return;
                }

                currentChild++;
                if (currentChild >= Children.Length)
                {
                    Finish(!endsOnSuccess);
                    return;
                }

                Children[currentChild].Start();
            }
        }
    }
}
