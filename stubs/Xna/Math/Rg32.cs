// Stand-in for XNA 3.1 (PackedVector.Rg32): written from the game's calls; two 16-bit unsigned normalised values, X in the low half of PackedValue.
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    [Serializable]
    public struct Rg32 : IEquatable<Rg32>
    {
        private uint packedValue;

        public Rg32(float x, float y)
        {
            packedValue = Pack(x) | (Pack(y) << 16);
        }

        public Rg32(Vector2 vector)
            : this(vector.X, vector.Y)
        {
        }

        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }

        private static uint Pack(float value)
        {
            value = value > 1f ? 1f : value;
            value = value < 0f ? 0f : value;
            return (uint)Math.Round(value * 65535f);
        }

        public Vector2 ToVector2()
        {
            return new Vector2((packedValue & 0xFFFF) / 65535f, (packedValue >> 16) / 65535f);
        }

        public static bool operator ==(Rg32 a, Rg32 b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Rg32 a, Rg32 b) { return a.packedValue != b.packedValue; }

        public bool Equals(Rg32 other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Rg32 && this == (Rg32)obj; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
    }
}
