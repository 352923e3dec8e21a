using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.Instancing
{
    /// <summary>
    /// One mesh part of an instanced model: its triangles and the effect that draws them, drawn
    /// once per instance with that instance's matrix and colour.
    ///
    /// Stream layout of a part, as the model's content writes it: the vertex count, then per
    /// vertex its position, normal (three floats each) and texture coordinate (two floats); the
    /// index count, then the indices as 16-bit integers (three per triangle); then the content
    /// name of the part's effect. A part with no indices draws nothing.
    /// </summary>
    public class InstancedModelPart
    {
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// The part's triangles, one vertex per index.
        /// </summary>
        VertexPositionNormalTexture[] triangleVertices;
        int triangleCount;

        Effect effect;
        VertexDeclaration vertexDeclaration;

        internal InstancedModelPart(ContentReader input, GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;

            int vertexCount = input.ReadInt32();
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                Vector3 position = new Vector3(input.ReadSingle(), input.ReadSingle(), input.ReadSingle());
                Vector3 normal = new Vector3(input.ReadSingle(), input.ReadSingle(), input.ReadSingle());
                Vector2 textureCoordinate = new Vector2(input.ReadSingle(), input.ReadSingle());
                vertices[i] = new VertexPositionNormalTexture(position, normal, textureCoordinate);
            }

            int indexCount = input.ReadInt32();
            triangleCount = indexCount / 3;
            triangleVertices = new VertexPositionNormalTexture[triangleCount * 3];
            for (int i = 0; i < indexCount; i++)
            {
                short index = input.ReadInt16();
                if (i < triangleVertices.Length)
                    triangleVertices[i] = vertices[index];
            }

            effect = input.ContentManager.Load<Effect>(input.ReadString());
        }

        /// <summary>
        /// Chooses the effect technique named after the instancing technique, and the vertex
        /// layout: with hardware instancing the instance data comes as a second stream beside the
        /// mesh's vertices.
        /// </summary>
        public void Initialize(InstancingTechnique instancingTechnique)
        {
            effect.CurrentTechnique = effect.Techniques[instancingTechnique.ToString()];

            VertexElement[] meshElements = VertexPositionNormalTexture.VertexElements;
            if (instancingTechnique == InstancingTechnique.HardwareInstancing)
            {
                VertexElement[] elements = new VertexElement[meshElements.Length + InstancedVertex.VertexElements.Length];
                meshElements.CopyTo(elements, 0);
                InstancedVertex.VertexElements.CopyTo(elements, meshElements.Length);
                vertexDeclaration = new VertexDeclaration(graphicsDevice, elements);
            }
            else
            {
                vertexDeclaration = new VertexDeclaration(graphicsDevice, meshElements);
            }
        }

        /// <summary>
        /// Draws the first instanceCount instances. The camera, the vision display (xVision), the
        /// highlight circle and the time are shared; each instance sets World and Colour.
        /// </summary>
        public void Draw(InstancingTechnique instancingTechnique, InstancedVertex[] instances, int instanceCount, Matrix view, Matrix projection, Vector4 visionDisplayParameters, Vector3 highlightCircle, float gameTime)
        {
            if (triangleCount == 0)
                return;

            effect.Parameters["View"].SetValue(view);
            effect.Parameters["Projection"].SetValue(projection);
            effect.Parameters["xVision"].SetValue(visionDisplayParameters);
            effect.Parameters["highlightCircle"].SetValue(highlightCircle);
            effect.Parameters["xTime"].SetValue(gameTime);

            graphicsDevice.VertexDeclaration = vertexDeclaration;
            instanceCount = Math.Min(instanceCount, instances.Length);

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                for (int i = 0; i < instanceCount; i++)
                {
                    effect.Parameters["World"].SetValue(instances[i].Matrix);
                    effect.Parameters["Colour"].SetValue(instances[i].Colour);
                    graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, triangleVertices, 0, triangleCount);
                }
                pass.End();
            }
            effect.End();
        }
    }
}
