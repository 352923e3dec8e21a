namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Overall scale of the creature: one stat.
    /// </summary>
    public class GeneticSize : Gene
    {
        FloatingGeneticStat size { get { return GetFloatingStat(0); } set { SetStat(0, value); } }
        /// <summary>
        /// Overall scale modifier for the whole creature; 1 is the reference size.
        /// </summary>
        public float Size { get { return size.Value; } private set { size.Initialise(value); } }

        public GeneticSize(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(1, ref currentGene);

            size = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["size"]);
        }

        public override void Mutate(float mutationRate)
        {
            size.Mutate(mutationRate);
        }

        /// <summary>
        /// A rare large jump in size: an ordinary mutation five times as strong (with the size
        /// rate of 0.15, up to 0.75 either way). Clamp is called afterwards.
        /// </summary>
        public void MutateHeavily(float mutationRate)
        {
            size.Mutate(mutationRate * 5f);
        }

        public override void Clamp()
        {
            size.Clamp();
        }

        public override void Randomise()
        {
            // 0.5 to 1.5.
            Size = GameRandom.NextFloat() + 0.5f;
            base.Randomise();
        }

        public override void Blank()
        {
            Size = 1f;
            base.Blank();
        }
    }
}
