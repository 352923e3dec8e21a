/*
 * Describes a genetic stat, adding a mutation rate to the name, descriptions, multiplier and value
 * descriptions that the base StatDescription takes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace SpeciesALRE.World.Creatures
{
    public class BooleanGeneticStatDescription : StatDescription
    {
        private float mutationRate;

        public float MutationRate
        {
            get
            {
                return mutationRate;
            }
            set
            {
                mutationRate = value;
            }
        }

        /// <summary>
        /// Passes every argument but the mutation rate straight to the base constructor and keeps
        /// the rate here, where the public property can later change it.
        /// </summary>
        public BooleanGeneticStatDescription(string name, string printableName, string description, float mutationRate, float multiplier, List<FloatStringPair> valueDescriptions) : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.mutationRate = mutationRate;
        }
    }
}
