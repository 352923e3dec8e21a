/*
 * A true/false creature stat that can flip during mutation. It takes its mutation rate from its
 * description, keeps a settable gene index, and on each Mutate call inverts its value when
 * mutationRate times the modifier exceeds a GameRandom.NextFloat draw.
 */
using SpeciesALRE;

namespace SpeciesALRE.World.Creatures
{
    public class BooleanGeneticStat : BooleanStat, IMutatableStat, IGeneticStat
    {
        private float mutationRate;
        private int geneIndex;

        public int GeneIndex
        {
            get { return geneIndex; }
            set { geneIndex = value; }
        }

        public BooleanGeneticStat(BooleanGeneticStatDescription statDescription)
            : base(statDescription)
        {
            this.mutationRate = statDescription.MutationRate;
        }

        public void Mutate(float mutationRateModifier)
        {
            if (mutationRate * mutationRateModifier > GameRandom.NextFloat())
                Initialise(!this.Value);
        }
    }
}
