/*
 * Defines behaviour-tree nodes that each hold a Running, Succeeded or Failed state and are ticked
 * through Act. A node becomes Running only when Start is called. Act records the node in the
 * caller's list and then runs the subclass's On_Act, which sets Succeeded or Failed once the work
 * is done. Scavenge wraps a two-step sequence that walks to the creature's optimal food source and
 * eats it, and turns the sequence's result into its own. FailBackwards walks down through
 * decorators and composites so that still-running nodes below end up Failed.
 */
using System;
using System.Collections.Generic;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Root node of the behaviour tree. This is the parent of all other nodes.
    /// </summary>
    public abstract class Routine
    {
        public enum RoutineState { Succeeded, Failed, Running };
        /// <summary>
        /// Before Start the field holds the enum's first member, so a new node reports HasSucceeded
        /// as true and IsRunning as false.
        /// </summary>
        private RoutineState state;
        /// <summary>
        /// While this is empty, Name falls back to the runtime type name, so a FindComfortableSpot
        /// node reports "FindComfortableSpot".
        /// </summary>
        protected string name = "";

        public bool ReportThisNode { get; set; }

        protected RoutineState State
        {
            get { return state; }
        }

        public virtual string Name
        {
            get
            {
                if (name != "")
                    return name;
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// Sets the flag and returns the same node, so it can be chained inside a constructor
        /// expression, as Scavenge does with its walk and eat nodes.
        /// </summary>
        public Routine Reportable()
        {
            this.ReportThisNode = true;
            return this;
        }

        /// <summary>
        /// Derived nodes that own children override this to start them too, as Scavenge does.
        /// </summary>
        public virtual void Start()
        {
            state = RoutineState.Running;
        }

        public virtual void Reset()
        {

        }

        public Routine()
        {

        }

        public virtual void Act(Entity entity, World.World world, ref List<Routine> currentTree)
        {
            // The node is added before On_Act runs, so a parent appears in the list ahead of any
            // children it ticks during the same call.
            currentTree.Add(this);
            On_Act(entity, world, ref currentTree);
        }

        protected abstract void On_Act(Entity entity, World.World world, ref List<Routine> routineTree);

        public void Succeed()
        {
            this.state = RoutineState.Succeeded;
        }

        public void Fail()
        {
            this.state = RoutineState.Failed;
        }

        /// <summary>
        /// Children are handled first, depth-first, and then this node is failed only if it is
        /// still running, so nodes that already finished keep their result.
        /// </summary>
        public void FailBackwards()
        {
            if (this is Decorator)
                (this as Decorator).Child.FailBackwards();
            else if (this is Composite)
            {
                foreach (Routine child in (this as Composite).Children)
                    child.FailBackwards();
            }


            if (IsRunning())
                this.Fail();
        }

        public bool HasSucceeded()
        {
            return State == RoutineState.Succeeded;
        }

        public bool HasFailed()
        {
            return State == RoutineState.Failed;
        }

        public bool IsRunning()
        {
            return State == RoutineState.Running;
        }
    }

    public class FindComfortableSpot : Routine
    {
        float Distance { get; set; }
        public FindComfortableSpot(float distance)
        {
            this.Distance = distance;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;

            // Stores the spot found within Distance in the creature's context and succeeds in the
            // same tick.
            self.Context.MoveToLocation = self.FindComfortableSpot(this.Distance, world);
            this.Succeed();
        }
    }

    /// <summary>
    /// A leaf has no child nodes, and thus provides the data that drives the tree.
    /// </summary>
    public abstract class Leaf : Routine
    {
        public Routine Parent { get; set; }

        protected Leaf()
        {
        }
    }

    public class Mate : Leaf
    {
        /// <summary>
        /// This is a delegate, so the target is looked up again each time it is called.
        /// </summary>
        Func<Creature> target;

        public Mate(Func<Creature> target)
        {
            this.target = target;
        }

        public override void Start()
        {
            base.Start();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;

            // Each tick advances mating by the world speed multiplier.
            self.Mate(this.target(), world.gameSpeedMultiplier);

            if (!self.Specimen.isMating)
            {
                this.Succeed();
            }

            // This check runs after the success check, so an inactive or dead target leaves the
            // node Failed even in a tick where mating finished.
            if (!target().isActive || target().FiniteStateMachine == CreatureFSM.Dead)
            {
                this.Fail();
            }
        }
    }

    public class Decay : Leaf
    {
        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;
            self.Decay(world.gameSpeedMultiplier);

            // The node stays Running tick after tick until biomass reaches zero or below.
            if (self.Biomass.Value <= 0)
                this.Succeed();
        }
    }

    /// <summary>
    /// A decorator has one child, to which it provides additional capabilities.
    /// </summary>
    public abstract class Decorator : Routine
    {
        public Routine Parent { get; set; }

        public Routine Child { get; set; }

        protected Decorator()
        {
        }
    }

    /// <summary>
    /// http://robotics.ee.uwa.edu.au/teaching/rema/demos/thinkit-demos.html
    /// </summary>
    public class Scavenge : Decorator
    {
        Creature parent;

        public Scavenge(Creature parent)
        {
            this.parent = parent;

            // Both steps read OptimalFoodSource through lambdas, so they use whatever source the
            // context holds when they run.
            this.Child = new Sequence(new Routine[] { new WalkToEntity(parent, () => (Entity)parent.Context.OptimalFoodSource).Reportable(),
                                                      new Eat(() => parent.Context.OptimalFoodSource).Reportable()});
        }

        public override void Reset()
        {
            this.Child.Reset();
        }

        public override void Start()
        {
            // Both this node and its child are started, so the child is already Running on the
            // first Act.
            base.Start();
            this.Child.Start();
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            // A child that has finished is no longer ticked, but its result is still checked below
            // on every call.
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
                // A successful child is not enough on its own: Scavenge succeeds only if the
                // context also has a closest corpse, and otherwise it fails.
                if (this.parent.Context.ClosestCorpse == null)
                    this.Fail();
                else this.Succeed();
            }
        }
    }

}
