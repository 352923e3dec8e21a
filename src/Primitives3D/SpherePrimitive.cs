using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// A sphere mesh around the origin, for debug markers: tessellation rings of latitude between
    /// the poles, each of twice as many vertices round, with outward normals. The vertices go into
    /// a vertex buffer; the triangles are listed in Indices, three per triangle, all wound the
    /// same way.
    /// </summary>
    public class SpherePrimitive
    {
        VertexBuffer vertexBuffer;
        public short[] Indices { get; private set; }
        public int VertexCount { get; private set; }

        public SpherePrimitive(GraphicsDevice graphicsDevice, float diameter, int tessellation)
        {
            if (tessellation < 3)
                throw new ArgumentOutOfRangeException("tessellation");

            int verticalSegments = tessellation;
            int horizontalSegments = tessellation * 2;
            float radius = diameter / 2;

            List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
            List<short> indices = new List<short>();

            // Bottom pole, the rings from bottom to top, then the top pole.
            vertices.Add(new VertexPositionNormal(Vector3.Down * radius, Vector3.Down));
            for (int i = 0; i < verticalSegments - 1; i++)
            {
                float latitude = ((i + 1) * MathHelper.Pi / verticalSegments) - MathHelper.PiOver2;
                float dy = (float)Math.Sin(latitude);
                float dxz = (float)Math.Cos(latitude);
                for (int j = 0; j < horizontalSegments; j++)
                {
                    float longitude = j * MathHelper.TwoPi / horizontalSegments;
                    Vector3 normal = new Vector3((float)Math.Cos(longitude) * dxz, dy, (float)Math.Sin(longitude) * dxz);
                    vertices.Add(new VertexPositionNormal(normal * radius, normal));
                }
            }
            vertices.Add(new VertexPositionNormal(Vector3.Up * radius, Vector3.Up));

            // Fan round the bottom pole.
            for (int j = 0; j < horizontalSegments; j++)
            {
                indices.Add(0);
                indices.Add((short)(1 + (j + 1) % horizontalSegments));
                indices.Add((short)(1 + j));
            }
            // Quads between neighbouring rings, two triangles each.
            for (int i = 0; i < verticalSegments - 2; i++)
            {
                for (int j = 0; j < horizontalSegments; j++)
                {
                    int nextI = i + 1;
                    int nextJ = (j + 1) % horizontalSegments;
                    indices.Add((short)(1 + i * horizontalSegments + j));
                    indices.Add((short)(1 + i * horizontalSegments + nextJ));
                    indices.Add((short)(1 + nextI * horizontalSegments + j));

                    indices.Add((short)(1 + i * horizontalSegments + nextJ));
                    indices.Add((short)(1 + nextI * horizontalSegments + nextJ));
                    indices.Add((short)(1 + nextI * horizontalSegments + j));
                }
            }
            // Fan round the top pole.
            int top = vertices.Count - 1;
            int lastRing = 1 + (verticalSegments - 2) * horizontalSegments;
            for (int j = 0; j < horizontalSegments; j++)
            {
                indices.Add((short)top);
                indices.Add((short)(lastRing + j));
                indices.Add((short)(lastRing + (j + 1) % horizontalSegments));
            }

            VertexCount = vertices.Count;
            vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionNormal.SizeInBytes * vertices.Count, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertices.ToArray());
            Indices = indices.ToArray();
        }
    }
}
