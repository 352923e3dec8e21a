using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.BehaviorTree
{
    /// <summary>
    /// Attacks the target until it is dead. Succeeds once the target's health has run out; fails
    /// when the target is gone or has got out of reach, so the hunt around it has to chase again.
    /// </summary>
    public class Kill : Leaf
    {
        /// <summary>
        /// Attacking pushes the attacker back and forth by about 10 units, so the prey only counts
        /// as escaped beyond twice the reach distance (four times the squared reach).
        /// </summary>
        private const float escapeReachMultiplier = 4f;

        private Func<Creature> target;

        public Kill(Func<Creature> target)
        {
            this.target = target;
        }

        protected override void On_Act(Entity entity, World.World world, ref List<Routine> routineTree)
        {
            Creature self = entity as Creature;
            Creature prey = target();

            if (prey == null || !prey.isActive)
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Fail();
                return;
            }

            // The prey dies on its own update once its health is gone; either sign ends the kill.
            if (prey.FiniteStateMachine == CreatureFSM.Dead || prey.Health.Value <= 0)
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Succeed();
                return;
            }

            if (!self.CapableOfMovement || !WithinReach(self, prey, escapeReachMultiplier))
            {
                self.FiniteStateMachine = CreatureFSM.Idle;
                Fail();
                return;
            }

            self.FiniteStateMachine = CreatureFSM.Attacking;
            self.Attack(world, prey, world.gameSpeedMultiplier);
        }

        /// <summary>
        /// Measures like the creature's own walk and run methods: the squared flat distance from
        /// its head to the target, against its reach (a squared distance) times the multiplier.
        /// </summary>
        internal static bool WithinReach(Creature creature, Entity target, float reachMultiplier)
        {
            Vector3 headPosition = Vector3.Transform(creature.BodyPlan.Head.Bones[0].skeletalLocation, creature.BodyPlan.creatureWorldMatrix);
            float distanceSquared = (new Vector2(target._position.X, target._position.Z) -
                new Vector2(headPosition.X, headPosition.Z)).LengthSquared();
            return distanceSquared < creature.Phenotype.reach.Value * reachMultiplier;
        }
    }
}
