/*
 * A feature gene holds four slots: mapped model type at 0, mapped texture type at 1, discreet
 * location at 2 and floating scale at 3. The private properties replace the stat object in a slot,
 * while the public setters reinitialise the existing object, so the constructor must create every
 * stat first. Mutate either gives a model-0 feature a random category's first model and texture or
 * mutates each stat, then keeps the model inside its category's range. Randomise and Blank fill
 * all four values directly.
 */
namespace SpeciesALRE.World.Creatures
{
    public class GeneticFeature : Gene
    {
        /// <summary>
        /// Assigning here puts a new stat in the collection; ModelType's setter changes the value
        /// of the stat already there.
        /// </summary>
        MappedGeneticStat modelType { get { return GetMappedStat(0); } set { SetStat(0, value); } }
        public int ModelType
        {
            get
            {
                return modelType.Value;
            }
            private set
            {
                modelType.Initialise(value);
            }
        }

        MappedGeneticStat textureType { get { return GetMappedStat(1); } set { SetStat(1, value); } }
        public int TextureType
        {
            get
            {
                return textureType.Value;
            }
            private set
            {
                textureType.Initialise(value);
            }
        }

        DiscreetGeneticStat location { get { return GetDiscreetStat(2); } set { SetStat(2, value); } }
        public int Location
        {
            get { return location.Value; }
            private set { location.Initialise(value); }
        }

        FloatingGeneticStat scale { get { return GetFloatingStat(3); } set { SetStat(3, value); } }
        public float Scale
        {
            get { return scale.Value; }
            private set { scale.Initialise(value); }
        }

        public GeneticFeature(GeneticStatCollection GeneticValues, CreatureData cData, StatData sData, ref int currentGene, int featureIndex)
        {
            geneticValuesReference = GeneticValues;
            this.cData = cData;
            // First, label where the individual genetic values should go in the collection
            SetStartIndex(currentGene);
            // This must run before the stat assignments below, because SetStat adds the start
            // index set here.
            SetLengthAndAppendCurrentGene(4, ref currentGene);
            // Then do the actual setting
            modelType = new MappedGeneticStat(sData.MappedGeneticStatTypes["featureModelType"], cData.featureMutationMap, featureIndex);
            textureType = new MappedGeneticStat(sData.MappedGeneticStatTypes["featureTextureType"], cData.featureTextureMutationMap, featureIndex);
            scale = new FloatingGeneticStat(sData.FloatingGeneticStatTypes["featureScale"], featureIndex);
            location = new DiscreetGeneticStat(sData.DiscreetGeneticStatTypes["featureLocation"], featureIndex);
        }

        public override void Mutate(float mutationRate)
        {
            // Features have very strong mutation. The consequent disruptiveness means that most mutations will be lethal,
            // but this gives more drastic physical changes which might help some creatures escape evolutionary dead ends.
            if (ModelType == 0)
            {
                // Model 0 is replaced by the first model and first texture of a random category
                // rather than being mutated.
                int category = GetRandomFeatureCategory();
                modelType.Initialise(cData.featureCategoryStartIndices[category]);
                textureType.Initialise(cData.featureCategoryTextureStartIndices[category]);
            }
            else
            {
                int oldModel = ModelType;
                modelType.Mutate(mutationRate);
                textureType.Mutate(mutationRate);
                scale.Mutate(mutationRate);
                // Half the time location shifts by -10, 0 or +10, otherwise by -1, 0 or +1.
                if (GameRandom.Next(2) == 0)
                    location.Initialise(location.Value + (int)((GameRandom.Next(3) - 1) * 10f));
                else
                    location.Initialise(location.Value + (GameRandom.Next(3) - 1));

                // A changed model may leave its category: that category is looked up from the new
                // model's imported "category" variable. For example, if it starts at 20 with 5
                // models, 20 to 24 are kept and anything else becomes 20. Texture is not adjusted.
                if (oldModel != ModelType)
                {
                    int newMainCategory = cData.featureCategories[cData.importedFeatures[ModelType].Variables["category"]];
                    if (ModelType < cData.featureCategoryStartIndices[newMainCategory] || ModelType >= cData.featureCategoryStartIndices[newMainCategory] + cData.featureCategoryCounts[newMainCategory])
                        ModelType = cData.featureCategoryStartIndices[newMainCategory];
                }
            }
            // Location is clamped after both branches; scale is not clamped here.
            location.Clamp();
            base.Mutate(mutationRate);
        }

        static int GetRandomFeatureCategory()
        {
            // Next(5) gives 0 to 4, so cat is -1 to 3; flooring at 1 makes category 1 three times
            // as likely as 2 or 3.
            int cat = GameRandom.Next(5) - 1;
            if (cat < 1) cat = 1;
            return cat;
        }

        public override void Clamp()
        {
            scale.Clamp();
            base.Clamp();
        }

        public override void Randomise()
        {
            // Next(6) - 2 spans -2 to 3; flooring at 1 gives category 1 four chances in six and
            // categories 2 and 3 one each.
            int cat = GameRandom.Next(6) - 2;
            if (cat < 1) cat = 1;
            // Model and texture are picked uniformly within the chosen category's ranges.
            ModelType = cData.featureCategoryStartIndices[cat] + GameRandom.Next(cData.featureCategoryCounts[cat]);
            TextureType = cData.featureCategoryTextureStartIndices[cat] + GameRandom.Next(cData.featureCategoryTextureCounts[cat]);
            float rootVal = (float)GameRandom.NextDouble();
            // Squaring a value in [0, 1) skews scale toward small sizes in [0.1, 1.1): r = 0.5
            // gives 0.35.
            Scale = rootVal * rootVal + 0.1f;
            Location = GameRandom.Next(Head.NumberOfFeatureLocations);
            base.Randomise();
        }

        public override void Blank()
        {
            // Model 0 is the case that Mutate's first branch replaces with a real category model.
            ModelType = 0;
            TextureType = 1;
            Scale = 0.4f;
            Location = 25;
            base.Blank();
        }
    }
}
