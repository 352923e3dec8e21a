using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using SpeciesALRE;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Stores a single creature feature (eyes, ears, nose, etc)
    /// Uses a parent GeneticFeature's GeneticData to determine which drawable feature to use, and then stores the drawable value
    /// </summary>
    public class PheneticFeature : BasalStatContainer
    {
        GeneticFeature gene; // as determined by this.species, this pheneticFeature, gene.ModelType, gene.TextureType, expressionDegradation, genetics
        DrawableFeature drawableFeature; // as determined by gene.ModelType, gene.TextureType, and by using up to two of the basal stats as scalars


        BasalStat energyBaseCost;
        BasalStat modelPrimaryBaseStat;
        BasalStat modelSecondaryBaseStat;
        BasalStat texturePrimaryBaseStat;
        BasalStat textureSecondaryBaseStat;

        /// <summary>
        /// Sum of the model and texture primary stats, for example 0.3 + 0.5 gives 0.8. Stays 0
        /// when the gene has no model.
        /// </summary>
        float primaryBaseStat; // derived from adding the model and texture values together
        float secondaryBaseStat; // derived from adding the model and texture values together

        public GeneticFeature Gene { get { return gene; } }
        public DrawableFeature Drawable { get { return drawableFeature; } }

        public float EnergyBaseCost { get { return energyBaseCost.Value; } }
        public float ModelPrimaryBaseStat { get { return modelPrimaryBaseStat.Value; } }
        public float ModelSecondaryBaseStat { get { return modelSecondaryBaseStat.Value; } }
        public float TexturePrimaryBaseStat { get { return texturePrimaryBaseStat.Value; } }
        public float TextureSecondaryBaseStat { get { return textureSecondaryBaseStat.Value; } }
        public float PrimaryBaseStat { get { return primaryBaseStat; } }
        public float SecondaryBaseStat { get { return secondaryBaseStat; } }

        /// <summary>
        /// Registers the five basal stats for this feature slot in StatCollection under
        /// featureIndex. Every key looked up must exist in sData.BasalStatTypes, or the dictionary
        /// lookup throws.
        /// </summary>
        public PheneticFeature(StatData sData, Dictionary<string, IStat> StatCollection, int featureIndex)
        {
            energyBaseCost = AddNewBasalStat(sData.BasalStatTypes["featureEnergyBaseCost"], StatCollection, featureIndex);
            modelPrimaryBaseStat = AddNewBasalStat(sData.BasalStatTypes["featureModelPrimaryBaseStat"], StatCollection, featureIndex);
            modelSecondaryBaseStat = AddNewBasalStat(sData.BasalStatTypes["featureModelSecondaryBaseStat"], StatCollection, featureIndex);
            texturePrimaryBaseStat = AddNewBasalStat(sData.BasalStatTypes["featureTexturePrimaryBaseStat"], StatCollection, featureIndex);
            textureSecondaryBaseStat = AddNewBasalStat(sData.BasalStatTypes["featureTextureSecondaryBaseStat"], StatCollection, featureIndex);
        }

        /// <summary>
        /// Must run after construction and before the derived stats are read. The gene and drawable
        /// are stored even when ModelType is 0.
        /// </summary>
        public void Initialise(GeneticFeature gene, DrawableFeature drawableFeature)
        {
            this.gene = gene;
            this.drawableFeature = drawableFeature;

            // Model type 0 means no model, so the stats are not initialised and the two sums keep
            // their earlier values.
            if (this.gene.ModelType != 0) // if we have an actual model
            {
                // The model stats are initialised from the imported model and the texture stats
                // from the imported texture before the sums are taken, so both sums use the
                // initialised values.
                modelPrimaryBaseStat.Initialise(this.drawableFeature.ImportedModel);
                modelSecondaryBaseStat.Initialise(this.drawableFeature.ImportedModel);
                texturePrimaryBaseStat.Initialise(this.drawableFeature.ImportedTexture);
                textureSecondaryBaseStat.Initialise(this.drawableFeature.ImportedTexture);

                primaryBaseStat = modelPrimaryBaseStat.Value + texturePrimaryBaseStat.Value;
                secondaryBaseStat = modelSecondaryBaseStat.Value + textureSecondaryBaseStat.Value;
            }
        }
    }
}
