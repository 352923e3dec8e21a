/*
 * Animates one skinned tail from a single clip and maps it onto one physics bone. The constructor
 * starts the clip, and Initialise turns the tail gene into fixed thickness and curvature
 * adjustments in transformedBones plus a world matrix. InitialiseSkeleton sizes the physics bone
 * from the animated pose. Update advances the clip while moving, multiplies each animated bone by
 * its transformedBones entry into drawnBones and hands those to the player. UpdatePosition builds
 * skin transforms, and the draw methods render only when hasTail is set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Drawables;

using Microsoft.Xna.Framework.Content;

namespace SpeciesALRE.World.Creatures
{
    public class Tail : Link, IDroopable
    {
        const int NumberOfBones = 2;
        public n_SkinnedModel.AnimationPlayer aPlayer;
        /// <summary>
        /// animatedBones holds the raw clip pose, transformedBones the gene shape, and drawnBones
        /// their product.
        /// </summary>
        Matrix[] animatedBones;
        Matrix[] transformedBones;
        Matrix[] drawnBones;
        GeneticTail gene;

        /// <summary>
        /// Thickness relative to length, since worldMatrix scales the whole model by TailLength.
        /// </summary>
        float thicknessScale;

        public Matrix worldMatrix;
        Vector3 torsoAttachmentPoint;

        Circle tailCrossSection = new Circle();

        public bool hasTail = false;

        float rotation;
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        Droop droop;
        public Droop Droop
        {
            get { return droop; }
            set { droop = value; }
        }
        public Tail(CreatureData cData)
            : base()
        {
            // The player is sized to the tail model's bone count; model is read right after
            // Initialise.
            aPlayer = new n_SkinnedModel.AnimationPlayer(cData.tailModel.Bones.Count);
            Initialise(cData.tailModel);

            n_SkinnedModel.SkinningData skinningData = model.Tag as n_SkinnedModel.SkinningData;
            n_SkinnedModel.AnimationClip animationClip = skinningData.AnimationClips["Take 001"];
            aPlayer.Initialise(skinningData);
            aPlayer.StartClip(animationClip);
            // A one-tick advance fills BoneTransforms before it is first read.
            aPlayer.UpdateBoneTransforms(new TimeSpan(1), true);
            animatedBones = aPlayer.BoneTransforms;
            transformedBones = new Matrix[animatedBones.Length];
            drawnBones = new Matrix[animatedBones.Length];

            Bones = new Bone[1];
            Bones[0] = new Bone("Tail", 0f);

            Droop = new Droop();
        }

        public void Initialise(GeneticTail gene, CreatureData cData, BodyCovering bodyCovering, Vector3 torsoAttachmentPoint, float torsoRotation, float tailRotation)
        {
            this.gene = gene;
            hasTail = gene.HasTail;
            // Example: thickness 0.2 and length 1 give 0.2.
            thicknessScale = gene.TailThickness / gene.TailLength;
            Rotation = 0f;
            this.torsoAttachmentPoint = Vector3.Transform(torsoAttachmentPoint, Matrix.CreateRotationX(MathHelper.ToRadians(torsoRotation)));

            this.transformedBones[0] = Matrix.Identity;
            this.transformedBones[1] = Matrix.Identity;

            // Bone 1 is scaled with the true flag and unscaled with the false flag, the same
            // pairing Limb uses for its cuff.
            transformedBones[1] = TransformMatrix.CreateLocalScale(transformedBones[1], new Vector3(thicknessScale, thicknessScale, 1f), true);
            transformedBones[0] = TransformMatrix.CreateLocalScale(transformedBones[0], new Vector3(thicknessScale, thicknessScale, 1f), true);
            transformedBones[1] = TransformMatrix.CreateLocalScale(transformedBones[1],new Vector3(1f/thicknessScale,1f/thicknessScale, 1f), false);
            // Curvature bends bone 1 about Y and shifts it along X; e.g. 0.2 gives -0.2 rad and 10
            // units.
            transformedBones[1] *= Matrix.CreateRotationY(-gene.TailCurvature);
            transformedBones[1] *= Matrix.CreateTranslation(gene.TailCurvature*50f, 0f, 0f);
            transformedBones[0] *= Matrix.CreateRotationX(-Rotation);

            aPlayer.SetBoneTransforms(animatedBones);

            this.bodyCovering = bodyCovering;

            // Scaling by TailLength before the translation keeps the attachment point unscaled.
            this.worldMatrix = Matrix.CreateScale(gene.TailLength) * Matrix.CreateTranslation(this.torsoAttachmentPoint);

            tailCrossSection.Initialise(gene.TailThickness*3f);

        }

        public void InitialiseSkeleton(Bone hipBone, float scaleValue)
        {
            if (hasTail)
            {
                // Bone length is bones 0 and 1 composed, scaled by scaleValue, TailLength and 2,
                // hung from hipBone.
                Bones[0].InitialiseBoneStructure(hipBone, (animatedBones[1] * animatedBones[0]).Translation.Length() * scaleValue * gene.TailLength * 2f, tailCrossSection, bodyCovering, Rotation, MathHelper.Pi);
                Bones[0].debugColour = new Vector3(0f, 1f, 1f);
            }
            else
            {
                Bones[0].Reset();
            }
            CalculateSolids(hasTail);
        }

        public void Update(CreatureFSM fSM, float actualSize, bool advanceAnimation)
        {
            if (hasTail)
            {
                if (animatedBones != null)
                {
                    aPlayer.SetBoneTransforms(animatedBones);
                }
                if (fSM == CreatureFSM.Moving)
                {
                    float tailLength = gene.TailLength;
                    // Clamped at 0.2, so a 0.1 tail with actualSize 1 advances 500,000 ticks (0.05
                    // s) per update.
                    if (tailLength < 0.2f)
                        tailLength = 0.2f;
                    if (advanceAnimation)
                        aPlayer.UpdateBoneTransforms(new TimeSpan((long)(100000f / tailLength / actualSize)), true);
                    else
                        aPlayer.UpdateBoneTransforms(TimeSpan.Zero, true);
                }

                animatedBones = aPlayer.BoneTransforms;

                Array.Copy(animatedBones, drawnBones, drawnBones.Length);

                // drawnBones is recopied first, so the gene shape is applied once to each new pose
                // and never accumulates.
                for (int j = 0; j < this.transformedBones.Length; j++)
                {
                    drawnBones[j] *= transformedBones[j];
                }
                aPlayer.SetBoneTransforms(drawnBones);
            }
        }

        /// <summary>
        /// Runs whether or not hasTail is set.
        /// </summary>
        internal void UpdatePosition(Matrix tailWorldMatrix)
        {
            aPlayer.UpdateWorldTransforms(tailWorldMatrix);
            aPlayer.UpdateSkinTransforms();
        }

        public void DrawStateBatched(GraphicsDevice GraphicsDevice, Effect creatureShader,float scaledLOD, Vector3 highlightTint)
        {
            {
                if (hasTail)
                    if (gene.TailLength > scaledLOD)
                    {
                        model.SetEffectParameters(creatureShader, aPlayer.SkinTransforms, bodyCovering.ColourTexture, bodyCovering.Texture,bodyCovering.PrimaryColour.RGBVector, bodyCovering.SecondaryColour.RGBVector, highlightTint);
                        World.DrawStateBatchedModel(GraphicsDevice, model.Model);
                    }
            }
        }

        public void DrawWithoutStateBatching(GraphicsDevice device,CameraMatrices cameraMatrices, Vector3 highlightTint)
        {

            if (hasTail)
            {
                // Cull mode is set on each draw.
                device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
                model.DrawWithoutStatebatching(cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, aPlayer.SkinTransforms, bodyCovering.ColourTexture,bodyCovering.Texture,bodyCovering.PrimaryColour.RGBVector, bodyCovering.SecondaryColour.RGBVector, highlightTint);
            }
        }
    }
}
