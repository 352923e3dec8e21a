using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World
{
    /// <summary>
    /// Draws grass on the grid nodes around the camera (the camera hands over its four nearest
    /// nodes whenever it moves into another node). Each blade is one coloured triangle. Blades
    /// are scattered over a node by a generator seeded from the node's position, so a node
    /// always grows the same grass; how many stand depends on the grass frequency of the biome
    /// under each blade, and none grow under water.
    /// </summary>
    public class GrassDrawer
    {
        /// <summary>
        /// Blades tried per node; a biome with grass frequency 1 keeps them all.
        /// </summary>
        private const int bladesPerNode = 400;
        private const float minBladeHeight = 6f;
        private const float maxBladeHeight = 14f;
        private const float bladeWidth = 2f;

        private World world;

        /// <summary>
        /// The camera's own node list. The camera reports a node change before it refills this
        /// list, so the blades are rebuilt at the next draw, from whatever the list holds then.
        /// </summary>
        private List<EntityGridNode> currentNodes = new List<EntityGridNode>();
        private List<EntityGridNode> builtNodes = new List<EntityGridNode>();

        private List<VertexPositionColorTexture> vertices = new List<VertexPositionColorTexture>();
        private VertexPositionColorTexture[] vertexArray = new VertexPositionColorTexture[0];

        private BasicEffect effect;
        private VertexDeclaration vertexDeclaration;

        public GrassDrawer(GraphicsDevice device, World world)
        {
            this.world = world;

            effect = new BasicEffect(device, null);
            effect.VertexColorEnabled = true;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
        }

        public void SetCurrentNodes(List<EntityGridNode> nodes)
        {
            currentNodes = nodes;
        }

        /// <summary>
        /// Draws the grass with the camera's matrices, rebuilding it first if the nodes have
        /// changed. Draws nothing while the profile has grass drawing turned off.
        /// </summary>
        public void Draw(GraphicsDevice device, CameraMatrices cameraMatrices)
        {
            if (!ProfileOptions.drawGrass)
                return;

            if (!SameNodes())
                BuildBlades();

            if (vertexArray.Length == 0)
                return;

            effect.World = Matrix.Identity;
            effect.View = cameraMatrices.viewMatrix;
            effect.Projection = cameraMatrices.projectionMatrix;

            // A blade is a single triangle seen from both sides.
            device.RenderState.CullMode = CullMode.None;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = vertexDeclaration;
                device.DrawUserPrimitives(PrimitiveType.TriangleList, vertexArray, 0, vertexArray.Length / 3);
                pass.End();
            }
            effect.End();

            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        }

        private bool SameNodes()
        {
            if (builtNodes.Count != currentNodes.Count)
                return false;
            for (int i = 0; i < builtNodes.Count; i++)
            {
                if (builtNodes[i] != currentNodes[i])
                    return false;
            }
            return true;
        }

        private void BuildBlades()
        {
            builtNodes = new List<EntityGridNode>(currentNodes);
            vertices.Clear();

            foreach (EntityGridNode node in builtNodes)
                AddNodeBlades(node);

            vertexArray = vertices.ToArray();
        }

        private void AddNodeBlades(EntityGridNode node)
        {
            float nodeWidth = world.vegeGrid.nodeWidth;
            float terrainWidth = world.terrain.AbsoluteTerrainWidth;

            // The same node always gives the same seed, so its grass does not reshuffle when the
            // camera comes back. This generator is separate from the seeded game one, which the
            // simulation alone draws from.
            Random random = new Random(((int)node.position.X * 73856093) ^ ((int)node.position.Y * 19349663));

            for (int i = 0; i < bladesPerNode; i++)
            {
                float x = node.position.X + (float)random.NextDouble() * nodeWidth;
                float z = node.position.Y + (float)random.NextDouble() * nodeWidth;
                float chance = (float)random.NextDouble();
                float height = MathHelper.Lerp(minBladeHeight, maxBladeHeight, (float)random.NextDouble());
                float angle = (float)random.NextDouble() * MathHelper.TwoPi;

                Biome biome = world.eData.Biomes[world.vegeGrid.GetBiomeAtLocation(new Vector2(x, z), terrainWidth)];
                if (chance >= biome.grassFrequency)
                    continue;

                float y = world.terrain.getHeight(x, z);
                if (y < world.waterPlane.waterHeight)
                    continue;

                Vector3 side = new Vector3((float)Math.Cos(angle), 0, (float)Math.Sin(angle)) * (bladeWidth * 0.5f);
                Vector3 root = new Vector3(x, y, z);

                // The base takes the biome's ground colour and the tip a lighter shade of it.
                Color baseColour = biome.GroundColour;
                Color tipColour = Color.Lerp(baseColour, Color.White, 0.3f);

                vertices.Add(GrassVertex(root - side, baseColour));
                vertices.Add(GrassVertex(root + side, baseColour));
                vertices.Add(GrassVertex(root + new Vector3(0, height, 0), tipColour));
            }
        }

        private static VertexPositionColorTexture GrassVertex(Vector3 position, Color colour)
        {
            VertexPositionColorTexture vertex = new VertexPositionColorTexture();
            vertex.Position = position;
            vertex.Color = colour;
            vertex.TextureCoordinate = Vector2.Zero;
            return vertex;
        }
    }
}
