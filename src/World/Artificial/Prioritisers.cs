/*
 * Picks a target for an artificial agent by scoring entities with a subclass's GetOptimalityValue.
 * DeterminePriorityTarget has two overloads, one for living creatures and one for active trees.
 * Each skips entities behind a fence and the target it returned last time. It can negate scores
 * for Low mode and adjust them by the Closer and LowEnergy modifier flags, then keeps the highest
 * score. SortByOptimality lists creatures by raw score and reuses the exclusion recorded by the
 * last DeterminePriorityTarget call, so the order of calls matters. The population-control
 * subclass scores every entity the same.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World.Artificial
{
    public abstract class CreaturePrioritiser
    {
        private Entity target;
        public Entity Target
        {
            get
            {
                return this.target;
            }
        }

        /// <summary>
        /// Set to the previous target at the start of each DeterminePriorityTarget call and read
        /// again by SortByOptimality.
        /// </summary>
        private Entity excludeTarget;

        private TargetMode targetMode = TargetMode.High;
        public TargetMode HighLowTargetMode
        {
            get
            {
                return this.targetMode;
            }
            set
            {
                this.targetMode = value;
            }
        }

        /// <summary>
        /// A flags value, so Closer and LowEnergy can both apply.
        /// </summary>
        private PriorityModifier modifier;
        public PriorityModifier Modifier
        {
            get
            {
                return this.modifier;
            }
        }

        internal void SetModifier( PriorityModifier p )
        {
            this.modifier = p;
        }

        /// <summary>
        /// Higher values mean a more wanted target in High mode.
        /// </summary>
        public abstract float GetOptimalityValue( Entity c );

        /// <summary>
        /// Dead creatures and the excluded target are left out. Scores are raw, with no Low-mode
        /// negation and no modifiers applied.
        /// </summary>
        public void SortByOptimality( IEnumerable<Creature> creatures, ref List<KeyValuePair<float, Entity>> output )
        {
            output.Clear();

            foreach ( Creature creature in creatures )
            {
                if ( creature.FiniteStateMachine != CreatureFSM.Dead )
                {
                    if ( creature != this.excludeTarget )
                    {
                        output.Add( new KeyValuePair<float, Entity>( this.GetOptimalityValue( creature ), creature ) );
                    }
                }
            }

            // Ascending, so the lowest score comes first.
            output.Sort( OptimalityComparer );
        }

        private int OptimalityComparer( KeyValuePair<float, Entity> X, KeyValuePair<float, Entity> Y )
        {
            return X.Key.CompareTo( Y.Key );
        }

        /// <summary>
        /// The current target is excluded so a different one is picked. The target is cleared
        /// first, so when no creature qualifies, null is returned.
        /// </summary>
        public virtual Entity DeterminePriorityTarget( IEnumerable<Creature> creatures, Vector3 currentPosition, FenceList fenceList )
        {
            float maxOptimality = float.MinValue;

            // If the last target was not a creature, the cast gives null and nothing is excluded.
            // Because the exclusion comes from the previous result, a lone qualifying creature is
            // returned on every other call, with null between.
            this.excludeTarget = this.Target as Creature;
            this.target = null;

            foreach ( Creature c in creatures )
            {
                if ( c.FiniteStateMachine != CreatureFSM.Dead )
                {
                    if ( c != this.excludeTarget )
                    {
                        // A null fence list means no fence checks.
                        if ( fenceList == null || !fenceList.FenceBetween( c._position, currentPosition ) )
                        {
                            float actualOptimality = this.GetOptimalityValue( c );

                            // Negating lets the same maximum search find the lowest score.
                            if ( this.targetMode == TargetMode.Low )
                                actualOptimality = -actualOptimality;

                            float optimality = actualOptimality;

                            bool usingCloser = ( this.modifier & PriorityModifier.Closer ) == PriorityModifier.Closer;
                            // weight creatureEnergy by animal distance
                            if ( usingCloser )
                            {
                                // Example: a creature 1000 units away loses 0.02, so distance
                                // mostly breaks near-ties.
                                optimality -= Vector3.Distance( c._position, currentPosition ) * 0.00002f;
                            }

                            bool useLowEnergy = ( this.modifier & PriorityModifier.LowEnergy ) == PriorityModifier.LowEnergy;
                            // weight creatureEnergy by energy
                            if ( useLowEnergy )
                            {
                                // Example: energy 0 divides by 0.9999, leaving the score almost
                                // unchanged, while energy 5000 divides by 1.9999, roughly halving
                                // it. This runs after the distance penalty, so it scales that too.
                                optimality /= c.Energy.Value * 0.00020f + 0.9999f;
                            }

                            // Strictly greater, so on ties the first entity in enumeration order
                            // is kept.
                            if ( optimality > maxOptimality )
                            {
                                this.target = c;
                                maxOptimality = optimality;
                            }
                        }
                    }
                }
            }

            return this.target;
        }

        public virtual Entity DeterminePriorityTarget( EntityGrid vegeGrid, Vector3 currentPosition, FenceList fenceList )
        {
            float maxOptimality = float.MinValue;

            // Excludes only a previous tree target; a previous creature target casts to null here.
            this.excludeTarget = this.Target as TreeObject;
            // As in the creature version, the target is cleared, so this returns null when no
            // active tree qualifies.
            this.target = null;

            // Walks the grid's whole tree list, not nearby cells; inactive trees are skipped.
            foreach ( TreeObject c in vegeGrid.allTrees )
            {
                if ( c.isActive )
                {
                    if ( c != this.excludeTarget )
                    {
                        if ( fenceList == null || !fenceList.FenceBetween( c._position, currentPosition ) )
                        {
                            float actualOptimality = this.GetOptimalityValue( c );

                            if ( this.targetMode == TargetMode.Low )
                                actualOptimality = -actualOptimality;

                            float optimality = actualOptimality;

                            bool usingCloser = ( this.modifier & PriorityModifier.Closer ) == PriorityModifier.Closer;
                            // weight creatureEnergy by animal distance
                            if ( usingCloser )
                            {
                                // The distance weight is 100 times the creature version's, so for
                                // trees distance counts for far more against the score.
                                optimality -= Vector3.Distance( c._position, currentPosition ) * 0.002f;
                            }

                            bool useLowEnergy = ( this.modifier & PriorityModifier.LowEnergy ) == PriorityModifier.LowEnergy;
                            // weight creatureEnergy by energy
                            if ( useLowEnergy )
                            {
                                optimality /= c.energy * 0.00020f + 0.9999f;
                            }

                            if ( optimality > maxOptimality )
                            {
                                this.target = c;
                                maxOptimality = optimality;
                            }
                        }
                    }
                }
            }

            return this.target;
        }
    }

    public class CreaturePrioritiser_PopulationControl : CreaturePrioritiser
    {
        private int targetPopulation;
        public int TargetPopulation
        {
            get
            {
                return this.targetPopulation;
            }
            set
            {
                this.targetPopulation = value;
            }
        }

        public override float GetOptimalityValue( Entity c )
        {
            // Every entity scores 1, so the choice rests on the modifiers and enumeration order,
            // and in Low mode every score is -1.
            return 1; // Everything's important!
        }
    }
}
