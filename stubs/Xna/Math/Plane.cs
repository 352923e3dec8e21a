// Stand-in for XNA 3.1 (Plane): written from the game's calls; Normal.X*x + Normal.Y*y + Normal.Z*z + D = 0, points on the Normal side are in Front.
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Vector3 Normal;
        public float D;

        public Plane(float a, float b, float c, float d)
        {
            Normal = new Vector3(a, b, c);
            D = d;
        }

        public Plane(Vector3 normal, float d)
        {
            Normal = normal;
            D = d;
        }

        /// <summary>Normal = normalize(cross(point2 - point1, point3 - point1)), D = -dot(Normal, point1).</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            N.Plane p = N.Plane.CreateFromVertices(point1.ToNumerics(), point2.ToNumerics(), point3.ToNumerics());
            Normal = Vector3.From(p.Normal);
            D = p.D;
        }

        internal N.Plane ToNumerics() { return new N.Plane(Normal.ToNumerics(), D); }

        internal float DotCoordinate(Vector3 point)
        {
            return Vector3.Dot(Normal, point) + D;
        }

        public PlaneIntersectionType Intersects(BoundingSphere sphere)
        {
            float distance = DotCoordinate(sphere.Center);
            if (distance > sphere.Radius)
                return PlaneIntersectionType.Front;
            if (distance < -sphere.Radius)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }

        public PlaneIntersectionType Intersects(BoundingBox box)
        {
            // The corners farthest along and against the normal decide the side.
            Vector3 far = new Vector3(Normal.X >= 0 ? box.Max.X : box.Min.X, Normal.Y >= 0 ? box.Max.Y : box.Min.Y, Normal.Z >= 0 ? box.Max.Z : box.Min.Z);
            Vector3 near = new Vector3(Normal.X >= 0 ? box.Min.X : box.Max.X, Normal.Y >= 0 ? box.Min.Y : box.Max.Y, Normal.Z >= 0 ? box.Min.Z : box.Max.Z);
            if (DotCoordinate(near) > 0)
                return PlaneIntersectionType.Front;
            if (DotCoordinate(far) < 0)
                return PlaneIntersectionType.Back;
            return PlaneIntersectionType.Intersecting;
        }

        public static bool operator ==(Plane a, Plane b) { return a.Normal == b.Normal && a.D == b.D; }
        public static bool operator !=(Plane a, Plane b) { return !(a == b); }

        public bool Equals(Plane other) { return this == other; }
        public override bool Equals(object obj) { return obj is Plane && this == (Plane)obj; }
        public override int GetHashCode() { return Normal.GetHashCode() ^ (D.GetHashCode() * 397); }
    }
}
