// Stand-in for XNA 3.1 (PackedVector.HalfVector2): written from the game's calls; two IEEE 754 half floats (round to nearest even), X in the low half of PackedValue.
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    [Serializable]
    public struct HalfVector2 : IEquatable<HalfVector2>
    {
        private uint packedValue;

        public HalfVector2(float x, float y)
        {
            packedValue = (uint)ToHalf(x) | ((uint)ToHalf(y) << 16);
        }

        public HalfVector2(Vector2 vector)
            : this(vector.X, vector.Y)
        {
        }

        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }

        public Vector2 ToVector2()
        {
            return new Vector2(FromHalf((ushort)packedValue), FromHalf((ushort)(packedValue >> 16)));
        }

        private static ushort ToHalf(float value)
        {
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            uint sign = (bits >> 16) & 0x8000;
            int exponent = (int)((bits >> 23) & 0xFF);
            uint mantissa = bits & 0x7FFFFF;
            // Infinity and NaN keep their IEEE half encodings here, and finite values too large
            // for a half round up to infinity. XNA's own packer instead turns every float whose
            // magnitude rounds past the largest finite half into the sign plus all exponent and
            // mantissa bits set. Its unpacker then reads exponent 31 as an ordinary finite
            // exponent, not as infinity or NaN.
            if (exponent == 255)
                return (ushort)(sign | 0x7C00 | (mantissa != 0 ? 0x200u : 0u));
            int e = exponent - 127 + 15;
            if (e >= 31)
                return (ushort)(sign | 0x7C00);
            if (e <= 0)
            {
                // Subnormal half (or zero): shift the mantissa with its hidden bit into place and round.
                if (e < -10)
                    return (ushort)sign;
                mantissa |= 0x800000;
                int shift = 14 - e;
                uint sub = mantissa >> shift;
                uint rest = mantissa & ((1u << shift) - 1);
                uint halfway = 1u << (shift - 1);
                if (rest > halfway || (rest == halfway && (sub & 1) != 0))
                    sub++;
                return (ushort)(sign | sub);
            }
            uint half = ((uint)e << 10) | (mantissa >> 13);
            uint remainder = mantissa & 0x1FFF;
            // A carry out of the mantissa correctly bumps the exponent (up to infinity).
            if (remainder > 0x1000 || (remainder == 0x1000 && (half & 1) != 0))
                half++;
            return (ushort)(sign | half);
        }

        private static float FromHalf(ushort half)
        {
            int exponent = (half >> 10) & 0x1F;
            int mantissa = half & 0x3FF;
            float value;
            if (exponent == 0)
                value = mantissa / 16777216f;
            else if (exponent == 31)
                value = mantissa == 0 ? float.PositiveInfinity : float.NaN;
            else
                value = (1f + mantissa / 1024f) * (float)Math.Pow(2, exponent - 15);
            return (half & 0x8000) != 0 ? -value : value;
        }

        public static bool operator ==(HalfVector2 a, HalfVector2 b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(HalfVector2 a, HalfVector2 b) { return a.packedValue != b.packedValue; }

        public bool Equals(HalfVector2 other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is HalfVector2 && this == (HalfVector2)obj; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
    }
}
