#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SpeciesALRE.Drawables;
using n_SkinnedModel;

#endregion

namespace SpeciesALRE.World.Creatures
{
	/// <summary>
	/// a torso is a set of bones.
	/// </summary>
    public class Torso : Hub, IDroopable
    {
        #region Constructors and Initialisation
        private const int NumberOfBones = 15;
        /// <summary>
        /// The AnimationPlayer is designed to hold our bone positions for animation, and pass the information to the model.  Not entirely sure about how it works, yet.
        /// </summary>
        public AnimationPlayer aPlayer;
        /// <summary>
        /// The actual bone values at the beginning of the animation cycle
        /// </summary>
        Matrix[] transformedBones;
        /// <summary>
        /// Some kind og personal version of the bones.
        /// </summary>
        Matrix[] drawnBones;

        /// <summary>
        /// These are bone values I'm testing for animation.
        /// </summary>
        public Matrix[] animatedBones;

        float chestWidth;
        float chestHeight;
        float stomachWidth;
        float stomachHeight;
        float hipWidth;
        float hipHeight;

		private Ellipse chestCrossSection = new Ellipse();
		private Ellipse stomachCrossSection = new Ellipse();
		private Ellipse hipCrossSection = new Ellipse();

		private Matrix rootBoneTransform = Matrix.Identity;

		public Matrix[] torsoOriginalBones;

		private bool draggingBody;
		private Droop droop;

		public Droop Droop { get { return droop; } set { droop = value; } }

        /// <summary>
        /// constructor for the torso
        /// </summary>
        public Torso(CreatureData cData)
        {
			// This bone count has to match the torso model, because the player and the
			// absolute-transform copy use arrays of this size.
			aPlayer = new AnimationPlayer(NumberOfBones);
			drawnBones = new Matrix[NumberOfBones];
			torsoOriginalBones = new Matrix[NumberOfBones];
			cData.torsoModel.CopyAbsoluteBoneTransformsTo(torsoOriginalBones);

            // Create an array of transforms that will be used to animate the
            // model.
            transformedBones = new Matrix[NumberOfBones];
            drawnBones = new Matrix[NumberOfBones];
            animatedBones = new Matrix[NumberOfBones];
			// Hubs use bones
			Bones = new Bone[3];
			Bones[0] = new Bone("root", 0.5f);
			Bones[1] = new Bone("Chest", 0.5f);
			Bones[2] = new Bone("Hip", 0.5f);
			this.Droop = new Droop();
		}

        /// <summary>
        /// Sets up the cross sections, the model and the bone scaling of the torso.
        /// </summary>
        public void InitialiseDrawables(SkinnedBodyModel Model, BodyCovering bodyCovering, float chestWidth, float chestHeight, float stomachWidth, float stomachHeight, float hipWidth, float hipHeight)
        {
            this.chestWidth = chestWidth;
            this.chestHeight = chestHeight;
            this.stomachWidth = stomachWidth;
            this.stomachHeight = stomachHeight;
            this.hipWidth = hipWidth;
            this.hipHeight = hipHeight;
            // These values are subject to change
          chestCrossSection.Initialise(chestWidth * 5, chestHeight * 5);
          stomachCrossSection.Initialise(stomachWidth * 5, stomachHeight * 5);
          hipCrossSection.Initialise(hipWidth * 5, hipHeight * 5);

			this.Model = Model;
			this.bodyCovering = bodyCovering;
			SkinningData skinningData = Model.Tag as SkinningData;
            // clip is a special name.
            AnimationClip clip = skinningData.AnimationClips["Take 001"];
            aPlayer.Initialise(skinningData);
            aPlayer.StartClip(clip);
            // A one-tick update fills BoneTransforms with the clip's starting pose before it is
            // copied below.
            aPlayer.UpdateBoneTransforms(new TimeSpan(1), true);

            // this should return the animated transformations
            transformedBones = aPlayer.BoneTransforms;
            drawnBones = new Matrix[transformedBones.Length];
            // I need some extra animated bones, which are longer
            animatedBones = new Matrix[transformedBones.Length];
            transformedBones.CopyTo(drawnBones, 0);

            animatedBones[0] = Matrix.Identity;
            animatedBones[1] = Matrix.Identity;
            animatedBones[2] = Matrix.Identity;
            // The bones that never sway stay at Identity, so UpdateTorso keeps their base pose.
            for (int i = 3; i < animatedBones.Length; i++)
                animatedBones[i] = Matrix.Identity;

            // The chest width scales the root bone, and its inverse on bone 1 cancels that width
            // so the stomach is not widened twice. Height is halved toward 1, so a chest height of
            // 3 gives a Y scale of 2.
            Vector3 scale = new Vector3(chestWidth, 1 + (chestHeight - 1) / 2, 1);
            Vector3 scaleInv = new Vector3(1, 1 / chestWidth, 1 / scale.Y);

            // Each bone is scaled by its own section and then by the inverse of its parent's extra
            // scale, so the order of these calls matters. A width or height of zero makes the
            // inverse scales divide by zero.
            transformedBones[0] = TransformMatrix.CreateLocalScale(transformedBones[0], scale, false);
            transformedBones[1] = TransformMatrix.CreateLocalScale(transformedBones[1], scaleInv, false);

            // The stomach's width goes on the Y axis and its height on Z, the same axis swap the
            // hip uses below. A stomach width of 3 gives a Y scale of 2, and bone 2 gets the
            // inverse so the hip starts from unit scale.
            scale = new Vector3(1, 1 + (stomachWidth - 1) / 2, stomachHeight);
            scaleInv = new Vector3(1, 1 / (1 + (stomachWidth - 1) / 2), 1 / stomachHeight);

            transformedBones[1] = TransformMatrix.CreateLocalScale(transformedBones[1], scale, false);
            transformedBones[2] = TransformMatrix.CreateLocalScale(transformedBones[2], scaleInv, false);

            // The hip width is halved toward 1 in the same way: a hip width of 3 gives 2, and a
            // width of 1 leaves the scale at 1.
            scale = new Vector3(1, hipWidth / 2 + 0.5f, hipHeight);

            transformedBones[2] = TransformMatrix.CreateLocalScale(transformedBones[2], scale, false);

            // This is the X distance between the chest and hip bones after scaling, so it must be
            // taken after all the scale calls above.
            chestToHip_X = transformedBones[2].Translation.X - transformedBones[0].Translation.X;
        }

