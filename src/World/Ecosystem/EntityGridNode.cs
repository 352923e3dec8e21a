using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Instancing;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Ecosystem
{
    /// <summary>
    /// One square cell of the EntityGrid. It owns a fixed pool of tree objects (nodeTrees): active
    /// trees grow and are eaten, inactive ones are free slots that seeds reuse, so the pool never
    /// grows. It also lists the creatures and edibles currently inside it.
    /// </summary>
    public class EntityGridNode : ISaveLoadable
    {
        public EntityGrid parentGrid;
        public int x, y;
        /// <summary>
        /// World X and Z of the node's corner with the smallest coordinates.
        /// </summary>
        public Vector2 position;
        public float nodeWidth;
        public Biome currentBiome;

        public List<TreeObject> nodeTrees = new List<TreeObject>();
        public List<TreeObject> activeTrees = new List<TreeObject>();
        public List<TreeObject> inactiveTrees = new List<TreeObject>();
        /// <summary>
        /// The tree types with at least one active tree in this node.
        /// </summary>
        public List<int> activeTreeTypes = new List<int>();

        public List<Creature> creaturesInNode = new List<Creature>();
        public List<IEdible> localEdibles = new List<IEdible>();

        /// <summary>
        /// This node's visible trees by tree type, rebuilt each time the node is updated and
        /// gathered into the tree types' instance arrays by the grid.
        /// </summary>
        public Dictionary<int, List<InstancedVertex>> treeInstances = new Dictionary<int, List<InstancedVertex>>();

        World world;

        /// <summary>
        /// Fills the node's tree pool. The pool holds the profile's tree limit shared out over the
        /// grid; a quarter of what the node's biome allows (its total tree weight times
        /// WorldOptions.ForestDensity) starts grown, picked by the biome's tree weights, and the
        /// grid then seeds around them. Must be built after the climate map and the terrain.
        /// </summary>
        public EntityGridNode(GraphicsDevice device, World world, EntityGrid parentGrid, int x, int y, Vector2 position, float nodeWidth)
        {
            this.world = world;
            this.parentGrid = parentGrid;
            this.x = x;
            this.y = y;
            this.position = position;
            this.nodeWidth = nodeWidth;

            float terrainWidth = world.terrain.AbsoluteTerrainWidth;
            currentBiome = world.eData.Biomes[parentGrid.GetBiomeAtLocation(position + Vector2.One * nodeWidth * 0.5f, terrainWidth)];

            int poolSize = Math.Max(1, ProfileOptions.MaximumNumberOfTrees / (parentGrid.nodesPerSide * parentGrid.nodesPerSide));
            int startingTrees = Math.Min(poolSize, currentBiome.totalFrequency * WorldOptions.ForestDensity / 4);

            // Trees only stand inside the map boundaries, as seeds do (TreeObject.GetSeed).
            float low = terrainWidth * MapBoundaries.LowerEdge;
            float high = terrainWidth * MapBoundaries.UpperEdge;
            bool insideMap = position.X + nodeWidth > low && position.X < high && position.Y + nodeWidth > low && position.Y < high;

            int defaultType = 0;
            foreach (int key in world.eData.treeTypes.Keys) { defaultType = key; break; }

            for (int i = 0; i < poolSize; i++)
            {
                float treeX = MathHelper.Clamp(position.X + GameRandom.NextFloat() * nodeWidth, low, high);
                float treeZ = MathHelper.Clamp(position.Y + GameRandom.NextFloat() * nodeWidth, low, high);
                Vector3 treePosition = new Vector3(treeX, world.terrain.getHeight(treeX, treeZ), treeZ);

                int treeType = currentBiome.TreeTypeIndices.Count > 0 ? PickTreeType(currentBiome) : defaultType;
                Color colour = new Color((byte)(90 + GameRandom.Next(50)), (byte)(130 + GameRandom.Next(50)), (byte)(60 + GameRandom.Next(50)));

                // Every slot starts empty and inactive; updateEnergy activates the grown ones,
                // which moves them to the active list.
                TreeObject tree = new TreeObject(this, treePosition, treeType, 0, world.eData.treeTypes[treeType].Energy, colour, i);
                nodeTrees.Add(tree);
                inactiveTrees.Add(tree);

                if (insideMap && i < startingTrees)
                {
                    tree.updateEnergy(tree.maxEnergy * (0.3f + 0.7f * GameRandom.NextFloat()));
                    tree.TreeType.NumberOfTrees += 1;
                }
            }
        }

        /// <summary>
        /// A tree type of the biome, drawn with the biome's tree weights.
        /// </summary>
        static int PickTreeType(Biome biome)
        {
            int pick = GameRandom.Next(biome.totalFrequency);
            for (int i = 0; i < biome.TreeTypeIndices.Count; i++)
            {
                pick -= biome.TreeTypeFrequencies[i];
                if (pick < 0)
                    return biome.TreeTypeIndices[i];
            }
            return biome.TreeTypeIndices[biome.TreeTypeIndices.Count - 1];
        }

        #region Save + Load
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Node");
            writer.WriteAttribute("X", x);
            writer.WriteAttribute("Y", y);
            foreach (TreeObject tree in nodeTrees)
                tree.Save(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replaces the node's tree pool with the saved trees. The grid's nodes must all exist,
        /// because each tree registers itself with the node it stands in.
        /// </summary>
        public void Load(XmlNode node)
        {
            foreach (TreeObject oldTree in nodeTrees)
                if (oldTree.oldNode != null)
                    oldTree.oldNode.localEdibles.Remove(oldTree);
            nodeTrees.Clear();
            activeTrees.Clear();
            inactiveTrees.Clear();
            activeTreeTypes.Clear();
            treeInstances.Clear();

            foreach (XmlNode treeNode in node.ChildNodes)
            {
                TreeObject tree = new TreeObject(this);
                tree.Load(treeNode);
                nodeTrees.Add(tree);

                // TreeObject.Load keeps the saved active flag without passing through
                // Activate/Deactivate, so the node's lists are filled here.
                if (tree.isActive)
                {
                    activeTrees.Add(tree);
                    if (!activeTreeTypes.Contains(tree.treeTypeIndex))
                        activeTreeTypes.Add(tree.treeTypeIndex);
                }
                else
                    inactiveTrees.Add(tree);

                // The instance vertex is rebuilt from the loaded tree; updateEnergy then writes the
                // foliage amount into it.
                tree.TreeVertex = new InstancedVertex(tree);
                if (tree.isActive)
                    tree.updateEnergy(tree.energy);

                tree.UpdateLocalVegeNodes(parentGrid, world.terrain.AbsoluteTerrainWidth, true);
            }
        }
        #endregion
    }
}
