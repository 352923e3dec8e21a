using System;
using Microsoft.Xna.Framework;

namespace SpeciesALRE
{
    public static class VectorMath
    {
        /// <summary>
        /// The yaw, in radians, that turns an entity at from to face to: the angle for which
        /// Matrix.CreateRotationY(angle).Forward points along the ground from from to to. Heights are
        /// ignored; yaw 0 faces -Z, and a target straight along -X gives pi/2.
        /// </summary>
        public static float GetAngleToTarget(Vector3 from, Vector3 to)
        {
            // CreateRotationY(a).Forward is (-sin a, 0, -cos a).
            return (float)Math.Atan2(-(to.X - from.X), -(to.Z - from.Z));
        }
    }
}
