using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Drawables;
using SpeciesALRE.World.Genes;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// The head: the model its head type chose, one physics bone at the end of the neck (or on the
    /// chest without one), and the places on its surface where facial features sit.
    /// </summary>
    public class Head : Hub
    {
        /// <summary>
        /// Number of feature locations, the range of the featureLocation gene (0 to 49).
        /// </summary>
        public const int NumberOfFeatureLocations = 50;
        const int LocationRows = 5;
        const int LocationColumns = 10;
        /// <summary>
        /// The head bone's length in model units per unit of head scale; its radius is half that.
        /// </summary>
        const float HeadLengthRatio = 2.5f;
        const float HeadRadiusRatio = 5f;

        static Vector3[] featureNormals;

        ImportedAsset importedModel;
        public ImportedAsset ImportedModel { get { return importedModel; } }

        StaticBodyModel model;
        public int Type;
        /// <summary>
        /// The head scale gene.
        /// </summary>
        public float scale;
        /// <summary>
        /// Head scale times the creature's size as it is now: half size while a child.
        /// </summary>
        public float actualScale;

        Circle headCrossSection = new Circle();

        /// <summary>
        /// Where the head is drawn, set each frame by UpdatePosition.
        /// </summary>
        public Matrix worldMatrix = Matrix.Identity;

        public Head()
        {
            Bones = new Bone[1];
            Bones[0] = new Bone("Head", 0f);
        }

        public void Initialise(CreatureData cData, GeneticHead gene, BodyCovering bodyCovering)
        {
            Type = gene.HeadType;
            scale = gene.HeadScale;
            importedModel = cData.importedHeads[Type];
            model = (StaticBodyModel)importedModel.asset;
            this.bodyCovering = bodyCovering;

            headCrossSection.Initialise(scale * HeadRadiusRatio);
        }

        /// <summary>
        /// Places the head bone at the end of parent (the neck, or the chest without a neck),
        /// pointing forwards and level.
        /// </summary>
        public void InitialiseSkeleton(Bone parent, float scaleValue)
        {
            Bones[0].InitialiseBoneStructure(parent, scale * HeadLengthRatio * scaleValue, headCrossSection, bodyCovering, 0f, 0f);
            Bones[0].debugColour = new Vector3(0.5f, 1f, 0.5f);
            CalculateSolids(true);
        }

        /// <summary>
        /// The outward normal of a feature location on the head's right half, on a unit sphere: five
        /// rows from 60 degrees up to 60 degrees down, each of ten places from straight ahead (-Z)
        /// round the side to straight back. Features are drawn there and mirrored to the left.
        /// </summary>
        public static Vector3 FeatureNormal(int location)
        {
            if (featureNormals == null)
            {
                Vector3[] normals = new Vector3[NumberOfFeatureLocations];
                for (int row = 0; row < LocationRows; row++)
                {
                    float latitude = MathHelper.ToRadians(60f - 30f * row);
                    for (int column = 0; column < LocationColumns; column++)
                    {
                        float longitude = MathHelper.Pi * column / (LocationColumns - 1);
                        normals[row * LocationColumns + column] = new Vector3(
                            (float)(Math.Sin(longitude) * Math.Cos(latitude)),
                            (float)Math.Sin(latitude),
                            (float)(-Math.Cos(longitude) * Math.Cos(latitude)));
                    }
                }
                featureNormals = normals;
            }
            return featureNormals[(int)MathHelper.Clamp(location, 0, NumberOfFeatureLocations - 1)];
        }

        /// <summary>
        /// Scale (the head's size in world units), then the look rotation, then the position.
        /// </summary>
        public void UpdatePosition(Vector3 headPosition, Matrix rotationMatrix, float drawScale)
        {
            worldMatrix = Matrix.CreateScale(drawScale) * rotationMatrix * Matrix.CreateTranslation(headPosition);
        }

        public void DrawWithoutStateBatching(CameraMatrices cameraMatrices, Vector3 highlightTint)
        {
            model.DrawWithoutStateBatching(worldMatrix, cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, bodyCovering.Texture, bodyCovering.PrimaryColour.RGBVector, highlightTint);
        }
    }
}
