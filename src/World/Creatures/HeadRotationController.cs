/*
 * Turns high-level gaze requests into a head rotation matrix and eye rotation for a skinned
 * creature model. Behaviour calls such as LookAt, Graze or LookAroundIdly set a target look
 * direction (and optionally a neck target), and NodHead or ScanArea then add offsets to it.
 * UpdateAnimation eases the current head, eye and neck values toward those targets each frame,
 * while UpdateAnimationFast snaps straight to the target. LookAt and LookAtPlayer aim from the
 * head position cached by the previous UpdateAnimation call, so that call has to have run at least
 * once for them to aim from the head.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using n_SkinnedModel;

namespace SpeciesALRE.World.Creatures
{
    public class HeadRotationController
    {
        /// <summary>
        /// Countdown for looking at the player: LookAtPlayer and UpdateAnimation each take 0.04
        /// off, UpdateAnimation only while it is at or below 15, and any negative value snaps back
        /// to 20. From 0 it goes to -0.04 on one update and to 20 on the next, where it waits until
        /// LookAtPlayer calls bring it to 15.
        /// </summary>
        public float lookingAtPlayer = 0;
        private Vector3 currentLookDirection = Vector3.Forward;
        private Vector3 targetLookDirection = Vector3.Forward;

        private Vector3 targetEyeDirection = Vector3.Forward;

        private Vector3 idleLookDirection = Vector3.Forward;
        private Vector3 idleEyeDirection = Vector3.Forward;

        private Vector3 currentEyeDirection = Vector3.Forward;

        /// <summary>
        /// Latch so LookAroundIdly picks only one random direction per time window.
        /// </summary>
        private bool changedLookDirection = false;

        public float currentNeckRotation = 0f;

        public Vector3 targetHeadPosition = Vector3.Zero;

        public HeadRotationController()
        {
        }

        private Matrix rotationMatrix;
        public Matrix RotationMatrix { get { return rotationMatrix; } }
        private Quaternion eyeDirection;
        public Quaternion EyeDirection { get { return eyeDirection; } }

        /// <summary>
        /// Null means no neck turn is wanted and the neck relaxes toward its default rotation; set
        /// by LookAt, Graze and LookAtPlayer, cleared by LookAroundIdly.
        /// </summary>
        private Vector3? targetNeckDirection;
        private Vector3 absoluteHeadPosition;

        public Vector3 CurrentLookDirection
        {
            get { return currentLookDirection; }
            set { currentLookDirection = value; }
        }
        public Vector3 TargetLookDirection
        {
            get { return targetLookDirection; }
            set { targetLookDirection = value; }
        }

        public void UpdateAnimation(AnimationPlayer neckAPlayer, Matrix creatureWorldMatrix, Matrix orientationMatrix, Vector3 cameraPosition, float defaultNeckRotation, bool isSleeping)
        {
            // Chains the two neck bones with the player's world transform to get the head's world
            // position, used as the origin for LookAt and LookAtPlayer.
            absoluteHeadPosition = (neckAPlayer.BoneTransforms[1] * neckAPlayer.BoneTransforms[0] * neckAPlayer.worldTransform).Translation;
            Vector3 position = neckAPlayer.worldTransform.Translation;
            // Zeroed here and then filled from the look target plus the idle eye offset.
            targetEyeDirection = Vector3.Zero;
            
          

            TargetLookDirection = ManipulateTargetLookDirection(creatureWorldMatrix, orientationMatrix);

            if (lookingAtPlayer < 0)
                lookingAtPlayer = 20;

            if (lookingAtPlayer <= 15 && lookingAtPlayer != 20)
                lookingAtPlayer -= 0.04f;

            if (targetEyeDirection == Vector3.Zero)
                targetEyeDirection = targetLookDirection + idleEyeDirection;

            // The eyes ease at 0.45 per frame against 0.15 for the head, so they reach a new
            // target well before the head does.
            CurrentLookDirection = Vector3.Lerp(CurrentLookDirection, TargetLookDirection, 0.15f);
            currentEyeDirection = Vector3.Lerp(currentEyeDirection, targetEyeDirection, 0.45f);

            if(targetNeckDirection != null)
            {
                float maxRight = -MathHelper.PiOver4;
                float maxLeft = MathHelper.PiOver4;

                float yValue = targetNeckDirection.Value.Y;
                float maxTurnRotation = maxRight;
                if (yValue > 0)
                    maxTurnRotation = maxLeft;
                else if (yValue == 0)
                    maxTurnRotation = currentNeckRotation;

                // Turn speed grows with the vertical part of the neck target: Y of 5 gives 0.04 of
                // the way toward +π/4 per frame, Y under 1 gives zero, and Y of 20 gives 0.19,
                // clamped to 0.15.
                yValue = Math.Abs(yValue * 0.01f) - 0.01f;
                if (yValue < 0)
                    yValue = 0;

                currentNeckRotation = MathHelper.Lerp(currentNeckRotation, maxTurnRotation, MathHelper.Clamp(yValue, -0.15f, 0.15f));
            }
            else
            {
                currentNeckRotation = MathHelper.Lerp(currentNeckRotation, defaultNeckRotation, 0.1f);
            }

            // CreateLookAt builds a view matrix, whose rotation is the inverse of facing that
            // direction; inverting it below turns that into the head's orientation.
            Matrix lookAtMatrix = Matrix.CreateLookAt(Vector3.Zero, CurrentLookDirection, Vector3.Up);
            Vector3 scale, trans;
            Quaternion neckRotation;
            lookAtMatrix.Decompose(out scale, out neckRotation, out trans);

            Matrix eyeLookAtMatrix = Matrix.CreateLookAt(Vector3.Zero, currentEyeDirection, Vector3.Up);
            Quaternion eyeRot;
            eyeLookAtMatrix.Decompose(out scale, out eyeRot, out trans);

            // Row-vector order applies the -π/2 X tilt first, then the sleeping roll, then the
            // look orientation.
            rotationMatrix = Matrix.CreateRotationX(0);
            rotationMatrix *= Matrix.CreateRotationX(-MathHelper.Pi / 2);
            if (isSleeping)
                rotationMatrix *= Matrix.CreateRotationZ(MathHelper.Pi / 2);
            rotationMatrix *= Matrix.Invert(Matrix.CreateFromQuaternion(neckRotation));
            eyeDirection = eyeRot;
        }

        public void UpdateAnimationFast(Matrix creatureWorldMatrix, Matrix orientationMatrix, Vector3 cameraPosition)
        {
            // Passing Identity makes the second check use the fixed world Backward axis instead of
            // the creature's orientation.
            TargetLookDirection = ManipulateTargetLookDirection(creatureWorldMatrix, Matrix.Identity);
            CurrentLookDirection = TargetLookDirection;

            rotationMatrix = Matrix.CreateRotationX(-MathHelper.Pi / 2);
            rotationMatrix *= orientationMatrix;
        }

        private Vector3 ManipulateTargetLookDirection(Matrix creatureWorldMatrix, Matrix orientationMatrix)
        {
            // The stored target is normalised, so the thresholds below compare unit lengths.
            targetLookDirection.Normalize();

            // A dot above 0.6 means within about 53° of Backward; a target equal to Backward
            // becomes 3 × Backward. The result is not renormalised.
            if (Vector3.Dot(targetLookDirection, creatureWorldMatrix.Backward) > 0.6f)
            {
                targetLookDirection += creatureWorldMatrix.Backward * 2;
            }

            // When the target is within about 53° of the orientation's Backward axis, the
            // orientation's Forward is added to it.
            if (Vector3.Dot(TargetLookDirection, orientationMatrix.Backward) > 0.6f)
            {
                targetLookDirection += orientationMatrix.Forward;
            }
            return TargetLookDirection;
        }

        internal void LookForward(BodyPlan bodyPlan)
        {
            targetLookDirection = bodyPlan.orientation.Forward;
        }

        internal void LookAroundIdly(Matrix orientationMatrix, float totalSimulationTime)
        {
            // Time × 5 mod 20 is under 1 for 0.2 s out of every 4 s, so a new idle direction is
            // chosen at most once every 4 s.
            if (totalSimulationTime*5 % 20 < 1f)
            {
                if(!changedLookDirection)
                {                    
                    Vector3 randomDir = new Vector3(GameRandom.NextFloat() - 0.5f, GameRandom.NextFloat() - 0.5f, GameRandom.NextFloat() - 0.5f);
                    // Four times Forward outweighs the random offset, whose parts each come from
                    // NextFloat minus 0.5, so idle glances stay biased to the front.
                    idleLookDirection = randomDir + orientationMatrix.Forward *4 ;
                    idleEyeDirection = randomDir;
                    changedLookDirection = true;
                }
            }
            else
                changedLookDirection = false;


            targetLookDirection = idleLookDirection;
            targetEyeDirection = idleEyeDirection;

            targetNeckDirection = null;
        }

        internal void LookAt(Entity target)
        {
            targetLookDirection = target._positionWithHeight - absoluteHeadPosition;
            targetNeckDirection = targetLookDirection;
        }
        internal void Graze(Matrix orientationMatrix, float totalSimulationTime)
        {
            // The sine term runs from 0 to 2, so the head sweeps between straight down and
            // down-and-forward about every 1.26 s.
            targetLookDirection = Vector3.Down + orientationMatrix.Forward * (float)(Math.Sin(totalSimulationTime * 5) + 1);
            targetNeckDirection = targetLookDirection;
        }

        internal void LookAtPlayer(Vector3 cameraPosition)
        {
            targetLookDirection = cameraPosition - absoluteHeadPosition;

            lookingAtPlayer -= 0.04f;

            targetNeckDirection = targetLookDirection;
        }

        internal void NodHead(float totalSimulationTime)
        {
            // Adds to whatever target was already set, so it must run after the call that sets the
            // base direction; the dip reaches 40% of that target's length.
            targetLookDirection += Vector3.Down * (float)Math.Sin(totalSimulationTime * 5) * targetLookDirection.Length() * 0.4f;
        }

        internal void ScanArea(Matrix orientationMatrix, float totalSimulationTime)
        {
            // At a length of 40 the forward push outweighs an earlier normalised target, and the
            // sideways term, up to equal size, swings the gaze up to 45° each side about every 2.1
            // s.
            targetLookDirection += orientationMatrix.Forward*40;
            targetLookDirection += orientationMatrix.Left * (float)Math.Sin(totalSimulationTime * 3) * 40;

        }
    }
}
