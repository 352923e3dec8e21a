using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A force acting on a bone: its vector and where it acts, relative to the bone's pivot. A
    /// struct, so a copy can be changed without changing the force in a bone's list.
    /// </summary>
    public struct Force
    {
        public Vector3 magnitude;
        public Vector3 location;

        public Force(Vector3 magnitude, Vector3 location)
        {
            this.magnitude = magnitude;
            this.location = location;
        }
    }
}