        /// <summary>
        /// Sets up the drawables from the genetic values of the torso.
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="gTorso"></param>
        public void InitialiseDrawables(SkinnedBodyModel Model, BodyCovering bodyCovering, GeneticTorso gTorso)
        {
            InitialiseDrawables(Model, bodyCovering, gTorso.ChestWidth, gTorso.ChestHeight, gTorso.StomachWidth, gTorso.StomachHeight, gTorso.HipWidth, gTorso.HipHeight);
        }

        /// <summary>
        /// initialises the values of the torso
        /// The torso is made up of the chest, stomach and hips.
        /// we turn the neck and tail attachment points into bone heights, with the stomach being the average of the two
        /// </summary>
        /// <param name="neckAttachmentPoint">the point the neck is attached</param>
        /// <param name="tailAttachmentPoint">the point the tail is attached</param>
        /// <param name="scaleValue">the value of the creatures height</param>
        /// <param name="gSize">how large on average the creature is</param>
        public void InitaliseSkeleton(Vector3 neckAttachmentPoint, Vector3 tailAttachmentPoint, float scaleValue, float gSize)
        {
            // These local heights hide the stored fields. The collision distances below mix in the
            // stored stomachHeight, while the chest and hip use the attachment distances.
            float chestHeight = (neckAttachmentPoint - Bones[0].skeletalLocation).Length();
            float hipHeight = (tailAttachmentPoint - Bones[0].skeletalLocation).Length();
            // The root bone length is the sum of the two heights divided by three. For example, 3
            // and 3 give 2.
            float midHeight = (chestHeight + hipHeight) / 3;

            Bones[0].InitialiseBoneStructure(null, midHeight * scaleValue, stomachCrossSection, bodyCovering, MathHelper.ToRadians(Rotation), 0f);

            Bones[1].InitialiseBoneStructure(Bones[0], chestHeight * scaleValue, chestCrossSection, bodyCovering, MathHelper.ToRadians(Rotation), 0f);
            // The hip bone mirrors the chest: its rotation is negated and it is turned a further
            // pi, so it points the other way from the root.
            Bones[2].InitialiseBoneStructure(Bones[0], hipHeight * scaleValue, hipCrossSection, bodyCovering, -MathHelper.ToRadians(Rotation), MathHelper.Pi);

            Bones[0].torsoFulcrum = true;
            Bones[1].torsoFulcrum = true;
            Bones[2].torsoFulcrum = true;

            Bones[0].debugColour = new Vector3(1, 1, 1);
            Bones[1].debugColour = new Vector3(1, 0, 0);
            Bones[2].debugColour = new Vector3(0, 0, 1);
            Bones[0].collisionDistance = chestHeight * 4 * gSize;
            Bones[1].collisionDistance = stomachHeight * 4 * gSize;
            Bones[2].collisionDistance = hipHeight * 4 * gSize;

            CalculateSolids(true);
        }
        #endregion// fin regione

