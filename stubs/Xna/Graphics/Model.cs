// Stand-in for XNA 3.1 (Model, ModelMesh, ModelBone and their collections): written from the game's calls; keeps the bone hierarchy and Tag, and drawing a mesh draws nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        /// <summary>
        /// Bones must be listed parents first, as a model's bones are.
        /// </summary>
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
        }

        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }
        public object Tag { get; set; }

        /// <summary>
        /// Each bone's transform composed with all its parents', in bone order.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    public class ModelBone
    {
        internal ModelBone(string name, int index, ModelBone parent, Matrix transform)
        {
            Name = name;
            Index = index;
            Parent = parent;
            Transform = transform;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }

        /// <summary>
        /// Relative to the parent bone.
        /// </summary>
        public Matrix Transform { get; set; }
    }

    public class ModelMesh
    {
        internal ModelMesh(string name, ModelBone parentBone, IList<Effect> effects)
        {
            Name = name;
            ParentBone = parentBone;
            Effects = new ModelEffectCollection(effects);
        }

        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public ModelEffectCollection Effects { get; private set; }

        public void Draw()
        {
        }
    }

    public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones) : base(bones) { }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects) : base(effects) { }
    }
}
