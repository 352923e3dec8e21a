using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.Drawables
{
    /// <summary>
    /// A skinned body-part model (torso, limb, neck, tail). Its Tag holds the skeleton and clips
    /// (n_SkinnedModel.SkinningData) that the part's animation players read; drawing passes the
    /// player's skin transforms, the body covering's two textures and colours and the highlight
    /// tint to each mesh's effect.
    /// </summary>
    public class SkinnedBodyModel
    {
        Model model;

        public SkinnedBodyModel(Model model)
        {
            this.model = model;
        }

        public Model Model
        {
            get { return model; }
        }

        public object Tag
        {
            get { return model.Tag; }
        }

        public ModelBoneCollection Bones
        {
            get { return model.Bones; }
        }

        /// <summary>
        /// Sets everything but the camera on an effect: used on each mesh's own effect here, and on
        /// the shared creature shader when drawing state batched.
        /// </summary>
        public void SetEffectParameters(Effect effect, Matrix[] skinTransforms, Texture2D colourTexture, Texture2D texture, Vector3 primaryColour, Vector3 secondaryColour, Vector3 highlightTint)
        {
            effect.Parameters["Bones"].SetValue(skinTransforms);
            effect.Parameters["ColourTexture"].SetValue(colourTexture);
            effect.Parameters["Texture"].SetValue(texture);
            effect.Parameters["PrimaryColour"].SetValue(primaryColour);
            effect.Parameters["SecondaryColour"].SetValue(secondaryColour);
            effect.Parameters["highlightTint"].SetValue(highlightTint);
        }

        public void DrawWithoutStatebatching(Matrix view, Matrix projection, Matrix[] skinTransforms, Texture2D colourTexture, Texture2D texture, Vector3 primaryColour, Vector3 secondaryColour, Vector3 highlightTint)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    SetEffectParameters(effect, skinTransforms, colourTexture, texture, primaryColour, secondaryColour, highlightTint);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws a mirrored pair with one model: first with the left skin transforms, then the
        /// right. The left copy is reflected once, which turns its triangles' winding round, so it
        /// is drawn culling the other face; the cull mode is left at counter-clockwise.
        /// </summary>
        public void DrawTwiceWithoutStatebatching(GraphicsDevice device, Matrix view, Matrix projection, Matrix[] leftSkinTransforms, Matrix[] rightSkinTransforms, Texture2D colourTexture, Texture2D texture, Vector3 primaryColour, Vector3 secondaryColour, Vector3 highlightTint)
        {
            device.RenderState.CullMode = CullMode.CullClockwiseFace;
            DrawWithoutStatebatching(view, projection, leftSkinTransforms, colourTexture, texture, primaryColour, secondaryColour, highlightTint);
            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            DrawWithoutStatebatching(view, projection, rightSkinTransforms, colourTexture, texture, primaryColour, secondaryColour, highlightTint);
        }
    }
}
