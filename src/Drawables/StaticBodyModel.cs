using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.Drawables
{
    /// <summary>
    /// A rigid body-part model (limb tip, head, facial feature), drawn whole at a world matrix with
    /// one texture and colour.
    /// </summary>
    public class StaticBodyModel
    {
        Model model;
        /// <summary>
        /// Each bone's absolute transform in the model, taken once: the meshes are placed by their
        /// parent bone under the world matrix.
        /// </summary>
        Matrix[] boneTransforms;

        public StaticBodyModel(Model model)
        {
            this.model = model;
            boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
        }

        public void DrawWithoutStateBatching(Matrix world, Matrix view, Matrix projection, Texture2D texture, Vector3 colour, Vector3 highlightTint)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(boneTransforms[mesh.ParentBone.Index] * world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);
                    effect.Parameters["Texture"].SetValue(texture);
                    effect.Parameters["PrimaryColour"].SetValue(colour);
                    effect.Parameters["highlightTint"].SetValue(highlightTint);
                }
                mesh.Draw();
            }
        }
    }
}