		#region update

		public float Rotation { get { return rotation; } set { rotation = value; } }
		public float OffsetHeight { get { return offsetheight; } set { offsetheight = value; } }
		public float Height { get { return height; } set { height = value; } }
		public float Width { get { return width; } set { width = value; } }

		private float rotation;
		private float offsetheight, height, width;
		private SkinnedBodyModel model;
		public float chestToHip_X;

		public SkinnedBodyModel Model { get { return model; } set { model = value; } }

		/// <summary>
		/// Applies the animated bones to the drawn bones and passes them to the animation player.
		/// </summary>
		/// <param name="FiniteStateMachine"></param>
		/// <param name="hasLegs"></param>
		/// <param name="updateTime"></param>
		public void UpdateTorso(CreatureFSM FiniteStateMachine, bool hasLegs, double updateTime)
        {
	        // Each frame starts from the sway offsets and multiplies in the scaled base pose.
	        // Without the copy, the products would build up from frame to frame.
	        System.Array.Copy(animatedBones, drawnBones, drawnBones.Length);
	        for (int i = 0; i < transformedBones.Length; ++i) drawnBones[i] *= transformedBones[i];
			aPlayer.SetBoneTransforms(drawnBones);
        }

		internal void Straighten()
		{
			animatedBones[0] = Matrix.Identity;
			animatedBones[1] = Matrix.Identity;
			animatedBones[2] = Matrix.Identity;
			rootBoneTransform = Matrix.Identity;
		}

		public void Wriggle(Limb[] limbs, double updateTime)
		{
			// Wriggle first resets all sway, so each of its branches only has to set the bones
			// that move this frame.
			animatedBones[0] = Matrix.Identity;
			animatedBones[1] = Matrix.Identity;
			animatedBones[2] = Matrix.Identity;
			rootBoneTransform = Matrix.Identity;

			// This expects at least three limbs. A legged front limb only sways the root when the
			// body has ground contact and all three limbs are legged.
			if (limbs[0].Type == LimbType.LeggedType)
			{
				Boolean frontContact = Bones[0].groundContact;

				if (frontContact && limbs[1].Type == LimbType.LeggedType && limbs[2].Type == LimbType.LeggedType)
					animatedBones[0] = Matrix.CreateRotationZ(((float)Math.Sin(updateTime) * 0.2f));
			}
			else
			{
				// Without front legs the body undulates with the limb's animation progress.
				// Progress 0.25 gives the full 0.4 radians of roll, in the opposite sense to the
				// chest's pitch.
				rootBoneTransform = Matrix.CreateRotationZ((float)Math.Sin(-limbs[0].CurrentAnimationProgress * MathHelper.TwoPi) * 0.4f);
				animatedBones[1] = Matrix.CreateRotationX((float)Math.Sin(limbs[0].CurrentAnimationProgress * MathHelper.TwoPi) * 0.4f);
			}

			if (limbs[1].Type == LimbType.LeggedType)
			{
				Boolean midContact = Bones[1].groundContact;

				if (midContact && limbs[2].Type == LimbType.LeggedType)
					animatedBones[1] = Matrix.Invert(Matrix.CreateRotationZ(((float)Math.Sin(updateTime) * 0.2f))) * Matrix.CreateRotationZ(((float)Math.Cos(updateTime) * 0.15f));
			}
			else
			{
				// This multiplies into any value the front branch set, so the middle and rear
				// bones add up the waves of more than one limb.
				animatedBones[1] *= Matrix.CreateRotationX((float)Math.Sin(-limbs[1].CurrentAnimationProgress * MathHelper.TwoPi) * 0.4f);
				animatedBones[2] *= Matrix.CreateRotationX((float)Math.Sin(limbs[1].CurrentAnimationProgress * MathHelper.TwoPi) * 0.4f);
			}

			if (limbs[2].Type == LimbType.LeggedType)
			{
				Boolean lastContact = Bones[2].groundContact;

				if (lastContact)
					animatedBones[2] = Matrix.Invert(Matrix.CreateRotationZ(((float)Math.Cos(updateTime) * 0.15f))) * Matrix.CreateRotationZ(((float)Math.Sin(updateTime) * 0.1f));
			}
			else
			{
				animatedBones[2] *= Matrix.CreateRotationX((float)Math.Sin(-limbs[2].CurrentAnimationProgress * MathHelper.TwoPi) * 0.4f);
			}
		}
		#endregion

