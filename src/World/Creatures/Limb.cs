/*
 * Animates and places a mirrored pair of limbs, left and right, from one skinned model, with a
 * separate animation player for each side. Initialise loads the clip, sets its phase from the
 * limb's body position and stores a rest pose, and InitialiseSizes and InitialiseSkeleton derive
 * lengths and physics bones from that pose. RunWalkAnimation advances the clip into lAnimatedBones
 * and rAnimatedBones. UpdateAnimation reshapes those into lDrawnBones and rDrawnBones and hands
 * them to the players, and UpdatePosition turns them into skin transforms in world space for
 * DrawWithoutStateBatching. A Type of 0 means no model, and the Type-guarded methods then skip
 * their work or reset the bones.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SpeciesALRE.Drawables;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SpeciesALRE.World.Creatures

{
    public class Limb : Link, IDroopable
    {
        /// <summary>
        /// Bone capacity passed to both animation players; the bone arrays below are sized from the
        /// model's skinning data instead.
        /// </summary>
        const int NumberOfBones = 6;

        LimbTip lTip;
        public LimbTip LimbTip
        {
            get { return lTip; }
            set { lTip = value; }
        }

        ImportedAsset importedModel;
        public ImportedAsset ImportedModel
        {
            get { return importedModel; }
        }
		
        float size;
        public float Size {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Bicep and tricep thicknesses; ApplyBicepTricepTransforms divides each by size to get a
        /// cross-section scale.
        /// </summary>
        float bicep;        
        float tricep;
        /// <summary>
        /// walkStepSize is half of runStepSize; it serves as the rest-to-animated blend weight and
        /// as the divisor for walking clip speed.
        /// </summary>
        float walkStepSize;
        float runStepSize;

        int type;
        public int Type
        {
            get { return type; }
        }
        LimbPos bodyPosition;
 
        
        #region debug variables
        Primitives3D.SpherePrimitive ankleToGround_debug;
        Primitives3D.SpherePrimitive shoulderToAnkle_debug;
        Primitives3D.SpherePrimitive shoulderToCentreOfMass_debug;
        #endregion

        #region limb specific factors for the CoM calculation
        /// <summary>
        /// shoulderToAnkle, ankleToGround and shoulderToGround are set by InitialiseSizes, and
        /// shoulderToCentreOfMass by InitialiseShoulderToCentreOfMass.
        /// </summary>
        public float ankleToGround;
        public float shoulderToAnkle;
        public float shoulderToGround;
        public float shoulderToCentreOfMass;
        #endregion


        bool isLeg;
        public bool IsLeg
        {
            get { return isLeg; }
            set { isLeg = value; }
        }
        public n_SkinnedModel.AnimationPlayer lAPlayer;
        public n_SkinnedModel.AnimationPlayer rAPlayer;
        
		/// <summary>
		/// Clip offset in ticks of 100 ns: Front 0, Mid 0.25 s, Rear 0.5 s, so limbs along the body
		/// step out of phase.
		/// </summary>
		int timeOffset;      

        #region animation and position variables
        public float CurrentAnimationProgress
        {
            get
            {
                // Fraction of the left clip played, e.g. 0.3 s into a 1.2 s clip gives 0.25; -1
                // when no clip has been started, as with Type 0.
                if (lAPlayer.CurrentClip != null)
                    return ((float)lAPlayer.CurrentTime.TotalSeconds) / ((float)lAPlayer.CurrentClip.Duration.TotalSeconds);
                else
                    return -1f;

            }
        }

        /// <summary>
        /// worldMatrix1 places the left limb and worldMatrix2 its mirror image; both are built in
        /// SetWorldMatrices.
        /// </summary>
        public Matrix worldMatrix1;
        public Matrix worldMatrix2;
        /// <summary>
        /// Transformed bones are the raw clip pose after thickness scaling and rest-pose blending.
        /// </summary>
        Matrix[] lTransformedBones;
        Matrix[] rTransformedBones;
        /// <summary>
        /// Animated bones hold the raw clip pose read back from each player.
        /// </summary>
        Matrix[] lAnimatedBones;
        Matrix[] rAnimatedBones;
        /// <summary>
        /// Drawn bones are the copies handed to the players, kept apart from the transformed
        /// arrays.
        /// </summary>
        Matrix[] lDrawnBones;
        Matrix[] rDrawnBones;

        /// <summary>
        /// Rest pose captured once in Initialise; UpdateAnimation blends away from it.
        /// </summary>
        Matrix[] lStaticTransformedBones;
        Matrix[] rStaticTransformedBones;

        Droop droop;
        public Droop Droop
        {
            get { return droop; }
            set { droop = value; }
        }
        float rotation;
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        #endregion

        public bool TouchesGround
        {
            // Ground contact is checked only on the two lower bones; the shoulder bone is not
            // consulted.
            get { return Bones[2].groundContact || Bones[1].groundContact; }
        }

        Circle shoulderCrossSection = new Circle();
        Circle bicepCrossSection = new Circle();
        Circle tricepCrossSection = new Circle();

        public bool isLargestLeg = false;

        public bool beingDrawn = false;

        /// <summary>
        /// Stored by SetWorldMatrices; the smaller of the two scales LimbMotionOffset.
        /// </summary>
        float torsoWidth = 0f;
        float torsoHeight = 0f;

        /// <summary>
        /// Three physics bones named Shoulder, Tricep and Bicep; InitialiseSkeleton later links
        /// them into a chain from the torso.
        /// </summary>
        public Limb()
            : base()
        {
            lTip = new LimbTip();
            lAPlayer = new n_SkinnedModel.AnimationPlayer(NumberOfBones);
            rAPlayer = new n_SkinnedModel.AnimationPlayer(NumberOfBones);

            Bones = new Bone[3];
            Bones[0] = new Bone("Shoulder", 0.5f);
            Bones[1] = new Bone("Tricep", 1f);
            Bones[2] = new Bone("Bicep", 1f);

            Droop = new Droop();
        }

        public void Initialise(CreatureData cData, BodyCovering bodyCovering, LimbPos bPosition, int type, float size, float bicep, float tricep, float runStepSize, int tipType, float tipScale, float rotation)
        {
            this.type = type;
            this.size = size;
            this.bicep = bicep;
            this.tricep = tricep;
            // Example: runStepSize 0.8 gives walkStepSize 0.4.
            this.walkStepSize = runStepSize * 0.5f;
            this.runStepSize = runStepSize;
            this.Rotation = rotation;

            shoulderCrossSection.Initialise(1f);
            tricepCrossSection.Initialise(tricep * 2f);
            bicepCrossSection.Initialise(bicep * 2f);
            

            this.bodyCovering = bodyCovering;           
            this.bodyPosition = bPosition;
            
            lTip.Initialise(tipType, tipScale, cData, bodyCovering);

            // No default case, so any other LimbPos value leaves timeOffset at its previous value.
            switch (bodyPosition)
            {
                case LimbPos.Front:
                    timeOffset = 0;
                    break;
                case LimbPos.Mid:
                    timeOffset = 2500000;
                    break;
                case LimbPos.Rear:
                    timeOffset = 5000000;
                    break;                   
            }

            shoulderToAnkle = 0f;

            // Type indexes importedLimbs; for Type 0 the entry is read but no model is used.
            importedModel = cData.importedLimbs[Type];
            if (Type == 0)
            {               
                this.isLeg = true;

                model = null;
            }
            else
            {
                // Boolean.Parse throws if the stored text is not a boolean literal.
                this.isLeg = Boolean.Parse(importedModel.Variables["isLeg"]);

                model = (SkinnedBodyModel)importedModel.asset;
                n_SkinnedModel.SkinningData skinningData = model.Tag as n_SkinnedModel.SkinningData;
                n_SkinnedModel.AnimationClip animationClip = skinningData.AnimationClips["Take 001"];
                lAPlayer.Initialise(skinningData);
                lAPlayer.StartClip(animationClip);
                rAPlayer.Initialise(skinningData);
                rAPlayer.StartClip(animationClip);
                // Left starts at 1.5 s plus the offset and right at 4.5 s plus the offset, so the
                // two sides start 3 s apart in the clip.
                lAPlayer.UpdateBoneTransforms(new TimeSpan(15000000 + timeOffset), true);
                rAPlayer.UpdateBoneTransforms(new TimeSpan(45000000 + timeOffset), true);
                lAnimatedBones = lAPlayer.BoneTransforms;
                lTransformedBones = new Matrix[lAnimatedBones.Length];
                lStaticTransformedBones = new Matrix[lTransformedBones.Length];
                lDrawnBones = new Matrix[lTransformedBones.Length];
                for (int i = 0; i < lTransformedBones.Length; i++)
                    lTransformedBones[i] = Matrix.Identity;

                rAnimatedBones = rAPlayer.BoneTransforms;
                rTransformedBones = new Matrix[rAnimatedBones.Length];
                rStaticTransformedBones = new Matrix[rTransformedBones.Length];
                rDrawnBones = new Matrix[rTransformedBones.Length];
                for (int i = 0; i < rTransformedBones.Length; i++)
                    rTransformedBones[i] = Matrix.Identity;


                // The shaped pose at start-up is copied below into the static arrays and becomes
                // the rest pose.
                ApplyBicepTricepTransforms(lAnimatedBones, ref lTransformedBones);
                ApplyBicepTricepTransforms(rAnimatedBones, ref rTransformedBones);
               

                for (int i = 0; i < lStaticTransformedBones.Length; i++)
                    lStaticTransformedBones[i] = lTransformedBones[i];

                for (int i = 0; i < rStaticTransformedBones.Length; i++)
                    rStaticTransformedBones[i] = rTransformedBones[i];
            }
        }

        public void Initialise(CreatureData cData, BodyCovering bodyCovering, LimbPos bPosition, GeneticLimb gene)
        {
            this.Initialise(cData, bodyCovering, bPosition, gene.Type, gene.Size, gene.Bicep, gene.Tricep, gene.StepSize, gene.TipType, gene.TipScale, 0f);
        }

        /// <summary>
        /// Needs Initialise first; for Type 0 only the zero shoulderToAnkle from Initialise is
        /// kept.
        /// </summary>
        public void InitialiseSizes()
        {
            if (Type!=0)
            {
                Matrix lAnkleToShoulder = lAnimatedBones[0];
                Matrix lShoulderToAnkle = lAnimatedBones[lAnimatedBones.Length - 1];
                // Multiplies the last bone by each parent down to bone 0, placing the limb's end
                // in model space.
                for (int j = lAnimatedBones.Length - 2; j >= 0; j--)
                {
                    lShoulderToAnkle *= lAnimatedBones[j];
                }

                // Vertical drop from bone 0 to that end, scaled by Size, using whatever pose
                // lAnimatedBones holds at call time.
                shoulderToAnkle = (lAnkleToShoulder.Translation.Y - lShoulderToAnkle.Translation.Y) * Size;

                // Example: pivot height 0.4 and tip scale 1 give ankleToGround 1.0.
                ankleToGround = LimbTip.PivotHeight * LimbTip.scale * 2.5f;
                shoulderToGround = shoulderToAnkle + ankleToGround;
            }
        }

        /// <summary>
        /// Uses lTransformedBones, so Initialise must have run; Type 0 resets all three bones
        /// instead.
        /// </summary>
        public void InitialiseSkeleton(Bone torsoBone, float shoulderScaling, Vector3 pivotOffset, float scaleValue)
        {
            if (Type != 0)
            {
                
                // The pivot offset is scaled uniformly, then its X is widened again by
                // shoulderScaling.
                Vector3 newPivotOffset = pivotOffset*scaleValue;
                newPivotOffset.X = newPivotOffset.X * shoulderScaling;

                Matrix rotationMatrix = Matrix.CreateRotationZ(Rotation);

                Vector3 rightTransformed = (lTransformedBones[1] * lTransformedBones[0]).Right;
                rightTransformed.Z = -rightTransformed.Z; // - because creatures face the -ive Z axis

                rightTransformed.Normalize();

                // Turning by Rotation about Z matches the rotation ApplyBicepTricepTransforms
                // applies to bone 0.
                rightTransformed = Vector3.TransformNormal(rightTransformed, rotationMatrix);

                //calculate all size and skeleton variables
                Matrix bicepBoneMatrix = lTransformedBones[2] * lTransformedBones[1] * lTransformedBones[0];

                // Distance from the model origin to bone 2 through the composed bones 0 to 2.
                float bicepLimbLength = (bicepBoneMatrix).Translation.Length();

                Vector3 rightTransformedBicep = (lTransformedBones[2] * lTransformedBones[1] * lTransformedBones[0]).Right;
                rightTransformedBicep.Z = -rightTransformedBicep.Z; // - because creatures face the -ive Z axis

                rightTransformedBicep.Normalize();

                rightTransformedBicep = Vector3.TransformNormal(rightTransformedBicep, rotationMatrix);
                


                // Composes the bones from the last down to index 3, then onto bicepBoneMatrix,
                // giving the limb's far end in model space.
                Matrix tricepBoneMatrix = lTransformedBones[lTransformedBones.Length - 1];
                for (int i = lTransformedBones.Length - 2; i > 2; i--)
                    tricepBoneMatrix *= lTransformedBones[i];

                tricepBoneMatrix *= bicepBoneMatrix;

                
                // Distance from bone 2's position to the far end.
                float tricepLimbLength =(tricepBoneMatrix-bicepBoneMatrix).Translation.Length();

                //initialise bones
                Bones[0].InitialiseBoneStructure(torsoBone, newPivotOffset, shoulderCrossSection, bodyCovering);
                // Bones[1] takes the first segment length and Bones[2] the second, each scaled by
                // scaleValue and size.
                Bones[1].InitialiseBoneStructure(Bones[0], rightTransformed * bicepLimbLength * scaleValue * size, tricepCrossSection, bodyCovering);
                // With fewer than four model bones there is no segment past bone 2, so Bones[2] is
                // reset.
                if (lTransformedBones.Length >= 4)
                    Bones[2].InitialiseBoneStructure(Bones[1], rightTransformedBicep * tricepLimbLength * scaleValue * size, bicepCrossSection, bodyCovering);
                else
                    Bones[2].Reset();

                Bones[0].torsoFulcrum = true;
                
                Bones[0].debugColour = new Vector3(1f, 1f, 0f);
                Bones[1].debugColour = new Vector3(1f, 0f, 1f);
                Bones[2].debugColour = new Vector3(0f, 1f, 1f);
            }
            else
            {
                Bones[0].Reset();
                Bones[1].Reset();
                Bones[2].Reset();
            }

            CalculateSolids(Type!=0);
        }

        /// <summary>
        /// Example: torsoRotation 30 and j 1 give sin(30°) × 50 = 25.
        /// </summary>
        public void InitialiseShoulderToCentreOfMass(float torsoRotation, int j)
        {
            shoulderToCentreOfMass = (float)Math.Sin(MathHelper.ToRadians(torsoRotation)*j) * 50f;
        }

        public void SetWorldMatrices(float torsoWidth, float torsoHeight, Vector3 limbTranslation1, Vector3 limbTranslation2, float torsoRotation)
        {
            this.torsoWidth = torsoWidth;
            this.torsoHeight = torsoHeight;

            

            // Plane built from three points: the first lies in z = 0, so its reflection flips Z;
            // the second lies in x = 0, so it also flips X, mirroring the right limb across the
            // body.
            Plane mirrorLimbPlane1 = new Plane(Vector3.Left, Vector3.Up, Vector3.Zero);
            Plane mirrorLimbPlane2 = new Plane(Vector3.Forward, Vector3.Up, Vector3.Zero);
            Matrix torsoRotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(torsoRotation));
            
            // The offset's X is scaled by torsoWidth and then turned about X by torsoRotation
            // degrees; e.g. (0.5, 1, 2) with width 4 becomes (2, 1, 2) before rotation.
            worldMatrix1 = Matrix.CreateScale(Size) *
                            Matrix.CreateReflection(mirrorLimbPlane1)
                            * Matrix.CreateTranslation(Vector3.Transform(new Vector3(limbTranslation1.X * torsoWidth, limbTranslation1.Y, limbTranslation1.Z), torsoRotationMatrix));

            worldMatrix2 = Matrix.CreateScale(Size) *
                            Matrix.CreateReflection(mirrorLimbPlane1)
                            * Matrix.CreateReflection(mirrorLimbPlane2)
                            * Matrix.CreateTranslation(Vector3.Transform(new Vector3(limbTranslation2.X * torsoWidth, limbTranslation2.Y, limbTranslation2.Z), torsoRotationMatrix));
        }

        public float LimbMotionOffset { get; private set; }
        public void UpdateAnimation(CreatureFSM fSM, float walkSpeed, float gSize, bool advanceAnimation, float gameSpeedMultiplier)
        {

            if (Type != 0)
            {
                // Rebuilding from the animated pose on each call keeps the scaling from
                // accumulating across updates.
                ApplyBicepTricepTransforms(lAnimatedBones, ref lTransformedBones);
                ApplyBicepTricepTransforms(rAnimatedBones, ref rTransformedBones);
                
                for (int i = 0; i < lTransformedBones.Length; i++)
                {
                    // walkStepSize 0 keeps the rest pose and 1 the full clip pose; 0.4 moves 40%
                    // of the way.
                    lTransformedBones[i] = Matrix.Lerp(lStaticTransformedBones[i], lTransformedBones[i], walkStepSize);
                    rTransformedBones[i] = Matrix.Lerp(rStaticTransformedBones[i], rTransformedBones[i], walkStepSize);
                }

                LimbMotionOffset = 0f;
                if ((this.isLeg) && (TouchesGround))
                {
                    // Example: width 1, height 2, Rotation 0 gives 1 × 25 × 105 × 0.01 = 26.25,
                    // times the sine; at progress 0.25 that is -26.25.
                    LimbMotionOffset = MathHelper.Min(torsoWidth, torsoHeight) * 25f * ((90f - Math.Abs(Rotation))+15f) *  0.01f * (float)Math.Sin(-CurrentAnimationProgress * MathHelper.Pi * 2f);

                    // The two sides shift their root bones in opposite directions by the same
                    // amount.
                    lTransformedBones[0] *= Matrix.CreateTranslation(Vector3.Up * LimbMotionOffset);
                    rTransformedBones[0] *= Matrix.CreateTranslation(Vector3.Down * LimbMotionOffset);
                }

                Array.Copy(lTransformedBones, lDrawnBones, lDrawnBones.Length);
                Array.Copy(rTransformedBones, rDrawnBones, rDrawnBones.Length);

                lAPlayer.SetBoneTransforms(lDrawnBones);
                rAPlayer.SetBoneTransforms(rDrawnBones);
            }
        }

        /// <summary>
        /// Legs only advance while in ground contact; other limbs always advance.
        /// </summary>
        public void RunWalkAnimation(float moveSpeed, float gSize, float gameSpeedMultiplier, bool isRunning)
        {
            if (TouchesGround || !isLeg)
            {
                float actualGSize = gSize;
                if (isRunning)
                {
                    // The raw clip pose replaces the drawn pose set by UpdateAnimation before the
                    // clip is stepped.
                    lAPlayer.SetBoneTransforms(lAnimatedBones);
                    rAPlayer.SetBoneTransforms(rAnimatedBones);
                    // Ticks = (1e6 / Size) / gSize × moveSpeed / stepSize × multiplier; e.g. Size
                    // 2, gSize 1, speed 1, step 0.5, multiplier 1 gives 1,000,000 ticks = 0.1 s,
                    // and walking's halved step size doubles that.
                    lAPlayer.UpdateBoneTransforms(new TimeSpan((long)((1000000f / Size) / actualGSize * moveSpeed / runStepSize * gameSpeedMultiplier)), true);
                    rAPlayer.UpdateBoneTransforms(new TimeSpan((long)((1000000f / Size) / actualGSize * moveSpeed / runStepSize * gameSpeedMultiplier)), true);
                }
                else
                {
                    lAPlayer.SetBoneTransforms(lAnimatedBones);
                    rAPlayer.SetBoneTransforms(rAnimatedBones);
                    lAPlayer.UpdateBoneTransforms(new TimeSpan((long)((1000000f / Size) / actualGSize * moveSpeed / walkStepSize * gameSpeedMultiplier)), true);
                    rAPlayer.UpdateBoneTransforms(new TimeSpan((long)((1000000f / Size) / actualGSize * moveSpeed / walkStepSize * gameSpeedMultiplier)), true);
                }

                lAnimatedBones = lAPlayer.BoneTransforms;
                rAnimatedBones = rAPlayer.BoneTransforms;
            }
        }

        /// <summary>
        /// Copies the clip pose, then thins or thickens the bones between the root and the last
        /// bone in their local Y and Z.
        /// </summary>
        private void ApplyBicepTricepTransforms(Matrix[] AnimatedBones, ref Matrix[] TransformedBones)
        {
            for (int i = 0; i < AnimatedBones.Length; i++)
            {
                TransformedBones[i] = AnimatedBones[i];                
            }

            {
                // Second-to-last bone gets the full bicep / size scale.
                TransformedBones[TransformedBones.Length - 2] = TransformMatrix.CreateLocalScale(TransformedBones[TransformedBones.Length - 2], new Vector3(1f, bicep / size, bicep / size), true);


                // Example with six bones, bicep 0.5, tricep 0.3, size 1: bone 4 gets 0.5, bone 3
                // 0.4, bone 2 0.35, bone 1 0.3.
                for (int i = TransformedBones.Length - 3; i > 0; i--)
                {
                    //go down the limb, start with the Bicep, reduce (or increase) the bone scale by the bicep size 
                    //for those bones in between, transition smoothly from the bicep size to the tricep size
                    float lerp = MathHelper.Lerp(tricep / size, bicep / size, (float)(i - 1) / (TransformedBones.Length - 2));
                    TransformedBones[i] = TransformMatrix.CreateLocalScale(TransformedBones[i], new Vector3(1f, lerp, lerp), true);
            
                    //for the bones above, undo the size adjust to make a uniform cuff around the very end of the limb.
                    for (int j = i + 1; j <= TransformedBones.Length - 2; j++)
                    {
                        // Each scale is undone on every bone further down, so each bone ends with
                        // only its own factor.
                        TransformedBones[j] = TransformMatrix.CreateLocalScale(TransformedBones[j], new Vector3(1f, 1f / lerp, 1f / lerp), false);
                    }
                }

                
            }

            // Applied after the loop, so bone 0 gets no cross-section scale; it is doubled and
            // turned by Rotation about Z.
            TransformedBones[0] *= Matrix.CreateScale(2f) * Matrix.CreateRotationZ(Rotation);
        }
        public void DrawWithoutStateBatching(GraphicsDevice device, CameraMatrices cameraMatrices, Vector3 highlightTint)
        {
            beingDrawn = true;
            if (Type != 0)
            {
                // One call draws both sides with their own skin transforms.
                model.DrawTwiceWithoutStatebatching(device, cameraMatrices.viewMatrix, cameraMatrices.projectionMatrix, lAPlayer.SkinTransforms, rAPlayer.SkinTransforms,
                    bodyCovering.ColourTexture, bodyCovering.Texture, bodyCovering.PrimaryColour.RGBVector, bodyCovering.SecondaryColour.RGBVector, highlightTint);

                lTip.heightValue = float.MaxValue;
                lTip.DrawWithoutStateBatching(rAPlayer, cameraMatrices, rAPlayer.worldTransform, highlightTint);
                lTip.DrawWithoutStateBatching(lAPlayer, cameraMatrices, lAPlayer.worldTransform, highlightTint);
            }
        }

        public void GenerateDebugPrimitives(GraphicsDevice GraphicsDevice)
        {
            // Spheres of diameter 1 with tessellation 5, one per centre-of-mass factor.
            ankleToGround_debug = new Primitives3D.SpherePrimitive(GraphicsDevice, 1f, 5);
            shoulderToCentreOfMass_debug = new Primitives3D.SpherePrimitive(GraphicsDevice, 1f, 5);
            shoulderToAnkle_debug = new Primitives3D.SpherePrimitive(GraphicsDevice, 1f, 5);
        }
        /// <summary>
        /// Each side's limb matrix is composed with the creature's world matrix before skin
        /// transforms are built from the drawn bones.
        /// </summary>
        public void UpdatePosition(Matrix creatureWorldMatrix, float actualSize, Matrix orientation)
        {
            if (Type != 0)
            {
                lAPlayer.UpdateWorldTransforms(worldMatrix1 * creatureWorldMatrix);
                rAPlayer.UpdateWorldTransforms(worldMatrix2 * creatureWorldMatrix);
                // The tip is scaled by actualSize and turned -90° about X before the creature's
                // orientation.
                LimbTip.RotationMatrix = Matrix.CreateScale(actualSize) * Matrix.CreateRotationX(-MathHelper.PiOver2)*orientation;
                lAPlayer.UpdateSkinTransforms();
                rAPlayer.UpdateSkinTransforms();
            }
        }
    }
}
