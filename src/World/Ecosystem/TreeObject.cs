/*
 * Models one tree as a slot owned by an EntityGridNode, whose energy decides whether it is alive,
 * how large it is drawn and whether creatures can eat it. Activate and Deactivate keep the node's
 * active and inactive lists and its set of active tree types in step with isActive. updateEnergy
 * stores a new energy, flips activity at zero and rebuilds size, transform and the instanced
 * vertex. GetSeed reuses an inactive tree in a nearby node rather than allocating one, and
 * AttemptToRegrow brings such a tree back to life. Save and Load write and read the state as one
 * XML element.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using SpeciesALRE.World;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.Drawables;
using SpeciesALRE.Instancing;
using SpeciesALRE.World.Ecosystem;
#endregion
namespace SpeciesALRE.World.Ecosystem
{
    public class TreeObject : Entity, IEdible, ISmellable, ISaveLoadable
    {

        public float size;
        public float foliageAmount;
        public int treeTypeIndex;
        public float randomVariable;
        public int listIndex;
        public float reproductionAttempts;
        public float reproductionTimer;
        public EntityGridNode parentNode;

        /// <summary>
        /// energy is the current amount, currentMaxEnergy the highest energy reached since the last
        /// regrowth, and maxEnergy the tree type's full energy; their ratios give foliage amount
        /// and size.
        /// </summary>
        public float energy;
        public float currentMaxEnergy;
        public float maxEnergy;

        public Color colour;
        public bool drawnLastFrame;

        public int children = 0;

        #region EDIBLE ENTITY - ENERGY
        /// <summary>
        /// A tree counts as food only while active and holding energy, so a drained tree is skipped
        /// even before it is reused.
        /// </summary>
        public bool IsEdible { get { return isActive && energy > 0; } }
        public float EdibleEnergy { get { return energy; } }
        public float Efficiency { get { return TreeType.Efficiency; } }

        #endregion

        #region ACTIVITY FUNCTIONS
        /// <summary>
        /// Guarded by isActive, so a second call does not add the tree to activeTrees twice; the
        /// type index is added to activeTreeTypes only once, and the reproduction counters restart
        /// for the new life.
        /// </summary>
        public void Activate()
        {
            if (!isActive)
            {
                isActive = true;
                parentNode.activeTrees.Add(this);
                parentNode.inactiveTrees.Remove(this);
                if (!parentNode.activeTreeTypes.Contains(treeTypeIndex))
                    parentNode.activeTreeTypes.Add(treeTypeIndex);
                reproductionAttempts = 0;
                reproductionTimer = 0;
            }
        }

        public void Deactivate()
        {
            if (isActive)
            {
                isActive = false;
                parentNode.inactiveTrees.Add(this);
                parentNode.activeTrees.Remove(this);
                // The type index stays in activeTreeTypes while any other active tree in this node
                // still has the same type, and is removed only when this was the last one.
                bool removeTreeTypeFromList = true;
                foreach (TreeObject tree in parentNode.activeTrees)
                    if (tree.treeTypeIndex == treeTypeIndex)
                        removeTreeTypeFromList = false;
                if (removeTreeTypeFromList)
                    parentNode.activeTreeTypes.Remove(treeTypeIndex);
            }
        }
        #endregion

        #region INSTANCING STUFF
        public override Vector3 _positionWithHeight
        {
            get
            {
                // Raises the reported position by the foliage height so that things placed at this
                // point sit at the canopy rather than the trunk base.
                Vector3 position = _position;
                position.Y += FoliageHeight;
                return position;
            }
        }

        public float FoliageHeight { get; private set; }
        /// <summary>
        /// Looks the type up in the current environment data on every access, so changing
        /// treeTypeIndex immediately changes size, efficiency and seeding values.
        /// </summary>
        public TreeType TreeType { get { return EnvironmentData.currentInstance.treeTypes[treeTypeIndex]; } }
        public Matrix TransformMatrix { get { return transformMatrix; } }
        public InstancedVertex TreeVertex { get { return treeVertex; } set { treeVertex = value; } }
        Matrix transformMatrix = Matrix.Identity;

        InstancedVertex treeVertex;

        #endregion

        #region PREDATOR DECISION MAKING
        float foodSourceOptimality = 0;
        public int NumberOfCreaturesTryingToEatMe { get; set; }
        public float FoodSourceOptimality { get { return foodSourceOptimality; } }

        /// <summary>
        /// Scores this tree for one predator as shared energy gain minus travel cost. Example: 100
        /// energy, efficiency 0.5, vegeDiet 1 gives 50, capped at 40 free capacity; one other eater
        /// halves it to 20; motivation 2 makes 40. Distance 10, speed 5, walk loss 1 costs 2,
        /// divided by motivation gives 1, so the optimality is 39.
        /// </summary>
        public void CalculateOptimality(Creature predator)
        {
            float InitialEnergyValue = MathHelper.Min(EdibleEnergy * Efficiency * predator.Phenotype.vegeDiet.Value, predator.MaximumEnergy - predator.Energy.Value);
            float distTermPreMulti = Vector3.Distance(predator._position, _position) / predator.Phenotype.WalkSpeed * predator.Phenotype.energyWalkLoss;

            float connectednessTerm = InitialEnergyValue / (float)(NumberOfCreaturesTryingToEatMe + 1); // Division already based on connectedness
            connectednessTerm *= predator.Personality.Motivation;

            float terms = distTermPreMulti;
            terms /= predator.Personality.Motivation;
            foodSourceOptimality = connectednessTerm - terms;
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Sets only the parent node and leaves every other field at its default until Load or
        /// other code fills it.
        /// </summary>
        public TreeObject(EntityGridNode parent)
        {
            parentNode = parent;
        }
        public TreeObject(EntityGridNode parent, Vector3 Position, int TreeType, float Energy, float MaxEnergy, Color Colour, int ListIndex)
        {
            parentNode = parent;

            _position = Position;
            treeTypeIndex = TreeType;
            maxEnergy = MaxEnergy;
            energy = Energy;
            currentMaxEnergy = Energy;
            listIndex = ListIndex;

            // Zero starting energy marks the tree as unused; Deactivate acts only if isActive is
            // already set.
            if (energy == 0)
            {
                Deactivate();
            }

            // Size grows with the share of the type's full energy, e.g. 50 of 100 energy on a type
            // of size 2 gives size 1.
            size = (energy / maxEnergy) * this.TreeType.Size;
            FoliageHeight = size * this.TreeType.FoliageHeight;
            colour = Colour;

            // The stored random value fixes the yaw, spread over roughly one full turn in radians,
            // and is saved so a loaded tree keeps the same orientation.
            randomVariable = (float)GameRandom.NextDouble();
            _rotation = (randomVariable * 6.28f);

            // Scales first, then turns about Y, then moves to the position, so the tree rotates in
            // place instead of orbiting the origin.
            transformMatrix = Matrix.CreateScale(size) * Matrix.CreateRotationY(_rotation) * Matrix.CreateTranslation(_position);

            treeVertex = new InstancedVertex(this);
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Returns an inactive tree prepared as a seedling, or null when the chosen node has no
        /// inactive tree. A treeType of -1 keeps this tree's type. The seed's energy is not set and
        /// it is not activated here.
        /// </summary>
        public TreeObject GetSeed(float totalTerrainWidth, int treeType)
        {
            // The offset on each axis lies within half this width either way, so seeds land up to
            // SeedTravelDistance times 100 units from the parent.
            float randomWidth = TreeType.SeedTravelDistance * 200;

            Vector3 newSeedPosition = _position + new Vector3(((GameRandom.NextFloat() - 0.5f) * randomWidth), 0, ((GameRandom.NextFloat() - 0.5f) * randomWidth));

            newSeedPosition.X = MathHelper.Clamp(newSeedPosition.X, totalTerrainWidth * MapBoundaries.LowerEdge, totalTerrainWidth * MapBoundaries.UpperEdge);
            newSeedPosition.Z = MathHelper.Clamp(newSeedPosition.Z, totalTerrainWidth * MapBoundaries.LowerEdge, totalTerrainWidth * MapBoundaries.UpperEdge);

            // Maps the position to a grid cell, e.g. X at a quarter of the terrain width with 8
            // nodes per side gives baseX 2.
            int baseX = (int)((newSeedPosition.X / totalTerrainWidth) * (parentNode.parentGrid.nodesPerSide));
            int baseZ = (int)((newSeedPosition.Z / totalTerrainWidth) * (parentNode.parentGrid.nodesPerSide));

            while (!(baseX > 0)) baseX++;
            while (!(baseZ > 0)) baseZ++;
            while (!(baseX < parentNode.parentGrid.grid.GetLength(0) - 1)) baseX--;
            while (!(baseZ < parentNode.parentGrid.grid.GetLength(1) - 1)) baseZ--;

            foreach (TreeObject seed in parentNode.parentGrid.grid[baseX, baseZ].nodeTrees)
            {
                if (!(seed.isActive))
                {
                    // Each channel shifts by -25 to 24, giving the seedling a colour near its
                    // parent's, clamped to a valid byte.
                    int randomTint = GameRandom.Next(50) - 25;
                    int randomTint2 = GameRandom.Next(50) - 25;
                    int randomTint3 = GameRandom.Next(50) - 25;
                    seed.colour = colour;
                    seed.colour.R = (byte)MathHelper.Clamp((int)seed.colour.R + randomTint, 0, 255);
                    seed.colour.G = (byte)MathHelper.Clamp((int)seed.colour.G + randomTint2, 0, 255);
                    seed.colour.B = (byte)MathHelper.Clamp((int)seed.colour.B + randomTint3, 0, 255);
                    seed.treeVertex.Colour = seed.colour.ToVector4();
                    if (treeType == -1)
                        seed.treeTypeIndex = treeTypeIndex;
                    else
                        seed.treeTypeIndex = treeType;
                    // The seed's full energy comes from its own type, which may differ from this
                    // tree's when treeType is given.
                    seed.maxEnergy = EnvironmentData.currentInstance.treeTypes[seed.treeTypeIndex].Energy;
                    seed._position = newSeedPosition;
                    return seed;
                }
            }
            return null;
        }

        /// <summary>
        /// Regrows only where the biome still allows more active trees in this node and the biome
        /// lists this tree's type.
        /// </summary>
        public bool AttemptToRegrow(World world, float spawnEnergy)
        {
            Biome parentBiome = world.eData.Biomes[parentNode.parentGrid.GetBiomeAtLocation(new Vector2(_position.X, _position.Z), world.terrain.AbsoluteTerrainWidth)];
            if (parentBiome.totalFrequency * WorldOptions.ForestDensity > parentNode.activeTrees.Count)
                if (parentBiome.TreeTypeIndices.Contains(treeTypeIndex))
                {
                    _position = new Vector3(_position.X, world.terrain.getHeight(_position.X, _position.Z), _position.Z);
                    // Zeroing the running maximum lets updateEnergy set it to spawnEnergy, so a
                    // regrown tree starts small and at full foliage.
                    currentMaxEnergy = 0;
                    updateEnergy(spawnEnergy);
                    // The type count rises only on a successful regrowth, matching the increment
                    // Load makes for each active tree.
                    TreeType.NumberOfTrees += 1;
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Nothing stops the amount exceeding the energy; updateEnergy then clamps to zero and
        /// deactivates the tree.
        /// </summary>
        public void Consume(float amount)
        {
            updateEnergy(energy - amount);
        }

        /// <summary>
        /// Order matters: activity changes first so list membership is right, then visuals are
        /// rebuilt only for active trees. While active, currentMaxEnergy is at least energy and
        /// above zero, so foliageAmount lies in (0, 1]; e.g. 30 energy after a maximum of 30 gives
        /// 1, and consuming 10 then gives 20/30, about 0.67.
        /// </summary>
        public void updateEnergy(float Energy)
        {
            energy = Energy;

            if (isActive) // if active
            {
                if (energy <= 0)
                {
                    energy = 0;
                    Deactivate();
                }
            }
            else // If inactive
            {
                if (energy > 0)
                {
                    Activate();
                }
            }

            if (isActive)
            {
                if (energy > currentMaxEnergy)
                    currentMaxEnergy = energy;

                foliageAmount = energy / currentMaxEnergy;

                // Size follows the highest energy reached, not the current one, so eating thins
                // the foliage through the alpha channel without shrinking the tree.
                size = (currentMaxEnergy / maxEnergy) * TreeType.Size;
                FoliageHeight = size * TreeType.FoliageHeight;

                transformMatrix = Matrix.CreateScale(size) * Matrix.CreateRotationY(_rotation) * Matrix.CreateTranslation(_position);

                treeVertex.Matrix = transformMatrix;
                // Foliage amount travels to the shader in the colour's alpha channel.
                treeVertex.Colour.W = foliageAmount;

            }
        }

        #endregion

        #region Save + Load
        /// <summary>
        /// A function used in the saving process
        /// </summary>
        /// <param name="writer">The writer which is writing the file</param>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Tree");
            writer.WriteAttribute("IsActive", isActive);
            writer.WriteAttribute("Type", TreeType.index);
            writer.WriteAttribute("_position", _position);
            writer.WriteAttribute("Colour", colour);
            if (isActive) // Tree is alive and can be saved as such
            {
                writer.WriteAttribute("Energy", energy);
                writer.WriteAttribute("MaxEnergy", maxEnergy);
                writer.WriteAttribute("CurrentMaxEnergy", currentMaxEnergy);
            }
            else // Tree is dead and must be saved as though it has no energy values (so as to avoid instability in creatures that would try to eat it later and what not)
            {
                writer.WriteAttribute("Energy", 0f);
                writer.WriteAttribute("MaxEnergy", 0f);
                writer.WriteAttribute("CurrentMaxEnergy", 0f);
            }
            writer.WriteAttribute("ReproductionAttempts", reproductionAttempts);
            writer.WriteAttribute("Random", randomVariable);
            writer.WriteAttribute("Index", listIndex);
            writer.WriteEndElement();
        }

        /// <summary>
        /// A function used in the loading process
        /// </summary>
        /// <param name="node">The xmlnode from which the values are extracted</param>
        public void Load(XmlNode node)
        {
            isActive = node.Attributes["IsActive"].ValueToBool();
            treeTypeIndex = node.Attributes["Type"].ValueToInt();
            _position = node.Attributes["_position"].ValueToVector3();
            colour = node.Attributes["Colour"].ValueToColor();
            float energyFromNode = node.Attributes["Energy"].ValueToFloat();
            maxEnergy = node.Attributes["MaxEnergy"].ValueToFloat();
            currentMaxEnergy = node.Attributes["CurrentMaxEnergy"].ValueToFloat();
            reproductionAttempts = node.Attributes["ReproductionAttempts"].ValueToFloat();
            randomVariable = node.Attributes["Random"].ValueToFloat();
            listIndex = node.Attributes["Index"].ValueToInt();
            // Rebuilds the rotation from the saved random value exactly as the constructor does,
            // so it needs no attribute of its own.
            _rotation = (randomVariable * 6.28f);

            // Reads energy last so updateEnergy sees the loaded maxima and rebuilds size and
            // matrix. The loaded isActive already matches the energy, so it neither activates nor
            // deactivates the tree; EntityGridNode.Load fills the node's lists.
            updateEnergy(energyFromNode);

            if (isActive)
                TreeType.NumberOfTrees += 1;
        }
        #endregion
    }
}
