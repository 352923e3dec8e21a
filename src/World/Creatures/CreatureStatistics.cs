/*
 * Defines two creature statistics. DiscreetGeneticStat is an integer gene value that a random roll
 * can shift by one step and that can be pulled back into its minimum–maximum range. BooleanStat is
 * a yes/no value whose Value throws until Initialise has been called.
 */
namespace SpeciesALRE.World.Creatures
{
    #region Statistics

    public class DiscreetGeneticStat : DiscreetStat, IClampableStat, IMutatableStat, IGeneticStat
    {
        private float mutationRate;
        private int minumum;
        private int maximum;
        /// <summary>
        /// Not set by either constructor, so it stays 0 until assigned.
        /// </summary>
        private int geneIndex;
        public int GeneIndex
        {
            get { return geneIndex; }
            set { geneIndex = value; }
        }

        public DiscreetGeneticStat( DiscreetGeneticStatDescription statDescription ) : base( statDescription )
        {
            this.mutationRate = statDescription.MutationRate;
            this.maximum = statDescription.Maximum;
            this.minumum = statDescription.Minimum;
        }

        /// <summary>
        /// Same as the other constructor, but also records which duplicate of the stat this is.
        /// </summary>
        public DiscreetGeneticStat( DiscreetGeneticStatDescription statDescription, int duplicateIndex )
            : base( statDescription )
        {
            this.mutationRate = statDescription.MutationRate;
            this.maximum = statDescription.Maximum;
            this.minumum = statDescription.Minimum;

            this.DuplicateIndex = duplicateIndex;
        }

        public void Mutate( float mutationRateModifier )
        {
            // NextFloat is in [0,1), so the chance is rate times modifier. For example 0.1 × 2
            // gives 20%. Next(3) - 1 is -1, 0 or +1 with equal odds, so a passing roll leaves the
            // value unchanged a third of the time.
            if ( this.mutationRate * mutationRateModifier > GameRandom.NextFloat() )
                Initialise( this.Value + ( GameRandom.Next( 3 ) - 1 ) );
        }

        /// <summary>
        /// Mutate does not clamp, so call Clamp after mutating to bring the value back into range.
        /// </summary>
        public void Clamp()
        {
            if ( this.Value > this.maximum )
                this.Initialise( this.maximum );
            else
                if ( this.Value < this.minumum )
                    this.Initialise( this.minumum );
        }
    }

    public class BooleanStat : IStat
    {
        private StatDescription statDescription;

        private bool value;
        public string valueDescription = ""; //optional

        /// <summary>
        /// Guards only the Value getter; the other getters read the field directly.
        /// </summary>
        private bool beenInitialised = false;

        public string Name { get { return this.statDescription.Name; } }
        public string PrintableName { get { return this.statDescription.PrintableName; } }
        public string Description { get { return this.statDescription.Description; } }

        public bool Value
        {
            get
            {
                if ( this.beenInitialised )
                    return this.value;
                else
                    throw new StatNotInitialisedException( "This stat has not been initialised." );
            }
        }
        /// <summary>
        /// Returns 0 before Initialise instead of throwing.
        /// </summary>
        public float FloatValue { get { return this.value ? 1 : 0; } }
        public string ValueDescription { get { return this.valueDescription; } }

        private int duplicateIndex;

        public int DuplicateIndex
        {
            get { return this.duplicateIndex; }
            private set { this.duplicateIndex = value; }
        }

        private float statMultiplier;

        public float StatMultiplier
        {
            get { return this.statMultiplier; }
            set { this.statMultiplier = value; }
        }

        public BooleanStat( StatDescription statDescription )
        {
            this.statDescription = statDescription;
            this.value = false;
            this.StatMultiplier = statDescription.Multiplier;

            this.beenInitialised = false;
        }

        public virtual void Initialise( bool value )
        {
            this.value = value;

            this.beenInitialised = true;
        }

        /// <summary>
        /// Rounding and multiplier arguments are ignored; the result is always 0 or 1.
        /// </summary>
        public float GetValue( int roundingDecimals )
        {
            return this.value ? 1 : 0;
        }
        public float GetValue( int roundingDecimals, float multiplier )
        {
            return this.value ? 1 : 0;
        }

        public string GetNameAndValue( int roundingDecimals )
        {
            // Before Initialise this prints "No", since the field starts false.
            return this.PrintableName + ": " + ( this.value ? "Yes" : "No" );
        }

        public string GetNameAndValue( int roundingDecimals, float multiplier )
        {
            return this.PrintableName + ": " + ( this.value ? "Yes" : "No" );
        }
    }
    #endregion
}
