// Stand-in for XNA 3.1 (ContentManager): written from the game's calls; the art is missing, so Load hands out one blank placeholder per asset name, all made in CreatePlaceholder.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using n_SkinnedModel;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        /// <summary>
        /// Bones in the placeholder model: the torso's count, the most any body part asks for
        /// (a limb's player takes the first 6, a tail's all of them).
        /// </summary>
        private const int PlaceholderBoneCount = 15;

        private readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = string.Empty;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        /// <summary>
        /// The same name (whatever its slashes or case) gives the same object until Unload.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            string key = assetName.Replace('/', '\\').ToLowerInvariant();
            while (key.StartsWith(".\\"))
                key = key.Substring(2);
            object asset;
            if (!loadedAssets.TryGetValue(key, out asset))
            {
                asset = CreatePlaceholder(typeof(T), key);
                loadedAssets.Add(key, asset);
            }
            return (T)asset;
        }

        public virtual void Unload()
        {
            loadedAssets.Clear();
        }

        /// <summary>
        /// The one place placeholders are made. Textures are blank and sized for their use: 16x16
        /// for check boxes, spinners and arrows, 64x32 for the small buttons (a button with no size
        /// takes its sprite's), 64x64 for the rest. A model has no meshes and a chain of bones with
        /// a still "Take 001" clip in its Tag. Any other type is read by its ContentTypeReader from
        /// a zero-filled stream.
        /// </summary>
        private object CreatePlaceholder(Type type, string key)
        {
            IGraphicsDeviceService service = ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            GraphicsDevice device = service == null ? null : service.GraphicsDevice;

            if (type == typeof(Texture2D))
            {
                if (key.Contains("checkbox") || key.Contains("spinner") || key.Contains("arrow"))
                    return new Texture2D(device, 16, 16, 1, TextureUsage.None, SurfaceFormat.Color);
                if (key.Contains("smlbuttons\\ui_button"))
                    return new Texture2D(device, 64, 32, 1, TextureUsage.None, SurfaceFormat.Color);
                return new Texture2D(device, 64, 64, 1, TextureUsage.None, SurfaceFormat.Color);
            }
            if (type == typeof(Model))
                return CreateBoneChainModel();
            if (type == typeof(SpriteFont))
                return new SpriteFont();
            if (type == typeof(Effect))
                return new Effect(device);
            if (type == typeof(SoundEffect))
                return new SoundEffect();
            if (type == typeof(Song))
                return new Song(TimeSpan.FromMinutes(3));

            Type readerBase = typeof(ContentTypeReader<>).MakeGenericType(type);
            foreach (Type readerType in type.Assembly.GetTypes())
            {
                if (readerType.IsAbstract || !readerBase.IsAssignableFrom(readerType))
                    continue;
                ContentTypeReader reader = (ContentTypeReader)Activator.CreateInstance(readerType, true);
                using (ContentReader input = new ContentReader(this, new MemoryStream(new byte[4096])))
                    return reader.ReadAsset(input, null);
            }
            throw new NotSupportedException("No placeholder or ContentTypeReader for " + type.Name + " asset \"" + key + "\".");
        }

        /// <summary>
        /// Each bone runs along its own X axis, as the game reads a segment's direction from
        /// Right: bone 0 turns X to point down, and every later bone sits one unit along its
        /// parent's X, so the chain hangs down. The clip holds that bind pose at time 0 over a
        /// one-second duration.
        /// </summary>
        private static Model CreateBoneChainModel()
        {
            List<ModelBone> bones = new List<ModelBone>();
            List<Matrix> bindPose = new List<Matrix>();
            List<Matrix> inverseBindPose = new List<Matrix>();
            List<int> skeletonHierarchy = new List<int>();
            List<Keyframe> keyframes = new List<Keyframe>();
            Matrix absolute = Matrix.Identity;

            for (int i = 0; i < PlaceholderBoneCount; i++)
            {
                Matrix offset = i == 0 ? Matrix.CreateRotationZ(-MathHelper.PiOver2) * Matrix.CreateTranslation(0f, -1f, 0f) : Matrix.CreateTranslation(1f, 0f, 0f);
                absolute = offset * absolute;
                bones.Add(new ModelBone("Bone" + i, i, i == 0 ? null : bones[i - 1], offset));
                bindPose.Add(offset);
                inverseBindPose.Add(Matrix.Invert(absolute));
                skeletonHierarchy.Add(i - 1);
                keyframes.Add(new Keyframe(i, TimeSpan.Zero, offset));
            }

            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            clips.Add("Take 001", new AnimationClip(TimeSpan.FromSeconds(1), keyframes));
            Model model = new Model(bones, new List<ModelMesh>());
            model.Tag = new SkinningData(clips, bindPose, inverseBindPose, skeletonHierarchy);
            return model;
        }
    }
}
