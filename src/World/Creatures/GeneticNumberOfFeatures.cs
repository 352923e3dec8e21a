/*
 * Holds a single discreet stat in one slot of the shared genetic value collection, counting how
 * many feature genes a creature expresses. The constructor claims one slot and moves the caller's
 * gene counter on. Randomise and Blank set the count through Initialise, and Mutate and Clamp
 * change it in place.
 */
namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// How many of the five feature genes are expressed: one discreet stat, 0 to 4.
    /// </summary>
    public class GeneticNumberOfFeatures : Gene
    {
        DiscreetGeneticStat numberOfFeatures { get { return GetDiscreetStat(0); } set { SetStat(0, value); } }
        public int NumberOfFeatures { get { return numberOfFeatures.Value; } private set { numberOfFeatures.Initialise(value); } }

        public GeneticNumberOfFeatures(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(1, ref currentGene);

            numberOfFeatures = new DiscreetGeneticStat(sData.DiscreetGeneticStatTypes["numberOfFeatures"]);
        }

        public override void Mutate(float mutationRate)
        {
            numberOfFeatures.Mutate(mutationRate);
        }

        public override void Clamp()
        {
            numberOfFeatures.Clamp();
        }

        public override void Randomise()
        {
            // Drawn over the five possible counts, 0 to 4.
            NumberOfFeatures = GameRandom.Next(5);
            base.Randomise();
        }

        public override void Blank()
        {
            // Blank starts with none of the features expressed.
            NumberOfFeatures = 0;
            base.Blank();
        }
    }
}
