// Stand-in for XNA 3.1 (Ray): written from the game's calls; Intersects returns the distance along the ray in units of Direction's length, 0 when starting inside, null on a miss.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Ray : IEquatable<Ray>
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        public float? Intersects(BoundingSphere sphere)
        {
            // Solves |Position + t * Direction - Center|^2 = Radius^2 for the nearest t >= 0.
            Vector3 offset = Position - sphere.Center;
            float c = offset.LengthSquared() - sphere.Radius * sphere.Radius;
            if (c <= 0f)
                return 0f;
            float a = Direction.LengthSquared();
            float b = Vector3.Dot(offset, Direction);
            if (b >= 0f || a == 0f)
                return null;
            float discriminant = b * b - a * c;
            if (discriminant < 0f)
                return null;
            // XNA's own sphere test skips this division by the squared length of Direction and
            // treats Direction as unit length, so the distance returned, and even hit or miss,
            // match XNA only when Direction is normalised.
            return (-b - (float)Math.Sqrt(discriminant)) / a;
        }

        public float? Intersects(BoundingBox box)
        {
            // Slab test on each axis.
            float tMin = 0f;
            float tMax = float.MaxValue;
            if (!Slab(Position.X, Direction.X, box.Min.X, box.Max.X, ref tMin, ref tMax)
                || !Slab(Position.Y, Direction.Y, box.Min.Y, box.Max.Y, ref tMin, ref tMax)
                || !Slab(Position.Z, Direction.Z, box.Min.Z, box.Max.Z, ref tMin, ref tMax))
                return null;
            return tMin;
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(direction) < 1e-10f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            if (t1 > t2)
            {
                float swap = t1;
                t1 = t2;
                t2 = swap;
            }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        public float? Intersects(Plane plane)
        {
            float denominator = Vector3.Dot(plane.Normal, Direction);
            if (Math.Abs(denominator) < 1e-10f)
                return null;
            float t = -plane.DotCoordinate(Position) / denominator;
            if (t < 0f)
                return null;
            return t;
        }

        public static bool operator ==(Ray a, Ray b) { return a.Position == b.Position && a.Direction == b.Direction; }
        public static bool operator !=(Ray a, Ray b) { return !(a == b); }

        public bool Equals(Ray other) { return this == other; }
        public override bool Equals(object obj) { return obj is Ray && this == (Ray)obj; }
        public override int GetHashCode() { return Position.GetHashCode() ^ (Direction.GetHashCode() * 397); }
    }
}
