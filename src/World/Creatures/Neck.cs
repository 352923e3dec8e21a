using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Drawables;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// The neck: a skinned model from the chest to the head with one physics bone. Its animation
    /// player's first two bones are the base and the head end, which the head rotation controller
    /// reads to aim the head; the controller's neck rotation turns the base. A creature without a
    /// neck has its head straight on the chest.
    /// </summary>
    public class Neck : Link, IDroopable
    {
        const int NumberOfBones = 2;
        /// <summary>
        /// The physics bone is this many times the neck model's length, times the creature scale and
        /// the neck length gene (as the tail's).
        /// </summary>
        const float SkeletonLengthRatio = 2f;

        public n_SkinnedModel.AnimationPlayer aPlayer;
        Matrix[] bindBones;
        Matrix[] drawnBones;

        public bool hasNeck = false;
        float length;
        float thickness;
        float slope;
        float modelLength;

        /// <summary>
        /// Places the neck model on the torso model: scaled by its length and thickness, sloped and
        /// moved to the chest attachment point, turned with the torso.
        /// </summary>
        public Matrix worldMatrix;

        Circle neckCrossSection = new Circle();

        Droop droop;
        public Droop Droop
        {
            get { return droop; }
            set { droop = value; }
        }

        public Neck(CreatureData cData)
            : base()
        {
            aPlayer = new n_SkinnedModel.AnimationPlayer(NumberOfBones);
            Initialise(cData.neckModel);

            n_SkinnedModel.SkinningData skinningData = model.Tag as n_SkinnedModel.SkinningData;
            aPlayer.Initialise(skinningData);
            aPlayer.StartClip(skinningData.AnimationClips["Take 001"]);
            aPlayer.UpdateBoneTransforms(new TimeSpan(1), true);
            // The still pose the neck turns from; the player is then given its own array to draw.
            bindBones = (Matrix[])aPlayer.BoneTransforms.Clone();
            drawnBones = new Matrix[bindBones.Length];
            Array.Copy(bindBones, drawnBones, bindBones.Length);
            aPlayer.SetBoneTransforms(drawnBones);
            modelLength = bindBones[1].Translation.Length();

            Bones = new Bone[1];
            Bones[0] = new Bone("Neck", 0f);

            Droop = new Droop();
        }

        /// <summary>
        /// The slope (neckHeight, degrees) tilts the neck up from the torso's own pitch.
        /// </summary>
        public void Initialise(GeneticNeck gene, BodyCovering bodyCovering, Vector3 torsoAttachmentPoint, float torsoRotation)
        {
            hasNeck = gene.HasNeck;
            length = gene.NeckLength;
            thickness = gene.NeckThickness;
            slope = gene.NeckHeight;
            this.bodyCovering = bodyCovering;

            neckCrossSection.Initialise(thickness * 3f);

            // The neck model's chain hangs down its Y axis; a quarter turn points it forwards, and
            // the torso's pitch plus the slope lift it. It is drawn as long as its physics bone.
            worldMatrix = Matrix.CreateScale(new Vector3(thickness, length * SkeletonLengthRatio, thickness))
                * Matrix.CreateRotationX(MathHelper.PiOver2 + MathHelper.ToRadians(slope + torsoRotation))
                * Matrix.CreateTranslation(Vector3.Transform(torsoAttachmentPoint, Matrix.CreateRotationX(MathHelper.ToRadians(torsoRotation))));
        }

        /// <summary>
        /// Hangs the neck bone off the end of the chest bone, pitched by the torso's rotation plus
        /// the slope. Without a neck the bone is cleared and the part weighs nothing.
        /// </summary>
        public void InitialiseSkeleton(Bone chestBone, float torsoRotation, float scaleValue)
        {
            if (hasNeck)
            {
                Bones[0].InitialiseBoneStructure(chestBone, modelLength * length * scaleValue * SkeletonLengthRatio, neckCrossSection, bodyCovering, MathHelper.ToRadians(torsoRotation + slope), 0f);
                Bones[0].debugColour = new Vector3(1f, 0.5f, 0f);
            }
            else
            {
                Bones[0].Reset();
            }
            CalculateSolids(hasNeck);
        }

        /// <summary>
        /// Turns the neck's base by the head controller's current neck rotation, about the neck's
        /// own axis.
        /// </summary>
        public void Update(float neckRotation)
        {
            Array.Copy(bindBones, drawnBones, drawnBones.Length);
            drawnBones[0] = Matrix.CreateRotationY(neckRotation) * bindBones[0];
        }

        public void UpdatePosition(Matrix torsoWorldMatrix)
        {
            aPlayer.UpdateWorldTransforms(worldMatrix * torsoWorldMatrix);
            aPlayer.UpdateSkinTransforms();
        }

        public void DrawWithoutStateBatching(CameraMatrices cameraMatrices, Vector3 highlightTint)
        {
            if (hasNeck)
                model.DrawWithoutStatebatching(cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, aPlayer.SkinTransforms, bodyCovering.ColourTexture, bodyCovering.Texture, bodyCovering.PrimaryColour.RGBVector, bodyCovering.SecondaryColour.RGBVector, highlightTint);
        }

        public void DrawStateBatched(GraphicsDevice GraphicsDevice, Effect creatureShader, Vector3 highlightTint)
        {
            if (hasNeck)
            {
                model.SetEffectParameters(creatureShader, aPlayer.SkinTransforms, bodyCovering.ColourTexture, bodyCovering.Texture, bodyCovering.PrimaryColour.RGBVector, bodyCovering.SecondaryColour.RGBVector, highlightTint);
                World.DrawStateBatchedModel(GraphicsDevice, model.Model);
            }
        }
    }
}
