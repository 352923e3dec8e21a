/*
 * Holds the torso's seven genes in consecutive slots of the shared genetic value collection: three
 * body sections as height and width pairs, then a pitch. The constructor claims the slots and
 * fills each one with a floating stat built from sData. The public setters initialise those stored
 * stats, so they work only after construction. Randomise draws a varied body and Blank gives an
 * even, level one, while Mutate and Clamp act on all seven stats in place.
 */
namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Torso shape: seven stats, the height and width of the chest, stomach and hip in that
    /// order, then the torso's pitch in degrees.
    /// </summary>
    public class GeneticTorso : Gene
    {
        FloatingGeneticStat chestHeight { get { return GetFloatingStat(0); } set { SetStat(0, value); } }
        public float ChestHeight { get { return chestHeight.Value; } private set { chestHeight.Initialise(value); } }

        FloatingGeneticStat chestWidth { get { return GetFloatingStat(1); } set { SetStat(1, value); } }
        public float ChestWidth { get { return chestWidth.Value; } private set { chestWidth.Initialise(value); } }

        FloatingGeneticStat stomachHeight { get { return GetFloatingStat(2); } set { SetStat(2, value); } }
        public float StomachHeight { get { return stomachHeight.Value; } private set { stomachHeight.Initialise(value); } }

        FloatingGeneticStat stomachWidth { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        public float StomachWidth { get { return stomachWidth.Value; } private set { stomachWidth.Initialise(value); } }

        FloatingGeneticStat hipHeight { get { return GetFloatingStat(4); } set { SetStat(4, value); } }
        public float HipHeight { get { return hipHeight.Value; } private set { hipHeight.Initialise(value); } }

        FloatingGeneticStat hipWidth { get { return GetFloatingStat(5); } set { SetStat(5, value); } }
        public float HipWidth { get { return hipWidth.Value; } private set { hipWidth.Initialise(value); } }

        FloatingGeneticStat torsoRotation { get { return GetFloatingStat(6); } set { SetStat(6, value); } }
        /// <summary>
        /// Pitch of the torso in degrees against the ground (Torso.Rotation): 0 is level, and
        /// bipedialAmount grows with it.
        /// </summary>
        public float TorsoRotation { get { return torsoRotation.Value; } private set { torsoRotation.Initialise(value); } }

        public GeneticTorso(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            SetStartIndex(currentGene);
            // Passes the seven stats and the counter by reference, so the following gene's slots
            // start after this one.
            SetLengthAndAppendCurrentGene(7, ref currentGene);

            // Each stat is built from its named entry in sData's floating stat types; the
            // properties above reach it by slot number, not by this key.
            chestHeight = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["chestHeight"]);
            chestWidth = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["chestWidth"]);
            stomachHeight = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["stomachHeight"]);
            stomachWidth = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["stomachWidth"]);
            hipHeight = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["hipHeight"]);
            hipWidth = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["hipWidth"]);
            torsoRotation = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["torsoRotation"]);
        }

        public override void Mutate(float mutationRate)
        {
            // All sections and the pitch mutate at the same rate; nothing keeps the sections in
            // proportion to each other.
            chestHeight.Mutate(mutationRate);
            chestWidth.Mutate(mutationRate);
            stomachHeight.Mutate(mutationRate);
            stomachWidth.Mutate(mutationRate);
            hipHeight.Mutate(mutationRate);
            hipWidth.Mutate(mutationRate);
            torsoRotation.Mutate(mutationRate);
        }

        public override void Clamp()
        {
            // Every stat here is a floating stat, and all seven are clamped.
            chestHeight.Clamp();
            chestWidth.Clamp();
            stomachHeight.Clamp();
            stomachWidth.Clamp();
            hipHeight.Clamp();
            hipWidth.Clamp();
            torsoRotation.Clamp();
        }

        public override void Randomise()
        {
            // Each section 0.5 to 1.5.
            ChestHeight = GameRandom.NextFloat() + 0.5f;
            // Each height and width is drawn separately, so a chest 1.4 tall can sit above hips
            // 0.6 wide.
            ChestWidth = GameRandom.NextFloat() + 0.5f;
            StomachHeight = GameRandom.NextFloat() + 0.5f;
            StomachWidth = GameRandom.NextFloat() + 0.5f;
            HipHeight = GameRandom.NextFloat() + 0.5f;
            HipWidth = GameRandom.NextFloat() + 0.5f;
            // -10 to 50 degrees: mostly near level, some leaning up towards bipedal.
            TorsoRotation = GameRandom.NextFloat() * 60f - 10f;
            base.Randomise();
        }

        public override void Blank()
        {
            // Every section is set to 1, the middle of the random range, and the torso is level.
            ChestHeight = 1f;
            ChestWidth = 1f;
            StomachHeight = 1f;
            StomachWidth = 1f;
            HipHeight = 1f;
            HipWidth = 1f;
            TorsoRotation = 0f;
            // base.Blank runs last, after all seven stats hold their values.
            base.Blank();
        }
    }
}
