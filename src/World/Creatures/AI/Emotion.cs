/*
 * Emotions are behavior-tree decorators with a numeric level and a child routine that acts on that
 * emotion. The level is a decaying floatingValue plus a per-update baselineValue, reported as
 * their sum floored at zero. Update runs a subclass's three hooks in a fixed order, and subclasses
 * also raise the level when pings are passed to them. Acting only forwards to the child and copies
 * its success or failure into this node.
 */
using System.Collections.Generic;
using SpeciesALRE.BehaviorTree;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures.AI
{
    public abstract class Emotion:Decorator
    {
        private Creature parent;
        /// <summary>
        /// Stored as the complement of Urgency: an urgency of 0.3 is kept as a threshold of 0.7.
        /// </summary>
        internal float emergencyThreshold;

        private string adjective;
        public string Adjective { get { return adjective; } protected set { adjective = value; } }
        private string emphaticAdjective;
        public string EmphaticAdjective { get { return emphaticAdjective; } protected set { emphaticAdjective = value; } }
        private string description;
        public string Description { get { return description; } protected set { description = value; } }

        public float Urgency
        {
            get { return 1 - emergencyThreshold; }
            set { emergencyThreshold = 1 - value; }
        }

        internal float floatingValue = 0;
        internal float baselineValue = 0;
        /// <summary>
        /// Floored at zero, so a floatingValue of -0.5 with baseline 0.2 reads as 0.
        /// </summary>
        public float Value { get { return MathHelper.Max(floatingValue + baselineValue, 0); } }

        public Emotion(Creature parent, float urgency)
        {
            this.parent = parent;
            Urgency = urgency;
        }

        void Increase(float amount)
        {
            floatingValue += amount;
        }

        void Decrease(float amount)
        {
            floatingValue -= amount;
            if (floatingValue < 0)
                floatingValue = 0;
        }

        /// <summary>
        /// The baseline is set first, then events add to floatingValue, then Fade scales it, so the
        /// increase from this update is already faded once.
        /// </summary>
        public void Update(float gameSpeedMultiplier)
        {
            GetBase(parent);
            DetectEvents(parent, gameSpeedMultiplier);
            Fade(parent, gameSpeedMultiplier);
        }

        public override void Start()
        {
            base.Start();
            Child.Start();
        }

        /// <summary>
        /// Clears both levels and the child; ResetChild below restarts only the child and keeps the
        /// current emotion level.
        /// </summary>
        public override void Reset()
        {
            floatingValue = 0;
            baselineValue = 0;
            Child.Reset();
        }

        public void ResetChild()
        {
            Child.Reset();
        }

        /// <summary>
        /// Marks this emotion for the brain report like Routine.Reportable, but returns it as an
        /// Emotion, so the controller can keep it in its emotion dictionary.
        /// </summary>
        public new Emotion Reportable()
        {
            base.Reportable();
            return this;
        }

        /// <summary>
        /// Finished states are checked before acting, so a child that finishes during this call is
        /// reported on the next call.
        /// </summary>
        protected override void On_Act(Entity entity, World world, ref List<Routine> routineTree)
        {
            if (Child.HasSucceeded())
                Succeed();
            else if (Child.HasFailed())
                Fail();
            else if (Child.IsRunning())
                Child.Act(entity, world, ref routineTree);
        }

        protected abstract void GetBase(Creature creature);

        protected abstract void Fade(Creature creature, float gameSpeedMultiplier);
        protected abstract void DetectEvents(Creature creature, float gameSpeedMultiplier);

        public abstract void InterpretAudiblePing(PingMessage ping, Creature creature);
        public abstract void InterpretVisualPing(PingMessage ping, Creature creature);
    }
}
