/*
 * A discrete genetic stat whose mutations move its value through a shared MutationMap rather than
 * a numeric range. The mutation rate is copied from the description at construction. Mutate rolls
 * against that rate and reinitialises the value with the map's result.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public class MappedGeneticStat : DiscreetStat, IMutatableStat, IGeneticStat
    {
        float mutationRate;

        MutationMap mutationMapRef;

        public int AssetCount
        {
            get
            {
                return mutationMapRef.Count;
            }
        }

        public int GeneIndex
        {
            get;
            set;
        }

        public MappedGeneticStat(MappedGeneticStatDescription statDescription, MutationMap mutationMapRef)
            : base(statDescription)
        {
            mutationRate = statDescription.MutationRate;
            this.mutationMapRef = mutationMapRef;
        }

        public MappedGeneticStat(MappedGeneticStatDescription statDescription, MutationMap mutationMapRef, int duplicateIndex)
            : base(statDescription)
        {
            mutationRate = statDescription.MutationRate;
            this.mutationMapRef = mutationMapRef;
            this.DuplicateIndex = duplicateIndex;
        }

        public int GetMutationMapDistance(int start, int target)
        {
            // The distance is read from the start node's table of genetic distances indexed by
            // target, so both arguments must be valid node indices.
            return mutationMapRef.Nodes[start].GeneticDistances[target];
        }


        public void Mutate(float mutationRateModifier)
        {
            // For example, a rate of 0.1 with a modifier of 2 mutates whenever
            // GameRandom.NextFloat() returns less than 0.2.
            if ((mutationRate * mutationRateModifier) > GameRandom.NextFloat())
            {
                Initialise(mutationMapRef.GetMutationResult(Value));
            }
        }
    }
}
