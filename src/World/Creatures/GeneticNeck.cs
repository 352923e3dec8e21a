/*
 * Holds the neck's genes as five stats in consecutive slots of a shared genetic value collection,
 * starting at the index the constructor is given. The private properties read and store each stat
 * by its slot number through the Gene base class. The public properties expose the stat values
 * and, through their private setters, call Initialise on the stored stats. Randomise and Blank
 * fill every slot with starting values, while Mutate and Clamp change the stats in place.
 */
namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// The neck: five stats, whether there is one, its length, thickness, slope (degrees) and
    /// rotation (radians, the head's default turn).
    /// </summary>
    public class GeneticNeck : Gene
    {
        BooleanGeneticStat hasNeck { get { return GetBooleanStat(0); } set { SetStat(0, value); } }
        public bool HasNeck { get { return hasNeck.Value; } private set { hasNeck.Initialise(value); } }

        FloatingGeneticStat neckLength { get { return GetFloatingStat(1); } set { SetStat(1, value); } }
        public float NeckLength { get { return neckLength.Value; } private set { neckLength.Initialise(value); } }

        FloatingGeneticStat neckThickness { get { return GetFloatingStat(2); } set { SetStat(2, value); } }
        public float NeckThickness { get { return neckThickness.Value; } private set { neckThickness.Initialise(value); } }

        FloatingGeneticStat neckHeight { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        /// <summary>
        /// Slope of the neck in degrees.
        /// </summary>
        public float NeckHeight { get { return neckHeight.Value; } private set { neckHeight.Initialise(value); } }

        FloatingGeneticStat neckRotation { get { return GetFloatingStat(4); } set { SetStat(4, value); } }
        public float NeckRotation { get { return neckRotation.Value; } private set { neckRotation.Initialise(value); } }

        public GeneticNeck(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            // Records where this gene's slots begin, then passes 5, the number of stats below,
            // with currentGene by reference so the caller's counter can move past them to the next
            // gene.
            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(5, ref currentGene);

            // Each slot must be filled here before any public setter runs, because those setters
            // call Initialise on the stat already stored in the slot.
            hasNeck = new BooleanGeneticStat(sData.BooleanGeneticStatTypes["hasNeck"]);
            neckLength = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["neckLength"]);
            neckThickness = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["neckThickness"]);
            neckHeight = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["neckHeight"]);
            neckRotation = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["neckRotation"]);
        }

        public override void Mutate(float mutationRate)
        {
            hasNeck.Mutate(mutationRate);
            neckLength.Mutate(mutationRate);
            neckThickness.Mutate(mutationRate);
            neckHeight.Mutate(mutationRate);
            neckRotation.Mutate(mutationRate);
        }

        public override void Clamp()
        {
            // hasNeck is left out; only the four floating stats are clamped.
            neckLength.Clamp();
            neckThickness.Clamp();
            neckHeight.Clamp();
            neckRotation.Clamp();
        }

        public override void Randomise()
        {
            // An even chance of a neck either way.
            HasNeck = GameRandom.NextDouble() > 0.5;
            // Length 0.2 to 1.2, thickness 0.2 to 1, slope -30 to 60 degrees, rotation -0.5 to 0.5.
            NeckLength = GameRandom.NextFloat() + 0.2f;
            NeckThickness = GameRandom.NextFloat() * 0.8f + 0.2f;
            // For example, a draw of 0.5 gives 0.5 * 90 - 30 = 15 degrees.
            NeckHeight = GameRandom.NextFloat() * 90f - 30f;
            NeckRotation = GameRandom.NextFloat() - 0.5f;
            base.Randomise();
        }

        public override void Blank()
        {
            HasNeck = false;
            // Without a neck the other four stats still hold these values, and Mutate changes them
            // as well as hasNeck.
            NeckLength = 0.5f;
            NeckThickness = 0.5f;
            NeckHeight = 0f;
            NeckRotation = 0f;
            base.Blank();
        }
    }
}
