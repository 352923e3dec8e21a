using System.Collections.Generic;
using SpeciesALRE.World;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Timed leaf: stays running until the given number of simulated seconds has passed, then
    /// succeeds. Start and Reset both rewind the timer.
    /// </summary>
    public class Idle : Leaf
    {
        /// <summary>
        /// The game updates creatures on a fixed 60 Hz step, and each act advances simulated time
        /// by the game speed multiplier over that rate.
        /// </summary>
        private const float ticksPerSecond = 60f;

        private float seconds;
        private float elapsed = 0;

        public Idle(float seconds)
        {
            this.seconds = seconds;
        }

        public override void Start()
        {
            base.Start();
            elapsed = 0;
        }

        public override void Reset()
        {
            elapsed = 0;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            elapsed += world.gameSpeedMultiplier / ticksPerSecond;

            if (elapsed >= seconds)
                Succeed();
        }
    }
}
