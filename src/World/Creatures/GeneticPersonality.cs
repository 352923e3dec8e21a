/*
 * Holds eight personality traits as floating genetic stats in the base gene's slots 0 to 7, each
 * exposed as a float. The constructor creates the stats from named stat types and claims gene
 * positions starting at currentGene. Mutate and Clamp pass straight through to each stat, while
 * Randomise and Blank set the values and then run the base versions.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Floating point genetic personality traits
    /// More specific genes are currently not required
    /// </summary>
    public class GeneticPersonality : Gene
    {
        /// <summary>
        /// Each trait pairs a slot accessor with a float property. Reading returns the stat's
        /// Value, and the private setter calls Initialise on the stat already in the slot, so it
        /// works only after the constructor has filled that slot. Slot numbers must stay distinct
        /// and within the eight claimed.
        /// </summary>
        FloatingGeneticStat gluttony { get { return GetFloatingStat(0); } set { SetStat(0, value); } }
        public float Gluttony
        {
            get { return gluttony.Value; }
            private set
            {
                gluttony.Initialise(value);
            }
        }

        FloatingGeneticStat sloth { get { return GetFloatingStat(1); } set { SetStat(1, value); } }
        public float Sloth
        {
            get { return sloth.Value; }
            private set
            {
                sloth.Initialise(value);
            }
        }

        FloatingGeneticStat wrath { get { return GetFloatingStat(2); } set { SetStat(2, value); } }
        public float Wrath
        {
            get { return wrath.Value; }
            private set
            {
                wrath.Initialise(value);
            }
        }

        FloatingGeneticStat cowardice { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        public float Cowardice
        {
            get { return cowardice.Value; }
            private set
            {
                cowardice.Initialise(value);
            }
        }

        FloatingGeneticStat amorousness { get { return GetFloatingStat(4); } set { SetStat(4, value); } }
        public float Amorousness
        {
            get { return amorousness.Value; }
            private set
            {
                amorousness.Initialise(value);
            }
        }

        FloatingGeneticStat sensitivity { get { return GetFloatingStat(5); } set { SetStat(5, value); } }
        public float Sensitivity
        {
            get { return sensitivity.Value; }
            private set
            {
                sensitivity.Initialise(value);
            }
        }

        FloatingGeneticStat empathy { get { return GetFloatingStat(6); } set { SetStat(6, value); } }
        public float Empathy
        {
            get { return empathy.Value; }
            private set
            {
                empathy.Initialise(value);
            }
        }

        FloatingGeneticStat motivation { get { return GetFloatingStat(7); } set { SetStat(7, value); } }
        public float Motivation
        {
            get { return motivation.Value; }
            private set
            {
                motivation.Initialise(value);
            }
        }

        public GeneticPersonality(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            // SetStartIndex takes currentGene before the length call, which receives it by
            // reference, so its value afterward is whatever that call leaves. The length 8 matches
            // the eight slots filled below.
            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(8, ref currentGene);

            // Each lookup key has to exist in sData.FloatingGeneticStatTypes; the names match the
            // trait properties.
            gluttony = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["gluttony"]);
            sloth = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["sloth"]);
            wrath = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["wrath"]);
            cowardice = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["cowardice"]);
            amorousness = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["amorousness"]);
            sensitivity = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["sensitivity"]);
            empathy = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["empathy"]);
            motivation = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["motivation"]);
        }

        /// <summary>
        /// Each trait is given the same rate. None is clamped here; that is left to Clamp.
        /// </summary>
        public override void Mutate(float mutationRate)
        {
            gluttony.Mutate(mutationRate);
            sloth.Mutate(mutationRate);
            wrath.Mutate(mutationRate);
            cowardice.Mutate(mutationRate);

            amorousness.Mutate(mutationRate);
            sensitivity.Mutate(mutationRate);
            empathy.Mutate(mutationRate);

            motivation.Mutate(mutationRate);
        }
        public override void Clamp()
        {
            gluttony.Clamp();
            sloth.Clamp();
            wrath.Clamp();
            cowardice.Clamp();
            amorousness.Clamp();
            sensitivity.Clamp();
            empathy.Clamp();
            motivation.Clamp();
        }

        /// <summary>
        /// NextFloat() * 0.5 + 0.25 maps 0 to 0.25 and 1 to 0.75, putting starting traits in the
        /// middle half of that range; a draw of 0.4 gives 0.45. Values are set before
        /// base.Randomise runs.
        /// </summary>
        public override void Randomise()
        {
            Gluttony = GameRandom.NextFloat() * 0.5f + 0.25f;
            Sloth = GameRandom.NextFloat() * 0.5f + 0.25f;
            Wrath = GameRandom.NextFloat() * 0.5f + 0.25f;
            Cowardice = GameRandom.NextFloat() * 0.5f + 0.25f;
            Amorousness = GameRandom.NextFloat() * 0.5f + 0.25f;
            Sensitivity = GameRandom.NextFloat() * 0.5f + 0.25f;
            Empathy = GameRandom.NextFloat() * 0.5f + 0.25f;

            Motivation = GameRandom.NextFloat() * 0.5f + 0.25f;

            base.Randomise();
        }

        /// <summary>
        /// Neutral 0.5 for every trait except Motivation, which starts at 0; base.Blank runs after.
        /// </summary>
        public override void Blank()
        {
            Gluttony = 0.5f;
            Sloth = 0.5f;
            Wrath = 0.5f;
            Cowardice = 0.5f;
            Amorousness = 0.5f;
            Sensitivity = 0.5f;
            Empathy = 0.5f;
            Motivation = 0;

            base.Blank();
        }
    }
}
