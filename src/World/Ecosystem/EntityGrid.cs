/*
 * Splits the terrain into a square grid of EntityGridNode cells that own the trees, and runs the
 * vegetation simulation over them. The constructor builds every node, links the trees to their
 * nearby nodes, sizes each tree type's instance buffer and scatters up to ten seedlings around
 * each active tree. Each UpdateGlobalVegetation call then visits only the next
 * vegeNodesToUpdateEachFrame nodes. It finds each node's biome, lets trees grow, reproduce or die,
 * and rebuilds that node's per-type instance lists. When the slice reaches the end of the grid,
 * every node's lists are copied into each TreeType's InstanceTransforms through the shared
 * currentInstance counter. Biome lookups read a fertility/temperature texel, then a biome map
 * pixel whose red channel divided by ten is the biome index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.Xml;
using SpeciesALRE.Instancing;
// ReSharper disable InconsistentNaming

namespace SpeciesALRE.World.Ecosystem
{
    /// <summary>
    /// Saved and loaded as one XML element that holds one child element per node.
    /// </summary>
    public class EntityGrid : ISaveLoadable
    {
        // Reference to World object
        private World world;
        /// <summary>
        /// Read through for the tree type table, the biome list and the biome map pixels used by
        /// the lookups below.
        /// </summary>
        private EnvironmentData eData;

        // Vegetation ecosystem information are held here
        public Rg32[] fertilityTemperatureStorage; // Array storage
        /// <summary>
        /// The texel array is row-major with fertTempWidth as the stride, so the lookups below
        /// index it as column + row * fertTempWidth.
        /// </summary>
        private int fertTempWidth, fertTempHeight;

        // Ecosystems storage
        public int nodesPerSide;
        /// <summary>
        /// Indexed [first, second], where the first index follows world X and the second world Z,
        /// from the node positions built in the constructor.
        /// </summary>
        public EntityGridNode[,] grid;

        // Tree objects
        public List<TreeObject> allTrees;
        
        /// <summary>
        /// Terrain width in world units divided by nodesPerSide, so a 512 wide terrain at flatScale
        /// 2 with 64 nodes per side gives 16.
        /// </summary>
        public float nodeWidth; // world units;
        /// <summary>
        /// Energy lost per unit of treeSpeedMultiplier each time a dying tree's node is visited.
        /// </summary>
        public float treeDeathRate = 300f;
        //-------------------------------------
        public static int vegeNodesToUpdateEachFrame = 5;
        /// <summary>
        /// Cursor into the flattened grid where the next update slice starts; it advances by
        /// vegeNodesToUpdateEachFrame after every update.
        /// </summary>
        private int vegeNodeIndexToUpdate = 0;
        //-------------------------------------

        public EntityGrid(GraphicsDevice device, World World, ClimateSystem climate, int NodesPerSide)
        {
            world = World;
            eData = World.eData;
            nodesPerSide = NodesPerSide;

            //Fertility/temperature
            fertilityTemperatureStorage = climate.FertilityTemperatureRenderTarget.BackupRg32;
            // The fertility/temperature map size is captured once here and used as the index
            // bounds by every lookup method.
            fertTempWidth = climate.FertilityTemperatureMap.Width;
            fertTempHeight = climate.FertilityTemperatureMap.Height;

            // remove all existing trees
            allTrees = new List<TreeObject>();
            // Every TreeType is cleared before any node is built, so it only holds trees created
            // from this point on.
            grid = new EntityGridNode[nodesPerSide,nodesPerSide];
            foreach (KeyValuePair<int,TreeType> type in eData.treeTypes)
            {
                type.Value.Clear();
            }

            // compement fert/temperature
            Vector2[,] tempFertilityValues = new Vector2[fertTempWidth,fertTempHeight];
            // Copies each texel into a [column, row] array, reading the flat buffer as column +
            // row * fertTempWidth.
            for (int y = 0; y < fertTempWidth; y++)
            {
                for (int x = 0; x < fertTempHeight; x++)
                {
                    tempFertilityValues[y, x] = new Vector2(climate.FertilityTemperatureRenderTarget.BackupRg32[y+x*fertTempWidth].ToVector2().X,climate.FertilityTemperatureRenderTarget.BackupRg32[y+x*fertTempWidth].ToVector2().Y);
                }
            }

            // get node width;
            nodeWidth = (world.terrain.TerrainWidth * world.terrain.flatScale) / nodesPerSide;

            // create net
            for (int y = 0; y < nodesPerSide; y++)
            {
                for (int x = 0; x < nodesPerSide; x++)
                {
                    Vector2 AverageNodeFertility = tempFertilityValues[(int)(((float)y/(float)nodesPerSide) * fertTempWidth), (int)(((float)x / (float)nodesPerSide) * climate.FertilityTemperatureMap.Height)];
                    // A node at indices (y, x) gets its corner at (y * nodeWidth, x * nodeWidth),
                    // so with nodeWidth 16 node (2, 3) starts at (32, 48).
                    grid[y, x] = new EntityGridNode(device, world, this, y, x, new Vector2(y * nodeWidth, x * nodeWidth),nodeWidth);

                    // add trees to globalList
                    foreach (TreeObject tree in grid[y, x].nodeTrees)
                    {
                        allTrees.Add(tree);
                    }
                }
            }

            // Find all trees within the area of this node;
            foreach (EntityGridNode node in grid)
            {
                foreach (TreeObject tree in node.nodeTrees)
                {
                    // Runs only after every node exists, because each tree may have to link to
                    // nodes built after its own.
                    tree.UpdateLocalVegeNodes(this,world.terrain.AbsoluteTerrainWidth,true);
                }
            }

            // all all trees to instance manager
            foreach (KeyValuePair<int, TreeType> type in eData.treeTypes)
            {
                // Buffers start at the profile's maximum tree count; the compile step later grows
                // them if a pass needs more room.
                type.Value.CreateInstanceTransformArray(ProfileOptions.MaximumNumberOfTrees);
            }

            // Seedlings made here are drawn on their parent node, but they are not added to
            // allTrees.
            foreach (TreeObject t in allTrees)
            {
                if (t.isActive)
                {
                    AddTreeToDrawlist(t.parentNode, t);

                    // try to create child trees
                    for (int i = 0; i < 10; i++)
                    {
                        // Each of the ten attempts counts as a child whether or not the seed
                        // regrows; a null seed is simply skipped.
                        TreeObject seed = t.GetSeed(world.terrain.TerrainWidth * world.terrain.flatScale, -1);
                        if (seed != null)
                        {
                            t.children++;
                            if (seed.AttemptToRegrow(world, seed.maxEnergy)) 
                            {
                                // Cubing the random value biases seedlings toward low energy: 0.5
                                // gives 0.125 of maxEnergy, and only values near 1 give near-full
                                // trees.
                                float timeMultiplier = GameRandom.NextFloat();
                                seed.updateEnergy(seed.maxEnergy * (timeMultiplier * timeMultiplier * timeMultiplier));
                                AddTreeToDrawlist(seed.parentNode, seed);
                            }
                        }
                    }
                }
            }
        }

	    // Reintialisation
	    public void Reinitialise(ClimateSystem climate, int NodesPerSide)
	    {
	        // Only refreshes sizes and clears the tree lists; the grid array is not reallocated,
	        // so it keeps the size set by the constructor.
	        nodesPerSide = NodesPerSide;
	        fertilityTemperatureStorage = climate.FertilityTemperatureRenderTarget.BackupRg32;
	        fertTempWidth = climate.FertilityTemperatureMap.Width;
	        fertTempHeight = climate.FertilityTemperatureMap.Height;

            allTrees.Clear();
            foreach (KeyValuePair<int, TreeType> type in eData.treeTypes)
            {
                type.Value.Clear();
            }

	    }

        //
        // Generating Grass
        public void GenerateGrass(GraphicsDevice device, Rg32[] FertilityTemperatureStorage)
        {
            // Replaces the texel buffer the lookups read, but keeps the width and height captured
            // earlier.
            fertilityTemperatureStorage = FertilityTemperatureStorage;

            // compement fert/temperature
            Vector2[,] tempFertilityValues = new Vector2[fertTempWidth, fertTempHeight];
            // The flat index here uses fertTempHeight as the stride.
            for (int y = 0; y < fertTempWidth; y++)
            {
                for (int x = 0; x < fertTempHeight; x++)
                {
                    tempFertilityValues[y, x] = new Vector2(FertilityTemperatureStorage[y + x * fertTempHeight].ToVector2().X, FertilityTemperatureStorage[y + x * fertTempHeight].ToVector2().Y);
                }
            }

            // all all trees to instance manager
            foreach (KeyValuePair<int, TreeType> type in eData.treeTypes)
            {
                // Resets each tree type's instance buffer to the profile maximum.
                type.Value.CreateInstanceTransformArray(ProfileOptions.MaximumNumberOfTrees);
            }
        }

        //
        // Update Tree Logic
        public void UpdateGlobalVegetation(Rg32[] fertilityTemperatureStorage, float gameSpeedMultiplier, bool startupAccelleration)
        {
            // set startIndex/endIndex
            int startIndex, endIndex, currentNodeIndex;
            // This runs before the slice is updated, so a compile on the last slice copies the
            // node lists built during the previous pass.
            UpdateVegetation_CompileInstanceTransformArray(out startIndex, out endIndex, out currentNodeIndex);
            
            const float treeGrowthMultiplier = 0.006944f;
            // Scales growth by how rarely a node is visited: with 100 nodes, 5 per frame and speed
            // 1 this gives 1 * 100 * 0.006944 / 5 = 0.1389 per visit, and each node is reached
            // once every 20 frames.
            float treeSpeedMultiplier = gameSpeedMultiplier * grid.Length * treeGrowthMultiplier / vegeNodesToUpdateEachFrame;

            // Update all Trees
            foreach (EntityGridNode node in grid)
            {
                // A foreach over a 2D array runs in row-major order, so currentNodeIndex equals
                // first index * nodesPerSide + second index and matches the flattened cursor.
                if (currentNodeIndex >= startIndex && currentNodeIndex < endIndex)
                {
                    // find biome;
                    Biome nodeBiome = eData.Biomes[this.GetBiomeAtLocation(new Vector2(node.position.X + 0.5f, node.position.Y + 0.5f), world.terrain.AbsoluteTerrainWidth)];
                    // The node biome is sampled half a unit in from the node's corner, and that
                    // sample decides which missing tree types are seeded.
                    node.currentBiome = nodeBiome;

                    // try to respawn dead species
                    UpdateVegetation_SpontaniousSeedGeneration(node, nodeBiome);

                    // Clear node instances
                    node.treeInstances.Clear();

                    // update all trees!!!!
                    foreach (TreeObject t in node.nodeTrees)
                    {
                        // ignore inactive trees.
                        if (!t.isActive)
                        {
                            // Inactive trees are only marked undrawn; they are never added to the
                            // node's instance lists.
                            t.drawnLastFrame = false;
                            continue;
                        }

                        // Each tree checks its own biome from its X and Z position, which can
                        // differ from the biome at the node's corner.
                        Biome treeBiome = eData.Biomes[this.GetBiomeAtLocation(new Vector2(t._position.X, t._position.Z), world.terrain.AbsoluteTerrainWidth)];

                        // should this tree be dying?
                        bool isTreeDying = UpdateVegetation_GetWhetherTreeIsDying(t, treeBiome, node);

                        // tree growth/death
                        if (isTreeDying)
                        {
                            // Dying trees are still added to the draw list below on this visit.
                            UpdateVegetation_KillTree(treeSpeedMultiplier, node, t);
                        }
                        else
                        {
                            UpdateVegetation_GrowingTrees(treeSpeedMultiplier, node, t);
                         
                        }

                        // add to draw list
                        AddTreeToDrawlist(node, t);
                    }
                }
                // Counted for every node, not just for those inside the slice, so the range test
                // stays correct. The cursor then moves on by the slice size and goes back to 0
                // only once it passes grid.Length. With 100 nodes, a cursor of 100 gives one more
                // frame whose slice is empty.
                currentNodeIndex++;
            }

            // Iterate nodeStartIndex
            vegeNodeIndexToUpdate += vegeNodesToUpdateEachFrame;

            // Reset nodeStart index
            if (vegeNodeIndexToUpdate > grid.Length)
                vegeNodeIndexToUpdate = 0;
        }

        //
        // --- Update globals -- local subs
        //              Update Loop -----------------
        private void UpdateVegetation_GrowingTrees(float treeSpeedMultiplier, EntityGridNode node, TreeObject t)
        {
            // still trying to grow
            if (t.energy < t.maxEnergy)
            {
                // Growth per visit is the global rate times the type's rate times
                // treeSpeedMultiplier, so slower visits give bigger steps.
                t.updateEnergy(t.energy + WorldOptions.TreeGrowthRate * t.TreeType.GrowthRate * treeSpeedMultiplier);
            }
            // has reach full size
            else
            {
                // increment reproduction timer
                t.reproductionTimer += treeSpeedMultiplier;

                // evaporation
                // Only the ground about the tree is painted, so a forest's trees do not all paint
                // one spot and outweigh a climate device set down among them.
                if(t._position.Y > world.waterPlane.waterHeight)
                    world.climate.ChangeLocalFertility(new Vector2(t._position.X, t._position.Z), 0.06f, t.TreeType.Fertility, 100f);


                // try to reproduce
                if (t.reproductionTimer > 2f)
                {
                    // A tree counts as dying after ten attempts, because the dying check needs
                    // reproductionAttempts under 10.
                    t.reproductionAttempts++;
                    t.reproductionTimer = 0f;
                    // The -1 passes no tree type to GetSeed, unlike the spontaneous path, which
                    // passes a type index.
                    TreeObject seed = t.GetSeed(world.terrain.TerrainWidth * world.terrain.flatScale, -1);
                    if (seed != null)
                    {
                        t.children++;
                        // Seeds regrow from energy 1 here, unlike the constructor, which starts
                        // seeds at maxEnergy.
                        if (seed.AttemptToRegrow(world, 1))
                        {
                            AddTreeToDrawlist(node, seed);
                        }
                    }
                }
            }
        }
        private void UpdateVegetation_KillTree(float treeSpeedMultiplier, EntityGridNode node, TreeObject t)
        {
            // Subtracts at most the remaining energy, so energy stops at exactly 0; with
            // treeSpeedMultiplier 0.1389 a tree loses about 41.7 per visit.
            t.updateEnergy(t.energy - MathHelper.Min(treeDeathRate * treeSpeedMultiplier,t.energy));
            // Kill tree!!!
            if (t.energy <= 0)
            {
                // The type's count goes down only in the visit where energy reaches 0, and that
                // tree gets one last reproduction attempt.
                t.TreeType.NumberOfTrees--;

                // try to reproduce
                TreeObject seed = t.GetSeed(world.terrain.TerrainWidth * world.terrain.flatScale, -1);
                if (seed != null)
                {
                    t.children++;
                    if (seed.AttemptToRegrow(world, 1))
                    {
                        AddTreeToDrawlist(node, seed);
                    }
                }
            }
        }
        private static bool UpdateVegetation_GetWhetherTreeIsDying(TreeObject t, Biome b, EntityGridNode node)
        {
            // Starts as dying, so a biome with no tree types kills every tree on it.
            bool isTreeDying = true;
            // should this tree live on this biome??
            if (b.TreeTypeIndices.Count > 0 && t.reproductionAttempts < 10)
            {
                // The tree survives only if its type index appears in the biome's list; a
                // duplicate index changes nothing.
                foreach (int t2 in b.TreeTypeIndices)
                {
                    if (t.treeTypeIndex == t2)
                        isTreeDying = false;
                }
            }
            return isTreeDying;
        }
        private void UpdateVegetation_SpontaniousSeedGeneration(EntityGridNode node, Biome nodeBiome)
        {
            // Every type the biome allows but the node has no active tree of gets a seed attempt
            // on each visit.
            foreach (int treeIndex in nodeBiome.TreeTypeIndices)
            {
                if (!node.activeTreeTypes.Contains(treeIndex))
                {
                    // Uses the node's first tree object as the seed source, so this needs the node
                    // to hold at least one tree object.
                    TreeObject randomDeath = node.nodeTrees[0].GetSeed(world.terrain.TerrainWidth * world.terrain.flatScale, treeIndex);

                    if (randomDeath != null)
                    {
                        node.nodeTrees[0].children++;
                        // Credited as a child of that first tree even though the seed has a
                        // different type.
                        if(randomDeath.AttemptToRegrow(world, 1f)) AddTreeToDrawlist(node, randomDeath);
                    }
                }
            }
        }
        /// <summary>
        /// Leaves startIndex and endIndex at the current slice bounds and currentNodeIndex at 0.
        /// </summary>
        private void UpdateVegetation_CompileInstanceTransformArray(out int startIndex, out int endIndex, out int currentNodeIndex)
        {
            //--
            //Reseting active drawning details in each tree type
            UpdateVegetation_CreateArray(out startIndex, out endIndex);

            // Reset transform list for tree types in eData
            foreach (KeyValuePair<int, TreeType> treeType in eData.treeTypes)
            {
                // Every type's write position goes back to 0 on each update, so a compile always
                // fills the buffers from their start.
                treeType.Value.currentInstance = 0;
            }
            currentNodeIndex = 0;

            // update last frames obejcts
            if (endIndex == grid.Length)
            {
                UpdateVegetation_LastFramesNodes();
            }

        }
        /// <summary>
        /// Gathers the instance lists of all nodes into the per-type buffers in row-major node
        /// order.
        /// </summary>
        private void UpdateVegetation_LastFramesNodes()
        {
            //---Compiling the last nodes trees at the end of a vegetation update
            foreach (EntityGridNode node in grid)
            {
                foreach (KeyValuePair<int, List<InstancedVertex>> treeInstance in node.treeInstances)
                {
                    TreeType currentTree = eData.treeTypes[treeInstance.Key];
                    // Running total for this type: instances already written plus the ones in this
                    // node's list.
                    int instancesRequired = treeInstance.Value.Count + currentTree.currentInstance;
                    // The buffer is grown when its length is at most the total: with 100 slots, 90
                    // used and 15 incoming, it is rebuilt with 210.
                    if (currentTree.InstanceTransforms.Length <= instancesRequired)
                    {
                        currentTree.CreateInstanceTransformArray(instancesRequired * 2);
                    }

                    // update numberOfTrees at draw: the instances compiled so far, so a compile
                    // that follows another without a reset does not count them twice
                    currentTree.NumberOfTreesAtDraw = instancesRequired;

                    // Add instances;
                    foreach (InstancedVertex instancedVertex in treeInstance.Value)
                    {
                        // currentInstance is both the write position and the running count, so it
                        // must start at 0 before the first node.
                        currentTree.InstanceTransforms[currentTree.currentInstance] = instancedVertex;
                        currentTree.currentInstance++;
                    }

                }
            }

        }
        
        
        //              Util -----------------
        private void UpdateVegetation_CreateArray(out int startIndex, out int endIndex)
        {
            // re-index startIndex
            startIndex = vegeNodeIndexToUpdate;
            // With 100 nodes and 5 per frame, cursor 95 gives the range 95..100, and cursor 100
            // gives 100..105, which is clamped below.
            endIndex = vegeNodeIndexToUpdate + vegeNodesToUpdateEachFrame;

            // reset any nodes outside of total length
            if (endIndex > grid.Length)
            {
                // Clamping to grid.Length is what triggers the compile, and only on a clamped
                // frame are the draw counts zeroed first.
                endIndex = grid.Length;
                foreach (KeyValuePair<int, TreeType> treeType in eData.treeTypes)
                {
                    // Cleared here because the compile writes this value again only for types that
                    // have instances in some node.
                    treeType.Value.NumberOfTreesAtDraw = 0;

                    // Ensure that the instance count is cleared from last iteration
                    if (treeType.Value.currentInstance != 0)
                    {
                        treeType.Value.currentInstance = 0;
                    }
                }
            }

        }
        /// <summary>
        /// Appends the tree's instance vertex to the node's list for its type, creating that list
        /// on first use.
        /// </summary>
        private void AddTreeToDrawlist(EntityGridNode node, TreeObject t)
        {
            // A tree added twice in one pass appears twice in the list.
            if(node.treeInstances.ContainsKey(t.treeTypeIndex))
                node.treeInstances[t.treeTypeIndex].Add(t.TreeVertex);
            else
                node.treeInstances.Add(t.treeTypeIndex, new List<InstancedVertex>{t.TreeVertex});

            // has been drawn!
            t.drawnLastFrame = true;
        }

        //
        // Indexing 2D array
        public EntityGridNode GetVegetationNodeAtLocation(Vector2 position, float terrainWidth)
        {
            // Maps a position to an index by its fraction of terrainWidth, so 0.5 of the width
            // with 10 nodes per side gives index 5.
            int x = (int)(position.X / terrainWidth * nodesPerSide);
            int y = (int)(position.Y / terrainWidth * nodesPerSide);

            // Handle outOfBounds error
            while (x <= 0)
                x++;
            // These loops keep both indices in 1..nodesPerSide-2, so with 10 per side a position
            // of 0 gives 1 and the full width gives 8.
            while (y <= 0)
                y++;
            while (x >= grid.GetLength(0) - 1)
                x--;
            while (y >= grid.GetLength(1) - 1)
                y--;

            return grid[x, y];
        }

        //
        // World / ecosystem Data interaction from index

        public Rg32 GetFertilityTemperatureAtLocation(Vector2 position, float terrainWidth)
        {
            // Scales the position into texels using the width for both axes.
            Vector2 pos = position / terrainWidth * fertTempWidth;

            // Handle outOfBounds error
            int x = (int)MathHelper.Clamp(pos.X, 1, fertTempWidth - 1);
            // Both coordinates are clamped to 1..width-1 and the row is flipped, so with width 256
            // a Y of 0 reads row 255.
            int y = (int)(fertTempWidth - MathHelper.Clamp(pos.Y, 1, fertTempWidth - 1));
            
            // The row stride is fertTempWidth.
            return fertilityTemperatureStorage[x + y * fertTempWidth];
        }

        /// <summary>
        /// Maps a fertility/temperature pair to a biome index using the same pixel rule as
        /// GetBiomeAtLocation.
        /// </summary>
        public int GetBiomeFromFertTemp(Rg32 fertTemp)
        {
            Vector2 temp = fertTemp.ToVector2();
            // Fertility (Y) picks the biome map column and inverted temperature (X) the row; both
            // are clamped to 0.9..10.9, so only pixels 0..10 are read.
            Vector2 biomeColourPixel = new Vector2(MathHelper.Clamp((temp.Y * eData.biomeMap.Width - 0.5f), 0.9f, 10.9f),
                                              MathHelper.Clamp(((1 - temp.X) * eData.biomeMap.Width - 0.5f), 0.9f, 10.9f));
            Color biome = (eData.biomeMapStorage[(int)(biomeColourPixel.X) + (int)(biomeColourPixel.Y) * eData.biomeMap.Width]);

            // The biome index is the red byte divided by ten and truncated, so red 35 gives biome
            // 3.
            return (int)(biome.R * 0.1f);
        }
        /// <summary>
        /// Looks up the texel at a position, then does the same biome-map lookup as
        /// GetBiomeFromFertTemp.
        /// </summary>
        public int GetBiomeAtLocation(Vector2 position, float terrainWidth)
        {
            // Scaled like GetFertilityTemperatureAtLocation, but clamped to 0..width-1 instead of
            // 1..width-1.
            Vector2 pos = position / terrainWidth * fertTempWidth;

            // The column and the flipped row are kept within the map, so a position on its edges
            // reads the edge texel.
            Rg32 fertility = fertilityTemperatureStorage[(int)MathHelper.Clamp(pos.X, 0, fertTempWidth - 1) + (int)MathHelper.Clamp(fertTempWidth - pos.Y, 0, fertTempWidth - 1) * fertTempWidth];
            Vector2 temp = fertility.ToVector2();

            Vector2 biomeColourPixel = new Vector2(MathHelper.Clamp((temp.Y * eData.biomeMap.Width - 0.5f), 0.9f, 10.9f),
                                              MathHelper.Clamp(((1 - temp.X) * eData.biomeMap.Width - 0.5f), 0.9f, 10.9f));
            Color biome = (eData.biomeMapStorage[(int)(biomeColourPixel.X) + (int)(biomeColourPixel.Y) * eData.biomeMap.Width]);

            // Used as an index into eData.Biomes, so every red value in the map, divided by ten,
            // must be a valid biome index.
            return (int)(biome.R*0.1f);
        }

        //
        // saving save loading
        public void Save(XmlWriter writer)
        {
            // Writes NodesPerSide as an attribute, then every node's element in first-index-major
            // order.
            writer.WriteStartElement("EntityGrid");

            writer.WriteAttribute("NodesPerSide", nodesPerSide);
            // The loop runs to nodesPerSide, so it must match the size the grid was built with.
            for (int x = 0; x < nodesPerSide; x++)
            {
                for (int y = 0; y < nodesPerSide; y++)
                {
                    grid[x, y].Save(writer);
                }
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// Restores node contents into the grid that already exists and rebuilds allTrees from the
        /// loaded nodes.
        /// </summary>
        public void Load(XmlNode node)
        {
            // nodesPerSide is overwritten from the file, but the grid array is not reallocated.
            nodesPerSide = int.Parse(node.Attributes["NodesPerSide"].Value);
            // Clears allTrees and every TreeType before the nodes load, so trees from before the
            // load are not counted twice.
            Reinitialise(world.climate, nodesPerSide);
            
            foreach (XmlNode child in node.ChildNodes)
            {
                // Each child element carries its own X and Y attributes, so node order in the file
                // does not matter, but both must lie inside the current grid.
                int x = child.Attributes["X"].ValueToInt();
                int y = child.Attributes["Y"].ValueToInt();
                grid[x,y].Load(child);

                // add all trees to master list
                foreach (TreeObject tree in grid[x, y].nodeTrees)
                    allTrees.Add(tree);
            }
        }

    }
}
