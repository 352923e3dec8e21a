// Stand-in for XNA 3.1 (Color, in Microsoft.Xna.Framework.Graphics): written from the game's calls; four bytes laid out B, G, R, A as in 3.1, float input clamped to 0..1.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Color : IEquatable<Color>
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        public Color(Vector3 vector)
            : this(vector.X, vector.Y, vector.Z, 1f)
        {
        }

        public Color(Vector4 vector)
            : this(vector.X, vector.Y, vector.Z, vector.W)
        {
        }

        public Color(Color rgb, float a)
            : this(rgb.R, rgb.G, rgb.B, ToByte(a))
        {
        }

        private static byte ToByte(float value)
        {
            value = value > 1f ? 1f : value;
            value = value < 0f ? 0f : value;
            return (byte)(value * 255f + 0.5f);
        }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        public static Color Lerp(Color value1, Color value2, float amount)
        {
            return new Color(MathHelper.Lerp(value1.R, value2.R, amount) / 255f, MathHelper.Lerp(value1.G, value2.G, amount) / 255f,
                             MathHelper.Lerp(value1.B, value2.B, amount) / 255f, MathHelper.Lerp(value1.A, value2.A, amount) / 255f);
        }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Coral { get { return new Color(255, 127, 80); } }
        public static Color Cyan { get { return new Color(0, 255, 255); } }
        public static Color DarkGreen { get { return new Color(0, 100, 0); } }
        public static Color DarkRed { get { return new Color(139, 0, 0); } }
        public static Color DarkSlateBlue { get { return new Color(72, 61, 139); } }
        public static Color Gold { get { return new Color(255, 215, 0); } }
        public static Color Goldenrod { get { return new Color(218, 165, 32); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color LightBlue { get { return new Color(173, 216, 230); } }
        public static Color LightSteelBlue { get { return new Color(176, 196, 222); } }
        public static Color Lime { get { return new Color(0, 255, 0); } }
        public static Color LimeGreen { get { return new Color(50, 205, 50); } }
        public static Color Magenta { get { return new Color(255, 0, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color PaleGreen { get { return new Color(152, 251, 152); } }
        public static Color Pink { get { return new Color(255, 192, 203); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Teal { get { return new Color(0, 128, 128); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public bool Equals(Color other) { return this == other; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return B | (G << 8) | (R << 16) | (A << 24); }
    }
}
