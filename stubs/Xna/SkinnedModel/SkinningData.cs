// Stand-in for the n_SkinnedModel skinning library (SkinningData, AnimationClip, Keyframe): written from the game's calls; the skeleton and clips a skinned model carries in Model.Tag.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace n_SkinnedModel
{
    public class SkinningData
    {
        /// <param name="bindPose">Each bone's rest transform, relative to its parent.</param>
        /// <param name="inverseBindPose">The inverse of each bone's absolute rest transform.</param>
        /// <param name="skeletonHierarchy">Each bone's parent index (-1 for the root); parents come first.</param>
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        public List<Matrix> BindPose { get; private set; }
        public List<Matrix> InverseBindPose { get; private set; }
        public List<int> SkeletonHierarchy { get; private set; }
    }

    public class AnimationClip
    {
        /// <summary>
        /// The keyframes are kept in time order (keyframes at the same time keep their order).
        /// </summary>
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes.OrderBy(k => k.Time).ToList();
        }

        public TimeSpan Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }
    }

    /// <summary>
    /// One bone's transform, relative to its parent, from a point in time on.
    /// </summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }
    }
}
