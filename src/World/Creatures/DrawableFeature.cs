using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Drawables;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// One facial feature as drawn: the model and texture its gene chose, its category (1 eyes, 2
    /// ears, 3 weapon, 4 sonar, 5 fimbriae, 6 healing, 7 decor) and where on the head it sits. Its
    /// Normal faces out of the head's right side (X) or front (-Z); a mirrored copy sits on the
    /// left.
    /// </summary>
    public class DrawableFeature
    {
        ImportedAsset importedModel;
        public ImportedAsset ImportedModel { get { return importedModel; } }
        ImportedAsset importedTexture;
        public ImportedAsset ImportedTexture { get { return importedTexture; } }

        public int category;
        public Vector3 Normal = Vector3.Forward;
        public float Scale;
        /// <summary>
        /// False for a feature slot beyond the genome's number of features or with model type 0.
        /// </summary>
        public bool expressed;

        StaticBodyModel model;
        Texture2D texture;

        public void Initialise(CreatureData cData, GeneticFeature gene)
        {
            importedModel = cData.importedFeatures[gene.ModelType];
            importedTexture = cData.importedFeatureTextures[gene.TextureType];
            category = cData.featureCategories[importedModel.Variables["category"]];
            Normal = Head.FeatureNormal(gene.Location);
            Scale = gene.Scale;
            model = (StaticBodyModel)importedModel.asset;
            texture = (Texture2D)importedTexture.asset;
            expressed = gene.ModelType != 0;
        }

        /// <summary>
        /// For a slot the genome does not use.
        /// </summary>
        public void Clear()
        {
            expressed = false;
            category = 0;
        }

        /// <summary>
        /// Draws the feature on the head's surface, facing out along its normal, and its mirror
        /// image on the other side. headWorld is the head's world matrix (its scale makes the unit
        /// sphere the head).
        /// </summary>
        public void DrawWithoutStateBatching(CameraMatrices cameraMatrices, Matrix headWorld, Vector3 colour, Vector3 highlightTint)
        {
            if (expressed)
            {
                Matrix local = Matrix.CreateScale(Scale) * Matrix.CreateWorld(Normal, Normal, Vector3.Up);
                model.DrawWithoutStateBatching(local * headWorld, cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, texture, colour, highlightTint);
                model.DrawWithoutStateBatching(local * Matrix.CreateScale(new Vector3(-1f, 1f, 1f)) * headWorld, cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, texture, colour, highlightTint);
            }
        }
    }
}
