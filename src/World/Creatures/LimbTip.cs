using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using n_SkinnedModel;
using SpeciesALRE.Drawables;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Limb tips draw a model at the end of a limb's bone chain. Initialise stores the covering and
    /// scale and loads the imported asset for the tip type; type 0 has no model and is never drawn.
    /// The animated draw multiplies the player's bone transforms to find the end position and
    /// records the lowest Y it has seen. It then draws the model there with its own rotation and
    /// scale, coloured by the body covering.
    /// </summary>
    public class LimbTip : Node
    {
        StaticBodyModel model;

        ImportedAsset importedModel;
        public ImportedAsset ImportedModel { get { return importedModel; } }

        public int Type;
        public float scale;
        /// <summary>
        /// Starting at float.MaxValue lets the first Min take the real height; afterwards it only
        /// keeps the lowest Y seen across draws.
        /// </summary>
        public float heightValue = float.MaxValue;
        public float PivotHeight = 0;
        public bool isFoot = false;
        private BodyCovering bodyCovering;
        private Matrix rotationMatrix;
        public Matrix RotationMatrix { set { rotationMatrix = value; } }

        Matrix endBonePosition;
        Matrix[] boneTransforms;

        public void Initialise(int ltType, float scale, CreatureData cData, BodyCovering bodyCovering)
        {
            this.bodyCovering = bodyCovering;
            this.scale = scale;
            SetTypeModel(cData, ltType);
        }

        public void SetTypeModel(CreatureData cData, int tipType)
        {
            this.Type = tipType;
            importedModel = cData.importedLimbTips[tipType];
            // For type 0 the model field is not set, which is why drawing skips that type.
            if (tipType == 0)
            {
                PivotHeight = 0;
            }
            else
            {
                model = (StaticBodyModel)importedModel.asset;
                // Invariant culture parses the "pivotZ" text with a dot decimal separator
                // regardless of system locale.
                PivotHeight = float.Parse(importedModel.Variables["pivotZ"], System.Globalization.CultureInfo.InvariantCulture);
                isFoot = true;
            }
        }

        public void DrawWithoutStateBatching(AnimationPlayer aPlayer, CameraMatrices cameraMatrices, Matrix world, Vector3 highlightTint)
        {
            endBonePosition = Matrix.Identity; 
            boneTransforms = aPlayer.BoneTransforms;
            // Builds the product from the last bone to the first, then transforms it by world to
            // get the tip's world position.
            for (int i = boneTransforms.Length - 1; i >= 0; i--)
                endBonePosition *= aPlayer.BoneTransforms[i];
            heightValue = MathHelper.Min((endBonePosition * world).Translation.Y, heightValue);

            // Only the translation is kept, so the bones' rotation does not reach the tip; its
            // orientation comes from rotationMatrix alone.
            world = Matrix.CreateTranslation((endBonePosition * world).Translation);
            DrawWithoutStateBatching(cameraMatrices, world, highlightTint);
        }

        public Matrix debug;
        public void DrawWithoutStateBatching(CameraMatrices cameraMatrices, Matrix world, Vector3 highlightTint)
        {
            if (Type != 0)
            {
                // In XNA's row-vector order the tip is rotated, then scaled, then moved to the
                // bone end. The matrix is kept in debug after drawing.
                Matrix mat = rotationMatrix * Matrix.CreateScale(scale) * world;
                model.DrawWithoutStateBatching(mat, cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, bodyCovering.Texture, bodyCovering.PrimaryColour.RGBVector, highlightTint);
                debug = mat;
            }
        }

    }
}
