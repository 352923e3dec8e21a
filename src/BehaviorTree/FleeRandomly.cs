using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Runs off in a random direction, picked each time the routine starts, until the squared
    /// distance from where the flight began is larger than the given one. Fails if the creature
    /// cannot move.
    /// </summary>
    public class FleeRandomly : Leaf
    {
        private Creature parent;
        private float squaredDistance;

        /// <summary>
        /// A point just behind the creature's starting position, opposite the chosen direction;
        /// running away from it keeps the creature on that heading.
        /// </summary>
        private Vector3 fleeFrom;
        private bool directionPending = true;

        public FleeRandomly(Creature parent, float squaredDistance)
        {
            this.parent = parent;
            this.squaredDistance = squaredDistance;
        }

        public override void Start()
        {
            base.Start();
            directionPending = true;
        }

        public override void Reset()
        {
            directionPending = true;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature c = entity as Creature;

            if (!c.CapableOfMovement)
            {
                Fail();
                return;
            }

            if (directionPending)
            {
                float angle = GameRandom.NextFloat() * MathHelper.TwoPi;
                fleeFrom = c._position - new Vector3((float)Math.Sin(angle), 0, (float)Math.Cos(angle));
                directionPending = false;
            }

            if (c.RunAwayFrom(fleeFrom, world, squaredDistance))
                Succeed();
        }
    }
}
