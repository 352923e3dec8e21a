using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Walks to a random spot between half and the whole of the given distance away, kept inside
    /// the map. A new spot is picked each time the routine starts. Succeeds on arrival; fails if
    /// the creature cannot move or a fence lies in the way.
    /// </summary>
    public class Wander : Leaf
    {
        private Creature parent;
        private float distance;
        private Vector3 destination;
        private bool destinationPending = true;

        public Wander(Creature parent, float distance)
        {
            this.parent = parent;
            this.distance = distance;
        }

        public override void Start()
        {
            base.Start();
            destinationPending = true;
        }

        public override void Reset()
        {
            destinationPending = true;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature c = entity as Creature;

            if (!c.CapableOfMovement)
            {
                Fail();
                return;
            }

            // The spot is picked from the shared seeded generator on the first act, where the
            // creature's position is known.
            if (destinationPending)
            {
                float angle = GameRandom.NextFloat() * MathHelper.TwoPi;
                float range = distance * (0.5f + 0.5f * GameRandom.NextFloat());
                destination = c._position + new Vector3((float)Math.Sin(angle) * range, 0, (float)Math.Cos(angle) * range);
                destination = world.MapBoundaries.ClampPosition(destination);
                destinationPending = false;
            }

            if (world.fenceList.FenceBetween(c._position, destination))
            {
                Fail();
                return;
            }

            c.PerceptionCircle.Update(destination, 30f, true, true);

            if (c.WalkTowards(destination, world))
                Succeed();
        }
    }
}