		#region update position

		/// <summary>
		/// Updates the world and skin transforms of the torso.
		/// </summary>
		/// <param name="torsoWorldMatrix"></param>
		public void UpdatePosition(Matrix torsoWorldMatrix)
		{
			// The root sway is applied before the genetic pitch and the world matrix, so it rolls
			// the body about its own axis.
			Matrix torsoTransform = rootBoneTransform * Matrix.CreateRotationX(MathHelper.ToRadians(Rotation)) * torsoWorldMatrix;

			aPlayer.UpdateWorldTransforms(torsoTransform);
			aPlayer.UpdateSkinTransforms();
		}
		#endregion update position
		
		/// <summary>
		/// Draws the torso
		/// </summary>
		/// <param name="cameraMatrices"></param>
		/// <param name="highlightTint"></param>
		public void DrawWithoutStateBatching(CameraMatrices cameraMatrices, Vector3 highlightTint)
        {
			Vector3 torsoColour = bodyCovering.PrimaryColour.RGBVector;
			Vector3 torsoSecondColour = bodyCovering.SecondaryColour.RGBVector;
			Texture2D torsoTexture = bodyCovering.Texture;
			Texture2D torsoColourTexture = bodyCovering.ColourTexture;
			model.DrawWithoutStatebatching(cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, aPlayer.SkinTransforms, torsoColourTexture, torsoTexture, torsoColour, torsoSecondColour, highlightTint);
        }

        /// <summary>
        /// Draws with state batching
        /// </summary>
        /// <param name="GraphicsDevice"></param>
        /// <param name="cameraMatrices"></param>
        /// <param name="highlightTint"></param>
        public void DrawStateBatched(GraphicsDevice GraphicsDevice, Effect shader, CameraMatrices cameraMatrices, Vector3 highlightTint)
        {			
			Vector3 torsoColour = bodyCovering.PrimaryColour.RGBVector;
			Vector3 torsoSecondColour = bodyCovering.SecondaryColour.RGBVector;
			Texture2D torsoTexture = bodyCovering.Texture;
			Texture2D torsoColourTexture = bodyCovering.ColourTexture;
			Model.SetEffectParameters(shader, aPlayer.SkinTransforms, torsoColourTexture, torsoTexture, torsoColour, torsoSecondColour, highlightTint);
            World.DrawStateBatchedModel(GraphicsDevice, Model.Model);
        }
        /// <summary>
        /// Sets the offset height, height and width of the torso.
        /// </summary>
        /// <param name="torsoRotation"></param>
        /// <param name="gSize"></param>
        internal void InitaliseHeight(float torsoRotation, float gSize)
        {
            // The offset and the height both use the largest section height. For example, sections
            // of 1, 2 and 1.5 with gSize 0.5 give 4.
            this.offsetheight = (MathHelper.Max(MathHelper.Max(chestHeight * 4, stomachHeight * 4), hipHeight * 4)) * gSize;
            this.height = (MathHelper.Max(MathHelper.Max(chestHeight * 4, stomachHeight * 4), hipHeight * 4)) * gSize;
            this.width = (MathHelper.Max(MathHelper.Max(chestWidth * 4, stomachWidth * 4), hipWidth * 4)) * gSize;
        }
        /// <summary>
        /// Determines the effective body height from the torso and the limbs.
        /// </summary>
        /// <param name="legConfig"></param>
        /// <param name="limbArray"></param>
        /// <param name="geneticOrientation"></param>
        /// <param name="gSize"></param>
        /// <returns></returns>
        private float DetermineBodyHeightValue(LegConfiguration legConfig, Limb[] limbArray, float geneticOrientation, float gSize)
        {
            // The torso's own height is the starting value. Only non-legged limbs can raise it,
            // because they rest the body on the limb's full length.
            float bodyEffectiveHeight = Math.Max(Math.Max(chestHeight, stomachHeight), hipHeight) * 4 * gSize;

            foreach (Limb l in limbArray)
            {
                if (l.Type != LimbType.LeggedType)
                {
                    float limbToSettle = (l.shoulderToAnkle + l.ankleToGround + l.shoulderToCentreOfMass) * BodyPlan.scaleModifier * gSize;

                    if (limbToSettle > bodyEffectiveHeight)
                        bodyEffectiveHeight = limbToSettle;
                }
            }
            return bodyEffectiveHeight;
        }
    }
}
