namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// One limb pair: seven stats in the order of the older GeneticLimb_d block (type, size,
    /// tricep, bicep, tip type, tip scale, then step size). Type 0 is no limb and tip type 0 no
    /// tip. Every stat carries the limb index as its DuplicateIndex, so the three limbs' stats
    /// get distinct keys.
    /// </summary>
    public class GeneticLimb : Gene
    {
        MappedGeneticStat type { get { return GetMappedStat(0); } set { SetStat(0, value); } }
        /// <summary>
        /// Index into CreatureData.importedLimbs.
        /// </summary>
        public int Type { get { return type.Value; } private set { type.Initialise(value); } }

        FloatingGeneticStat size { get { return GetFloatingStat(1); } set { SetStat(1, value); } }
        public float Size { get { return size.Value; } private set { size.Initialise(value); } }

        FloatingGeneticStat tricep { get { return GetFloatingStat(2); } set { SetStat(2, value); } }
        public float Tricep { get { return tricep.Value; } private set { tricep.Initialise(value); } }

        FloatingGeneticStat bicep { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        public float Bicep { get { return bicep.Value; } private set { bicep.Initialise(value); } }

        MappedGeneticStat tipType { get { return GetMappedStat(4); } set { SetStat(4, value); } }
        /// <summary>
        /// Index into CreatureData.importedLimbTips.
        /// </summary>
        public int TipType { get { return tipType.Value; } private set { tipType.Initialise(value); } }

        FloatingGeneticStat tipScale { get { return GetFloatingStat(5); } set { SetStat(5, value); } }
        public float TipScale { get { return tipScale.Value; } private set { tipScale.Initialise(value); } }

        /// <summary>
        /// The tip scale as the speed formulas weigh it. No stat of its own: the same as TipScale.
        /// </summary>
        public float TipScaleModifier { get { return TipScale; } }

        FloatingGeneticStat stepSize { get { return GetFloatingStat(6); } set { SetStat(6, value); } }
        /// <summary>
        /// Run step as a fraction of the limb's maximum step (0.4 to 1).
        /// </summary>
        public float StepSize { get { return stepSize.Value; } private set { stepSize.Initialise(value); } }

        public GeneticLimb(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene, int limbIndex)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(7, ref currentGene);

            type = new MappedGeneticStat(sData.MappedGeneticStatTypes["limbType"], cData.limbMutationMap, limbIndex);
            size = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["limbSize"], limbIndex);
            tricep = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["limbTricep"], limbIndex);
            bicep = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["limbBicep"], limbIndex);
            tipType = new MappedGeneticStat(sData.MappedGeneticStatTypes["limbTipType"], cData.limbTipMutationMap, limbIndex);
            tipScale = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["limbTipScale"], limbIndex);
            stepSize = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["limbStepSize"], limbIndex);
        }

        public override void Mutate(float mutationRate)
        {
            type.Mutate(mutationRate);
            size.Mutate(mutationRate);
            tricep.Mutate(mutationRate);
            bicep.Mutate(mutationRate);
            tipType.Mutate(mutationRate);
            tipScale.Mutate(mutationRate);
            stepSize.Mutate(mutationRate);
        }

        /// <summary>
        /// The mapped type and tip type always stay on their maps, so only the sizes are clamped.
        /// </summary>
        public override void Clamp()
        {
            size.Clamp();
            tricep.Clamp();
            bicep.Clamp();
            tipScale.Clamp();
            stepSize.Clamp();
        }

        public override void Randomise()
        {
            Type = GameRandom.Next(type.AssetCount);
            TipType = GameRandom.Next(tipType.AssetCount);
            // Size and tip scale 0.5 to 1.5, muscles 0.2 to 1, step 0.4 to 1.
            Size = GameRandom.NextFloat() + 0.5f;
            Tricep = GameRandom.NextFloat() * 0.8f + 0.2f;
            Bicep = GameRandom.NextFloat() * 0.8f + 0.2f;
            TipScale = GameRandom.NextFloat() + 0.5f;
            StepSize = GameRandom.NextFloat() * 0.6f + 0.4f;
            base.Randomise();
        }

        /// <summary>
        /// No limb and no tip; the sizes are kept at usable values for when a type is chosen.
        /// </summary>
        public override void Blank()
        {
            Type = 0;
            TipType = 0;
            Size = 1f;
            Tricep = 0.5f;
            Bicep = 0.5f;
            TipScale = 1f;
            StepSize = 0.7f;
            base.Blank();
        }
    }
}
