// Stand-in for XNA 3.1 (BoundingFrustum): written from the game's calls; six planes taken from a view * projection matrix (clip 0 <= z <= w), normals facing outward.
using System;

namespace Microsoft.Xna.Framework
{
    public class BoundingFrustum
    {
        private readonly Plane[] planes = new Plane[6];
        private Matrix matrix;

        public BoundingFrustum(Matrix value)
        {
            Matrix = value;
        }

        public Matrix Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                Matrix m = value;
                // A point v is inside when each clip-space bound holds for (v, 1) * m; these are the outward planes.
                planes[0] = MakePlane(-m.M13, -m.M23, -m.M33, -m.M43);                                 // near: z >= 0
                planes[1] = MakePlane(m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44);     // far: z <= w
                planes[2] = MakePlane(-m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41); // left: x >= -w
                planes[3] = MakePlane(m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44);     // right: x <= w
                planes[4] = MakePlane(-m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42); // bottom: y >= -w
                planes[5] = MakePlane(m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44);     // top: y <= w
            }
        }

        private static Plane MakePlane(float a, float b, float c, float d)
        {
            float inv = 1f / (float)Math.Sqrt(a * a + b * b + c * c);
            return new Plane(a * inv, b * inv, c * inv, d * inv);
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            bool intersecting = false;
            foreach (Plane plane in planes)
            {
                PlaneIntersectionType side = plane.Intersects(sphere);
                if (side == PlaneIntersectionType.Front)
                    return ContainmentType.Disjoint;
                if (side == PlaneIntersectionType.Intersecting)
                    intersecting = true;
            }
            return intersecting ? ContainmentType.Intersects : ContainmentType.Contains;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            bool intersecting = false;
            foreach (Plane plane in planes)
            {
                PlaneIntersectionType side = plane.Intersects(box);
                if (side == PlaneIntersectionType.Front)
                    return ContainmentType.Disjoint;
                if (side == PlaneIntersectionType.Intersecting)
                    intersecting = true;
            }
            return intersecting ? ContainmentType.Intersects : ContainmentType.Contains;
        }

        // Conservative like the plane test: a volume beside a corner of the frustum may still count as intersecting.
        public bool Intersects(BoundingSphere sphere)
        {
            return Contains(sphere) != ContainmentType.Disjoint;
        }

        public bool Intersects(BoundingBox box)
        {
            return Contains(box) != ContainmentType.Disjoint;
        }
    }
}
