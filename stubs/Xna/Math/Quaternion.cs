// Stand-in for XNA 3.1 (Quaternion): written from the game's calls; real math handed on to System.Numerics.Quaternion (same product order as XNA).
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        internal N.Quaternion ToNumerics() { return new N.Quaternion(X, Y, Z, W); }
        internal static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

        public static Quaternion Identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return From(N.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), angle));
        }

        public static Quaternion Inverse(Quaternion quaternion)
        {
            return From(N.Quaternion.Inverse(quaternion.ToNumerics()));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float amount)
        {
            return From(N.Quaternion.Slerp(a.ToNumerics(), b.ToNumerics(), amount));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return From(N.Quaternion.Multiply(a.ToNumerics(), b.ToNumerics()));
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other) { return this == other; }
        public override bool Equals(object obj) { return obj is Quaternion && this == (Quaternion)obj; }
        public override int GetHashCode() { return ToNumerics().GetHashCode(); }
    }
}
