using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.Instancing
{
    /// <summary>
    /// The data of one instance of an instanced model (a tree, a fence post, a shadow): its world
    /// matrix and a colour whose alpha the shaders use as a free value (a tree's foliage amount).
    /// A mutable struct: arrays of these are filled in place and handed to DrawInstances.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InstancedVertex
    {
        public Matrix Matrix;
        public Vector4 Colour;

        public const int SizeInBytes = (16 + 4) * 4;

        /// <summary>
        /// The instance stream (stream 1): the matrix's four rows and the colour, as texture
        /// coordinates 1 to 5.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(1, 0, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1),
            new VertexElement(1, 16, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 2),
            new VertexElement(1, 32, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 3),
            new VertexElement(1, 48, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 4),
            new VertexElement(1, 64, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 5),
        };

        /// <summary>
        /// A tree's instance: where it stands and its tint.
        /// </summary>
        public InstancedVertex(TreeObject tree)
        {
            Matrix = tree.TransformMatrix;
            Colour = tree.colour.ToVector4();
        }
    }
}
