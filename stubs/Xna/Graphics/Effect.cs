// Stand-in for XNA 3.1 (Effect, BasicEffect and their parameters, techniques and passes): written from the game's calls; no shader runs, parameters keep the last value set, and any name asked for exists.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = Techniques[0];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    /// <summary>
    /// A named value. Parameters named like sample arrays (…Weights, …Offsets) have 15 elements,
    /// the size of the blur kernels the game fills; all others are single values.
    /// </summary>
    public class EffectParameter
    {
        private object value;

        internal EffectParameter(string name, int elementCount)
        {
            Name = name;
            Elements = new EffectParameterCollection();
            for (int i = 0; i < elementCount; i++)
                Elements.Add(new EffectParameter(name + "[" + i + "]", 0));
        }

        public string Name { get; private set; }
        public EffectParameterCollection Elements { get; private set; }

        public void SetValue(bool value) { this.value = value; }
        public void SetValue(int value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        public void SetValue(float[] value) { this.value = (float[])value.Clone(); }
        public void SetValue(Vector2 value) { this.value = value; }
        public void SetValue(Vector2[] value) { this.value = (Vector2[])value.Clone(); }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Vector4[] value) { this.value = (Vector4[])value.Clone(); }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Matrix[] value) { this.value = (Matrix[])value.Clone(); }
        public void SetValue(Texture value) { this.value = value; }

        public bool GetValueBoolean() { return (bool)value; }
        public int GetValueInt32() { return (int)value; }
        public float GetValueSingle() { return (float)value; }
        public float[] GetValueSingleArray(int count) { return Take((float[])value, count); }
        public Vector2 GetValueVector2() { return (Vector2)value; }
        public Vector2[] GetValueVector2Array(int count) { return Take((Vector2[])value, count); }
        public Vector3 GetValueVector3() { return (Vector3)value; }
        public Vector4 GetValueVector4() { return (Vector4)value; }
        public Vector4[] GetValueVector4Array(int count) { return Take((Vector4[])value, count); }
        public Matrix GetValueMatrix() { return (Matrix)value; }
        public Matrix[] GetValueMatrixArray(int count) { return Take((Matrix[])value, count); }
        public Texture2D GetValueTexture2D() { return (Texture2D)value; }

        private static T[] Take<T>(T[] values, int count)
        {
            T[] result = new T[count];
            System.Array.Copy(values, result, count);
            return result;
        }
    }

    public class EffectParameterCollection : IEnumerable<EffectParameter>
    {
        private readonly List<EffectParameter> parameters = new List<EffectParameter>();

        public int Count { get { return parameters.Count; } }

        public EffectParameter this[int index] { get { return parameters[index]; } }

        /// <summary>
        /// The parameter of that name, made on first request.
        /// </summary>
        public EffectParameter this[string name]
        {
            // Unlike XNA, where a name the effect does not declare gives null, any name yields a
            // parameter here, so a misspelt name never fails and only stores a value nobody reads.
            get
            {
                EffectParameter parameter = parameters.Find(p => p.Name == name);
                if (parameter == null)
                {
                    parameter = new EffectParameter(name, name.EndsWith("Weights") || name.EndsWith("Offsets") ? 15 : 0);
                    parameters.Add(parameter);
                }
                return parameter;
            }
        }

        internal void Add(EffectParameter parameter) { parameters.Add(parameter); }

        public IEnumerator<EffectParameter> GetEnumerator() { return parameters.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            Name = name;
            Passes = new EffectPassCollection();
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public class EffectPass
    {
        internal EffectPass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Empty, whereas in XNA a pass's Begin applies that pass's shaders and states to the
        /// device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    /// <summary>
    /// Techniques by index or name; one asked for that does not exist yet is made.
    /// </summary>
    public class EffectTechniqueCollection : IEnumerable<EffectTechnique>
    {
        private readonly List<EffectTechnique> items = new List<EffectTechnique>();

        public int Count { get { return items.Count; } }

        public EffectTechnique this[int index]
        {
            get
            {
                while (items.Count <= index)
                    items.Add(new EffectTechnique("Technique" + items.Count));
                return items[index];
            }
        }

        public EffectTechnique this[string name]
        {
            // Unlike XNA, where an unknown technique name gives null, a new technique with one
            // pass is added and returned.
            get
            {
                EffectTechnique item = items.Find(t => t.Name == name);
                if (item == null)
                    items.Add(item = new EffectTechnique(name));
                return item;
            }
        }

        public IEnumerator<EffectTechnique> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Passes by index or name; one asked for that does not exist yet is made. Every technique
    /// starts with one pass.
    /// </summary>
    public class EffectPassCollection : IEnumerable<EffectPass>
    {
        private readonly List<EffectPass> items = new List<EffectPass> { new EffectPass("P0") };

        public int Count { get { return items.Count; } }

        public EffectPass this[int index]
        {
            get
            {
                while (items.Count <= index)
                    items.Add(new EffectPass("P" + items.Count));
                return items[index];
            }
        }

        public EffectPass this[string name]
        {
            get
            {
                EffectPass item = items.Find(p => p.Name == name);
                if (item == null)
                    items.Add(item = new EffectPass(name));
                return item;
            }
        }

        public IEnumerator<EffectPass> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The fixed-function effect of model meshes: keeps the matrices, fog, colours and lights.
    /// </summary>
    public class BasicEffect : Effect
    {
        internal BasicEffect(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            DirectionalLight0 = new BasicDirectionalLight();
            DirectionalLight1 = new BasicDirectionalLight();
            DirectionalLight2 = new BasicDirectionalLight();
        }

        /// <summary>
        /// The public 3.1 constructor; the pool of shared parameters is not used.
        /// </summary>
        public BasicEffect(GraphicsDevice graphicsDevice, EffectPool effectPool)
            : this(graphicsDevice)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool VertexColorEnabled { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public bool FogEnabled { get; set; }
        public Vector3 FogColor { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
        public bool LightingEnabled { get; set; }
        public BasicDirectionalLight DirectionalLight0 { get; private set; }
        public BasicDirectionalLight DirectionalLight1 { get; private set; }
        public BasicDirectionalLight DirectionalLight2 { get; private set; }

        /// <summary>
        /// Turns lighting and the three directional lights on.
        /// </summary>
        public void EnableDefaultLighting()
        {
            // Only switches the lights on: XNA also sets the ambient colour and gives the three
            // lights their own directions and colours, which here keep the constructor's values.
            LightingEnabled = true;
            DirectionalLight0.Enabled = DirectionalLight1.Enabled = DirectionalLight2.Enabled = true;
        }
    }

    /// <summary>
    /// Parameters shared between effects; nothing is shared here.
    /// </summary>
    public class EffectPool
    {
    }

    public class BasicDirectionalLight
    {
        internal BasicDirectionalLight()
        {
            Direction = Vector3.Down;
            DiffuseColor = Vector3.One;
        }

        public bool Enabled { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 DiffuseColor { get; set; }
    }
}
