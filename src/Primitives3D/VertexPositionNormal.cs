/*
 * Vertex format holding a position and a normal, laid out in sequence so its memory matches the
 * declared vertex elements.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;

namespace Primitives3D
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionNormal
    {
        /// <summary>
        /// Two Vector3 fields of three 4-byte floats each make 24 bytes per vertex.
        /// </summary>
        public const int SizeInBytes = 6 * 4;
        public Vector3 Position;
        public Vector3 Normal;

        public VertexPositionNormal(Vector3 position, Vector3 normal)
        {
            Position = position;
            Normal = normal;
        }

        /// <summary>
        /// Both elements are in stream 0. The normal starts at byte 12, straight after the three
        /// floats of the position.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
		{ 
		    new VertexElement(0, 0, VertexElementFormat.Vector3, 
		        VertexElementMethod.Default, VertexElementUsage.Position, 0),
			new VertexElement(0, 12, VertexElementFormat.Vector3, 
			    VertexElementMethod.Default, VertexElementUsage.Normal, 0),
		};
    }
}
