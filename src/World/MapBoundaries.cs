using Microsoft.Xna.Framework;

namespace SpeciesALRE.World
{
    /// <summary>
    /// The part of the terrain that creatures may use: the same 5% to 95% band of the terrain width
    /// as the soft walls that the camera and the rovers keep to (Gamecamera.cs, Rover.cs), so seeds,
    /// walk targets and creatures all stay off the raw map edge.
    /// </summary>
    public class MapBoundaries
    {
        public const float LowerEdge = 0.05f;
        public const float UpperEdge = 0.95f;

        float minimum = 0;
        float maximum = 0;

        /// <summary>
        /// Called by World whenever a terrain is built, with the terrain's width in world units.
        /// </summary>
        public void SetTerrainWidth(float absoluteTerrainWidth)
        {
            minimum = absoluteTerrainWidth * LowerEdge;
            maximum = absoluteTerrainWidth * UpperEdge;
        }

        public float Minimum { get { return minimum; } }
        public float Maximum { get { return maximum; } }

        /// <summary>
        /// True when the position's X and Z lie inside the band; the height is not tested.
        /// </summary>
        public bool Contains(Vector3 position)
        {
            return position.X >= minimum && position.X <= maximum && position.Z >= minimum && position.Z <= maximum;
        }

        /// <summary>
        /// Moves X and Z onto the nearest point of the band and keeps the height.
        /// </summary>
        public Vector3 ClampPosition(Vector3 position)
        {
            return new Vector3(MathHelper.Clamp(position.X, minimum, maximum), position.Y, MathHelper.Clamp(position.Z, minimum, maximum));
        }
    }
}
