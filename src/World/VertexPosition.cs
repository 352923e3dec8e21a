/*
 * Defines a position-only vertex for XNA drawing, with one Vector3 and a matching single-element
 * declaration.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World
{
    public struct VertexPosition
    {
        public Vector3 Position;

        /// <summary>
        /// Three floats make the per-vertex stride 12 bytes.
        /// </summary>
        public static int SizeInBytes = sizeof(float) * 3;
        /// <summary>
        /// The element reads the Vector3 position from stream 0 at byte offset 0.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[] { new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0) };
    }
}
