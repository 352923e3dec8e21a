using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Tries its children in order until one succeeds. It succeeds at the first child that
    /// succeeds and fails once the last child has failed. A failed child is followed by the next
    /// one in the same tick; a child that keeps running holds the selector until a later tick.
    /// </summary>
    public class Selector : Composite
    {
        private int currentChild = 0;

        /// <summary>
        /// Set at construction and by Reset, so the next act starts again from the first child
        /// even when no parent calls Start.
        /// </summary>
        private bool restartPending = true;

        public Selector(params Routine[] routines)
        {
            Children = routines;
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

            // A finished selector stays finished until it is started or reset again.
            if (!IsRunning())
                return;

            // An empty selector has nothing that can succeed.
            if (Children.Length == 0)
            {
                Fail();
                return;
            }

            while (true)
            {
                Routine child = Children[currentChild];

                if (child.IsRunning())
                    child.Act(entity, world, ref routineTree);

                // Still running: the selector waits on this child until a later tick.
                if (child.IsRunning())
                    return;

                if (child.HasSucceeded())
                {
                    Succeed();
                    return;
                }

                currentChild++;
                if (currentChild >= Children.Length)
                {
                    Fail();
                    return;
                }

                Children[currentChild].Start();
            }
        }
    }
}
