using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE.World
{
    /// <summary>
    /// The ground: a height field read from the height map texture, with heights, smooth normals
    /// and ray picking for the simulation, and a quad tree of QuadNodes for drawing it at a level
    /// of detail that falls with distance from the camera.
    /// </summary>
    public class QuadTerrain
    {
        /// <summary>
        /// Samples per side of one shared vertex buffer. The height map (2^n + 1 samples per side)
        /// is cut into tiles of this size; buffer 0 holds the whole map reduced to this size, for
        /// nodes larger than a tile.
        /// </summary>
        const int vertexBufferSize = 129;
        /// <summary>
        /// Vertices per side of every node, whatever its size.
        /// </summary>
        const int squareSize = 17;

        int samplesPerSide;
        int maximumDepth;
        float[] heights;
        Vector3[,] normStore;
        VertexPosition[][] vertices;
        QuadNode rootNode;
        Dictionary<long, QuadNode> drawnNodes = new Dictionary<long, QuadNode>();

        /// <summary>
        /// World units between two height map samples.
        /// </summary>
        public float flatScale;
        /// <summary>
        /// World units per step of a height map channel (0..255).
        /// </summary>
        public float heightScale;
        float maximumHeight;

        /// <summary>
        /// Circles drawn on the ground as (x, z, radius): the selected entity and the one under the
        /// cursor. A radius of 0 draws nothing.
        /// </summary>
        public Vector3 highlightCircle = Vector3.Zero;
        public Vector3 semiHighlightCircle = Vector3.Zero;
        /// <summary>
        /// The selected creature's perception circle as (x, z, radius, visible 0 or 1), drawn on
        /// the ground and on instanced models.
        /// </summary>
        public Vector4 visionDisplayParameters = new Vector4();

        Effect terrainEffect;
        VertexDeclaration vertexDeclaration;
        Texture2D blendMap;
        Color[] blendColours;
        Rg32[] blendSource;
        int blendPassCounter = 0;

        /// <summary>
        /// Height map samples per side, less one: the terrain is this many samples wide.
        /// </summary>
        public int TerrainWidth { get { return samplesPerSide - 1; } }

        public float AbsoluteTerrainWidth { get { return TerrainWidth * flatScale; } }

        /// <summary>
        /// The height of the highest point; the water level is a fraction of it.
        /// </summary>
        public float MaximumHeight { get { return maximumHeight; } }

        public QuadTerrain(GraphicsDevice GraphicsDevice, Texture2D heightMap, Effect terrainEffect, float flatScale, float heightScale)
        {
            this.terrainEffect = terrainEffect;
            this.flatScale = flatScale;
            this.heightScale = heightScale;
            samplesPerSide = heightMap.Width;

            // Heights are the mean of the three colour channels, which smooths the 5/6/5-bit steps
            // of the Bgr565 target the map is rendered into.
            Color[] heightData = new Color[heightMap.Width * heightMap.Height];
            heightMap.GetData<Color>(heightData);
            heights = new float[samplesPerSide * samplesPerSide];
            maximumHeight = 0;
            for (int z = 0; z < samplesPerSide; z++)
            {
                for (int x = 0; x < samplesPerSide; x++)
                {
                    Color c = heightData[x + z * heightMap.Width];
                    float height = (c.R + c.G + c.B) / 3f * heightScale;
                    heights[x + z * samplesPerSide] = height;
                    maximumHeight = Math.Max(maximumHeight, height);
                }
            }

            BuildNormals();
            BuildVertices();

            // The finest nodes draw every second sample: full resolution would hold about four
            // times as many index lists (nine per node) for little gain at drawing distance.
            maximumDepth = 0;
            while (((samplesPerSide - 1) >> (maximumDepth + 2)) >= squareSize - 1)
                maximumDepth++;
            rootNode = BuildNode(heightMap, 0, 0, 0, null);
            vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPosition.VertexElements);
        }

        #region Construction
        /// <summary>
        /// Y-up normals from central differences; the world's callers receive them with Y and Z
        /// swapped through getNormalSmooth.
        /// </summary>
        void BuildNormals()
        {
            normStore = new Vector3[samplesPerSide, samplesPerSide];
            for (int z = 0; z < samplesPerSide; z++)
            {
                for (int x = 0; x < samplesPerSide; x++)
                {
                    float left = Sample(x - 1, z), right = Sample(x + 1, z);
                    float near = Sample(x, z - 1), far = Sample(x, z + 1);
                    Vector3 normal = new Vector3(left - right, 2 * flatScale, near - far);
                    normal.Normalize();
                    normStore[x, z] = normal;
                }
            }
        }

        void BuildVertices()
        {
            int tilesPerSide = (samplesPerSide - 1) / (vertexBufferSize - 1);
            int reduceFactor = tilesPerSide;
            vertices = new VertexPosition[tilesPerSide * tilesPerSide + 1][];

            // Buffer 0: every reduceFactor-th sample, laid out with vertexBufferSize per row.
            vertices[0] = new VertexPosition[vertexBufferSize * vertexBufferSize];
            for (int b = 0; b < vertexBufferSize; b++)
                for (int a = 0; a < vertexBufferSize; a++)
                    vertices[0][a + b * vertexBufferSize].Position = SamplePosition(a * reduceFactor, b * reduceFactor);

            // Tiles, row by row, sharing their edge samples with their neighbours.
            for (int tile = 0; tile < tilesPerSide * tilesPerSide; tile++)
            {
                int xOffset = (tile % tilesPerSide) * (vertexBufferSize - 1);
                int yOffset = (tile / tilesPerSide) * (vertexBufferSize - 1);
                VertexPosition[] buffer = new VertexPosition[vertexBufferSize * vertexBufferSize];
                for (int j = 0; j < vertexBufferSize; j++)
                    for (int i = 0; i < vertexBufferSize; i++)
                        buffer[i + j * vertexBufferSize].Position = SamplePosition(xOffset + i, yOffset + j);
                vertices[tile + 1] = buffer;
            }
        }

        QuadNode BuildNode(Texture2D heightMap, int depth, int nodeX, int nodeY, QuadNode parent)
        {
            int nodeSpan = (samplesPerSide - 1) >> depth;
            QuadNode node = new QuadNode(heightMap, normStore, squareSize, vertexBufferSize, flatScale,
                depth, nodeX * nodeSpan, nodeY * nodeSpan, parent, vertices);
            if (depth < maximumDepth)
            {
                node.leftUpNode = BuildNode(heightMap, depth + 1, nodeX * 2, nodeY * 2, node);
                node.rightUpNode = BuildNode(heightMap, depth + 1, nodeX * 2 + 1, nodeY * 2, node);
                node.leftDownNode = BuildNode(heightMap, depth + 1, nodeX * 2, nodeY * 2 + 1, node);
                node.rightDownNode = BuildNode(heightMap, depth + 1, nodeX * 2 + 1, nodeY * 2 + 1, node);
            }
            return node;
        }

        Vector3 SamplePosition(int x, int z)
        {
            return new Vector3(x * flatScale, Sample(x, z), z * flatScale);
        }

        float Sample(int x, int z)
        {
            x = Math.Max(0, Math.Min(samplesPerSide - 1, x));
            z = Math.Max(0, Math.Min(samplesPerSide - 1, z));
            return heights[x + z * samplesPerSide];
        }
        #endregion

        #region Queries
        /// <summary>
        /// Ground height at a world position, interpolated between the four nearest samples.
        /// Positions off the map take the height of the nearest edge.
        /// </summary>
        public float getHeight(float x, float z)
        {
            float u = MathHelper.Clamp(x / flatScale, 0, samplesPerSide - 1);
            float v = MathHelper.Clamp(z / flatScale, 0, samplesPerSide - 1);
            int x0 = Math.Min((int)u, samplesPerSide - 2);
            int z0 = Math.Min((int)v, samplesPerSide - 2);
            float fx = u - x0, fz = v - z0;
            float near = MathHelper.Lerp(heights[x0 + z0 * samplesPerSide], heights[x0 + 1 + z0 * samplesPerSide], fx);
            float far = MathHelper.Lerp(heights[x0 + (z0 + 1) * samplesPerSide], heights[x0 + 1 + (z0 + 1) * samplesPerSide], fx);
            return MathHelper.Lerp(near, far, fz);
        }

        /// <summary>
        /// Height of the nearest sample, without interpolation.
        /// </summary>
        public float getHeightFast(float x, float z)
        {
            return Sample((int)(x / flatScale + 0.5f), (int)(z / flatScale + 0.5f));
        }

        /// <summary>
        /// Interpolated ground normal, returned Z-up (X, Z, Y of the world): callers swap Y and Z
        /// back.
        /// </summary>
        public Vector3 getNormalSmooth(float x, float z)
        {
            float u = MathHelper.Clamp(x / flatScale, 0, samplesPerSide - 1);
            float v = MathHelper.Clamp(z / flatScale, 0, samplesPerSide - 1);
            int x0 = Math.Min((int)u, samplesPerSide - 2);
            int z0 = Math.Min((int)v, samplesPerSide - 2);
            float fx = u - x0, fz = v - z0;
            Vector3 near = Vector3.Lerp(normStore[x0, z0], normStore[x0 + 1, z0], fx);
            Vector3 far = Vector3.Lerp(normStore[x0, z0 + 1], normStore[x0 + 1, z0 + 1], fx);
            Vector3 normal = Vector3.Lerp(near, far, fz);
            normal.Normalize();
            return new Vector3(normal.X, normal.Z, normal.Y);
        }

        /// <summary>
        /// Distance along the ray, in units of the ray's direction, to where it first meets the
        /// ground, or null if it does not within four terrain widths.
        /// </summary>
        public float? GetIntersection(Ray ray)
        {
            float length = ray.Direction.Length();
            if (length == 0)
                return null;
            Vector3 direction = ray.Direction / length;
            if (ray.Position.Y <= getHeight(ray.Position.X, ray.Position.Z))
                return 0;

            float maximumDistance = AbsoluteTerrainWidth * 4;
            float previous = 0;
            float distance = 0;
            while (distance < maximumDistance)
            {
                Vector3 point = ray.Position + direction * distance;
                float clearance = point.Y - getHeight(point.X, point.Z);
                if (clearance <= 0)
                {
                    // Halve the last step until the hit is within a hundredth of a unit.
                    float low = previous, high = distance;
                    while (high - low > 0.01f)
                    {
                        float middle = (low + high) * 0.5f;
                        Vector3 middlePoint = ray.Position + direction * middle;
                        if (middlePoint.Y <= getHeight(middlePoint.X, middlePoint.Z)) high = middle;
                        else low = middle;
                    }
                    return high / length;
                }
                // Above the highest point and climbing: it never comes down.
                if (point.Y > maximumHeight && direction.Y >= 0)
                    return null;
                previous = distance;
                distance += Math.Max(flatScale * 0.5f, clearance * 0.5f);
            }
            return null;
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Turns the fertility/temperature map into the ground colour map the terrain is drawn with
        /// (each texel takes its biome's ground colour). Redone every 30th call: the climate
        /// changes slowly.
        /// </summary>
        public void GenerateBlendPassMaps(GraphicsDevice GraphicsDevice, Texture2D fertilityTemperatureMap, float totalSimulationTime, EnvironmentData eData)
        {
            if (blendMap != null && blendPassCounter++ % 30 != 0)
                return;

            int size = fertilityTemperatureMap.Width * fertilityTemperatureMap.Height;
            if (blendMap == null || blendColours.Length != size)
            {
                blendSource = new Rg32[size];
                blendColours = new Color[size];
                blendMap = new Texture2D(GraphicsDevice, fertilityTemperatureMap.Width, fertilityTemperatureMap.Height, 1, TextureUsage.None, SurfaceFormat.Color);
            }

            fertilityTemperatureMap.GetData<Rg32>(blendSource);
            for (int i = 0; i < size; i++)
            {
                Biome biome;
                if (eData.Biomes.TryGetValue(eData.GetBiomeIndex(blendSource[i].ToVector2()), out biome))
                    blendColours[i] = biome.GroundColour;
            }
            blendMap.SetData<Color>(blendColours);
        }

        /// <summary>
        /// Draws the nodes the camera needs: a node is split into its four children while the
        /// camera is nearer than ProfileOptions.terrainLODLevel times its width, and a drawn node
        /// next to a coarser one uses the index list that stitches that edge.
        /// </summary>
        public void Draw(GraphicsDevice GraphicsDevice, GameCamera cCamera, Vector3 sunlightVector, Color fogColour, float totalSimulationTime, Texture2D fertilityTemperatureMap)
        {
            drawnNodes.Clear();
            SelectNodes(rootNode, cCamera);

            terrainEffect.Parameters["World"].SetValue(Matrix.Identity);
            terrainEffect.Parameters["View"].SetValue(cCamera.ViewMatrix);
            terrainEffect.Parameters["Projection"].SetValue(cCamera.ProjectionMatrix);
            terrainEffect.Parameters["xTexture"].SetValue(blendMap);
            terrainEffect.Parameters["fertTempTexture"].SetValue(fertilityTemperatureMap);
            terrainEffect.Parameters["terrainTotalWidth"].SetValue(AbsoluteTerrainWidth);
            terrainEffect.Parameters["highlightCircle"].SetValue(highlightCircle);
            terrainEffect.Parameters["semiHighlightCircle"].SetValue(semiHighlightCircle);
            terrainEffect.Parameters["visionDisplayParameters"].SetValue(visionDisplayParameters);
            terrainEffect.Parameters["sunlightVector"].SetValue(sunlightVector);
            terrainEffect.Parameters["fogColour"].SetValue(fogColour.ToVector3());
            terrainEffect.Parameters["xTime"].SetValue(totalSimulationTime);

            GraphicsDevice.VertexDeclaration = vertexDeclaration;
            terrainEffect.Begin();
            foreach (EffectPass pass in terrainEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                foreach (QuadNode node in drawnNodes.Values)
                {
                    int[] indices = node.indices[StitchVariant(node)];
                    if (indices.Length >= 3)
                        GraphicsDevice.DrawUserIndexedPrimitives<VertexPosition>(PrimitiveType.TriangleList, vertices[node.VBuffer], 0, vertices[node.VBuffer].Length, indices, 0, indices.Length / 3);
                }
                pass.End();
            }
            terrainEffect.End();
        }

        void SelectNodes(QuadNode node, GameCamera cCamera)
        {
            Vector3 centre = (node.boundBox.Min + node.boundBox.Max) * 0.5f;
            float radius = (node.boundBox.Max - node.boundBox.Min).Length() * 0.5f;
            node.inView = cCamera.boundingFrustum == null || cCamera.boundingFrustum.Intersects(new BoundingSphere(centre, radius));
            if (!node.inView)
                return;

            node.distanceFromCamera = Vector3.Distance(cCamera._position, centre);
            float nodeWidth = node.boundBox.Max.X - node.boundBox.Min.X;
            if (node.leftUpNode != null && node.distanceFromCamera < nodeWidth * ProfileOptions.terrainLODLevel)
            {
                SelectNodes(node.leftUpNode, cCamera);
                SelectNodes(node.rightUpNode, cCamera);
                SelectNodes(node.leftDownNode, cCamera);
                SelectNodes(node.rightDownNode, cCamera);
            }
            else
                drawnNodes[NodeKey(node.NodeDepth, NodeX(node), NodeY(node))] = node;
        }

        /// <summary>
        /// The index list for this node: 0 plain; 1 south, 2 east, 3 north, 4 west stitched; 5
        /// south+east, 6 north+east, 7 north+west, 8 south+west (QuadNode's numbering). An edge is
        /// stitched when the node across it is drawn one level coarser.
        /// </summary>
        int StitchVariant(QuadNode node)
        {
            if (node.NodeDepth == 0)
                return 0;
            int nx = NodeX(node), ny = NodeY(node);
            bool north = CoarserNeighbour(node.NodeDepth, nx, ny - 1);
            bool south = CoarserNeighbour(node.NodeDepth, nx, ny + 1);
            bool west = CoarserNeighbour(node.NodeDepth, nx - 1, ny);
            bool east = CoarserNeighbour(node.NodeDepth, nx + 1, ny);

            if (south && east) return 5;
            if (north && east) return 6;
            if (north && west) return 7;
            if (south && west) return 8;
            if (south) return 1;
            if (east) return 2;
            if (north) return 3;
            if (west) return 4;
            return 0;
        }

        bool CoarserNeighbour(int depth, int nx, int ny)
        {
            int nodesPerSide = 1 << depth;
            if (nx < 0 || ny < 0 || nx >= nodesPerSide || ny >= nodesPerSide)
                return false;
            return drawnNodes.ContainsKey(NodeKey(depth - 1, nx / 2, ny / 2));
        }

        int NodeX(QuadNode node) { return node.XPosition / (node.NodeScale - 1); }
        int NodeY(QuadNode node) { return node.YPosition / (node.NodeScale - 1); }

        static long NodeKey(int depth, int nx, int ny)
        {
            return ((long)depth << 40) | ((long)nx << 20) | (long)ny;
        }
        #endregion
    }
}
