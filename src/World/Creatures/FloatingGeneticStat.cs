namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A float stat carried in the genome. Its description's MutationRate is the largest step a
    /// single mutation takes (in the stat's own unit, e.g. radians for tailCurvature), and Clamp
    /// keeps the value within the description's Minimum and Maximum.
    /// </summary>
    public class FloatingGeneticStat : FloatingStat, IClampableStat, IMutatableStat, IGeneticStat
    {
        private float mutationRate;
        private float minimum;
        private float maximum;

        private int geneIndex;
        public int GeneIndex
        {
            get { return geneIndex; }
            set { geneIndex = value; }
        }

        public FloatingGeneticStat(FloatingGeneticStatDescription statDescription)
            : base(statDescription)
        {
            this.mutationRate = statDescription.MutationRate;
            this.minimum = statDescription.Minimum;
            this.maximum = statDescription.Maximum;
        }

        /// <summary>
        /// Same as the other constructor, but also records DuplicateIndex (the limb or feature
        /// index), which keeps the stat's key unique in a creature's stat dictionary.
        /// </summary>
        public FloatingGeneticStat(FloatingGeneticStatDescription statDescription, int duplicateIndex)
            : this(statDescription)
        {
            this.DuplicateIndex = duplicateIndex;
        }

        /// <summary>
        /// Every call moves the value by a uniform step in [-1, 1) times mutationRate times the
        /// modifier: with a rate of 0.15 and a modifier of 1, at most 0.15 either way. Mutate does
        /// not clamp; Clamp is called afterwards.
        /// </summary>
        public void Mutate(float mutationRateModifier)
        {
            Initialise(this.value + (GameRandom.NextFloat() * 2f - 1f) * mutationRate * mutationRateModifier);
        }

        public void Clamp()
        {
            if (this.value > maximum)
                Initialise(maximum);
            else if (this.value < minimum)
                Initialise(minimum);
        }
    }
}
