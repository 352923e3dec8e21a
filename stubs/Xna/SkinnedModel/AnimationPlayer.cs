// Stand-in for the n_SkinnedModel skinning library (AnimationPlayer): written from the game's calls; plays a clip's keyframes on the first N bones of a skeleton and composes world and skin transforms.
using System;
using Microsoft.Xna.Framework;

namespace n_SkinnedModel
{
    public class AnimationPlayer
    {
        private Matrix[] boneTransforms;
        private readonly Matrix[] worldTransforms;
        private readonly Matrix[] skinTransforms;
        private SkinningData skinningData;

        /// <summary>
        /// The root transform last given to UpdateWorldTransforms.
        /// </summary>
        public Matrix worldTransform = Matrix.Identity;

        /// <summary>
        /// The player works on the first boneCount bones of whatever skeleton it is given.
        /// </summary>
        public AnimationPlayer(int boneCount)
        {
            boneTransforms = new Matrix[boneCount];
            worldTransforms = new Matrix[boneCount];
            skinTransforms = new Matrix[boneCount];
            for (int i = 0; i < boneCount; i++)
                boneTransforms[i] = worldTransforms[i] = skinTransforms[i] = Matrix.Identity;
        }

        public AnimationClip CurrentClip { get; private set; }
        public TimeSpan CurrentTime { get; private set; }

        /// <summary>
        /// The bones' transforms relative to their parents. This is the player's own array (or
        /// the one last given to SetBoneTransforms), not a copy.
        /// </summary>
        public Matrix[] BoneTransforms { get { return boneTransforms; } }
        public Matrix[] SkinTransforms { get { return skinTransforms; } }

        /// <summary>
        /// Takes the skeleton and puts the bones in its bind pose.
        /// </summary>
        public void Initialise(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            for (int i = 0; i < boneTransforms.Length && i < skinningData.BindPose.Count; i++)
                boneTransforms[i] = skinningData.BindPose[i];
        }

        /// <summary>
        /// Plays the clip from its start, posing the bones as at time 0.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            CurrentClip = clip;
            CurrentTime = TimeSpan.Zero;
            PoseAtCurrentTime();
        }

        /// <summary>
        /// Moves to a time (or by it, when relativeToCurrentTime) and poses the bones. Time wraps
        /// round the clip's duration, so the clip loops.
        /// </summary>
        public void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (CurrentClip == null)
                throw new InvalidOperationException("AnimationPlayer.UpdateBoneTransforms needs StartClip first.");
            long ticks = relativeToCurrentTime ? CurrentTime.Ticks + time.Ticks : time.Ticks;
            long duration = CurrentClip.Duration.Ticks;
            if (duration > 0)
            {
                ticks %= duration;
                if (ticks < 0)
                    ticks += duration;
            }
            else
                ticks = 0;
            CurrentTime = new TimeSpan(ticks);
            PoseAtCurrentTime();
        }

        /// <summary>
        /// Each bone takes its latest keyframe at or before the current time; a bone with none
        /// yet stays in the bind pose.
        /// </summary>
        private void PoseAtCurrentTime()
        {
            for (int i = 0; i < boneTransforms.Length && i < skinningData.BindPose.Count; i++)
                boneTransforms[i] = skinningData.BindPose[i];
            foreach (Keyframe keyframe in CurrentClip.Keyframes)
            {
                if (keyframe.Time > CurrentTime)
                    break;
                if (keyframe.Bone < boneTransforms.Length)
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
            }
        }

        /// <summary>
        /// Uses the given array as the bones' transforms from now on (kept, not copied).
        /// </summary>
        public void SetBoneTransforms(Matrix[] boneTransforms)
        {
            this.boneTransforms = boneTransforms;
        }

        /// <summary>
        /// Composes each bone with its parents' and the root transform.
        /// </summary>
        public void UpdateWorldTransforms(Matrix rootTransform)
        {
            worldTransform = rootTransform;
            for (int i = 0; i < worldTransforms.Length; i++)
            {
                int parent = skinningData.SkeletonHierarchy[i];
                worldTransforms[i] = boneTransforms[i] * (parent < 0 ? rootTransform : worldTransforms[parent]);
            }
        }

        /// <summary>
        /// The transforms that move each bind-pose vertex to where its bone now is.
        /// </summary>
        public void UpdateSkinTransforms()
        {
            for (int i = 0; i < skinTransforms.Length; i++)
                skinTransforms[i] = skinningData.InverseBindPose[i] * worldTransforms[i];
        }
    }
}
