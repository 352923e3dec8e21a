/*
 * Stat description that adds a mutation rate to the name, printable name, description and
 * multiplier kept by the base class; the second constructor also passes a list of value
 * descriptions through. The rate is only stored here and can be changed through its property.
 */
using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    public class MappedGeneticStatDescription : StatDescription
    {
        private float mutationRate;

        public float MutationRate
        {
            get { return mutationRate; }
            set { mutationRate = value; }
        }

        public MappedGeneticStatDescription(string name, string printableName, string description, float mutationRate, float multiplier):base (name, printableName, description, multiplier)
        {
            this.mutationRate = mutationRate;
        }

        public MappedGeneticStatDescription(string name, string printableName, string description, float mutationRate, float multiplier, List<FloatStringPair> valueDescriptions)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
            this.mutationRate = mutationRate;
        }
    }
}
