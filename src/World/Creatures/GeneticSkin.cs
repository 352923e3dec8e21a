/*
 * Holds a creature's skin genes as eight stats in consecutive slots of the shared genetic value
 * collection: six floating colour channels and two mapped choices of covering and pattern. The
 * constructor claims the eight slots and builds the stats, and the mapped ones take their mutation
 * maps from CreatureData. The public setters initialise the stat already in a slot, so Randomise
 * and Blank depend on the constructor having filled every slot first.
 */
namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Body covering and colours: eight stats. Slots 0 to 2 are the primary hue, lightness and
    /// saturation (Species reads genetic values 1 to 3 as the species colour, this gene starting
    /// at 1), 3 to 5 the secondary ones, 6 the covering type and 7 the colour pattern. Hues are
    /// 0 to 1 here; BodyCovering scales them to degrees.
    /// </summary>
    public class GeneticSkin : Gene
    {
        FloatingGeneticStat primaryColour_Hue { get { return GetFloatingStat(0); } set { SetStat(0, value); } }
        public float PrimaryColour_Hue { get { return primaryColour_Hue.Value; } private set { primaryColour_Hue.Initialise(value); } }

        FloatingGeneticStat primaryColour_Lum { get { return GetFloatingStat(1); } set { SetStat(1, value); } }
        public float PrimaryColour_Lum { get { return primaryColour_Lum.Value; } private set { primaryColour_Lum.Initialise(value); } }

        FloatingGeneticStat primaryColour_Sat { get { return GetFloatingStat(2); } set { SetStat(2, value); } }
        public float PrimaryColour_Sat { get { return primaryColour_Sat.Value; } private set { primaryColour_Sat.Initialise(value); } }

        FloatingGeneticStat secondaryColour_Hue { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        public float SecondaryColour_Hue { get { return secondaryColour_Hue.Value; } private set { secondaryColour_Hue.Initialise(value); } }

        FloatingGeneticStat secondaryColour_Lum { get { return GetFloatingStat(4); } set { SetStat(4, value); } }
        public float SecondaryColour_Lum { get { return secondaryColour_Lum.Value; } private set { secondaryColour_Lum.Initialise(value); } }

        FloatingGeneticStat secondaryColour_Sat { get { return GetFloatingStat(5); } set { SetStat(5, value); } }
        public float SecondaryColour_Sat { get { return secondaryColour_Sat.Value; } private set { secondaryColour_Sat.Initialise(value); } }

        MappedGeneticStat bodyCovering_Type { get { return GetMappedStat(6); } set { SetStat(6, value); } }
        /// <summary>
        /// Index into CreatureData.importedBodyCovers.
        /// </summary>
        public int BodyCovering_Type { get { return bodyCovering_Type.Value; } private set { bodyCovering_Type.Initialise(value); } }

        MappedGeneticStat bodyCovering_ColourPattern { get { return GetMappedStat(7); } set { SetStat(7, value); } }
        /// <summary>
        /// Index into CreatureData.importedColourTextures.
        /// </summary>
        public int BodyCovering_ColourPattern { get { return bodyCovering_ColourPattern.Value; } private set { bodyCovering_ColourPattern.Initialise(value); } }

        public GeneticSkin(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;

            // Records the start slot, then passes 8 with the counter by reference so that the next
            // gene's slots begin after these.
            SetStartIndex(currentGene);
            SetLengthAndAppendCurrentGene(8, ref currentGene);

            // Each key must exist in the matching stat table of sData.
            primaryColour_Hue = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["primaryColour_Hue"]);
            primaryColour_Lum = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["primaryColour_Lum"]);
            primaryColour_Sat = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["primaryColour_Sat"]);
            secondaryColour_Hue = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["secondaryColour_Hue"]);
            secondaryColour_Lum = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["secondaryColour_Lum"]);
            secondaryColour_Sat = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["secondaryColour_Sat"]);
            // The mapped stats receive CreatureData's body cover and colour pattern mutation maps;
            // their data keys "skinType" and "skinColourPattern" differ from the field names.
            bodyCovering_Type = new MappedGeneticStat(sData.MappedGeneticStatTypes["skinType"], cData.bodyCoverMutationMap);
            bodyCovering_ColourPattern = new MappedGeneticStat(sData.MappedGeneticStatTypes["skinColourPattern"], cData.colourPatternMutationMap);
        }

        public override void Mutate(float mutationRate)
        {
            // Every stat, the colours and both mapped choices, is mutated at the same rate;
            // clamping is a separate call.
            primaryColour_Hue.Mutate(mutationRate);
            primaryColour_Lum.Mutate(mutationRate);
            primaryColour_Sat.Mutate(mutationRate);
            secondaryColour_Hue.Mutate(mutationRate);
            secondaryColour_Lum.Mutate(mutationRate);
            secondaryColour_Sat.Mutate(mutationRate);
            bodyCovering_Type.Mutate(mutationRate);
            bodyCovering_ColourPattern.Mutate(mutationRate);
        }

        /// <summary>
        /// The mapped type and pattern always stay on their map, so only the colours are clamped.
        /// </summary>
        public override void Clamp()
        {
            primaryColour_Hue.Clamp();
            primaryColour_Lum.Clamp();
            primaryColour_Sat.Clamp();
            secondaryColour_Hue.Clamp();
            secondaryColour_Lum.Clamp();
            secondaryColour_Sat.Clamp();
        }

        public override void Randomise()
        {
            // Hue and saturation use the full 0 to 1 range; only lightness is narrowed.
            PrimaryColour_Hue = GameRandom.NextFloat();
            // Lightness 0.2 to 0.8 keeps new creatures away from black and white.
            PrimaryColour_Lum = GameRandom.NextFloat() * 0.6f + 0.2f;
            PrimaryColour_Sat = GameRandom.NextFloat();
            SecondaryColour_Hue = GameRandom.NextFloat();
            // The secondary colour is drawn independently of the primary, with the same ranges.
            SecondaryColour_Lum = GameRandom.NextFloat() * 0.6f + 0.2f;
            SecondaryColour_Sat = GameRandom.NextFloat();
            // Drawn over the count of assets the mapped stat holds, so any covering or pattern can
            // appear.
            BodyCovering_Type = GameRandom.Next(bodyCovering_Type.AssetCount);
            BodyCovering_ColourPattern = GameRandom.Next(bodyCovering_ColourPattern.AssetCount);
            base.Randomise();
        }

        public override void Blank()
        {
            // Blank gives a fixed colouring: a primary at mid lightness and saturation, and a
            // darker secondary at lightness 0.3 with a different hue.
            PrimaryColour_Hue = 0.3f;
            PrimaryColour_Lum = 0.5f;
            PrimaryColour_Sat = 0.5f;
            SecondaryColour_Hue = 0.1f;
            SecondaryColour_Lum = 0.3f;
            SecondaryColour_Sat = 0.5f;
            // Index 0 of each map is the first imported covering and the first imported pattern.
            BodyCovering_Type = 0;
            BodyCovering_ColourPattern = 0;
            // base.Blank runs after the stats are set, in the same order as in Randomise.
            base.Blank();
        }
    }
}
