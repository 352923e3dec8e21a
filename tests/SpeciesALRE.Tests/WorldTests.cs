using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using Xunit;
using GameWorld = SpeciesALRE.World.World;

namespace SpeciesALRE.Tests
{
    // The world as Game1 builds it (BuildWorld through the loading screen) and runs it frame by
    // frame.
    [Collection("Game")]
    public class WorldTests
    {
        readonly TestGame game;
        public WorldTests(GameFixture fixture) { game = fixture.Game; }

        GameWorld NewWorld(int seed, int creatures)
        {
            return game.LoadWorld(seed, WorldCreaturesOption.Initialise_Random, creatures);
        }

        // The climate map at a world position as creatures, trees and devices read it: X is the
        // temperature, Y the fertility.
        static Vector2 Climate(GameWorld world, float x, float z)
        {
            return world.vegeGrid.GetFertilityTemperatureAtLocation(new Vector2(x, z), world.terrain.AbsoluteTerrainWidth).ToVector2();
        }

        static Biome BiomeAt(GameWorld world, float x, float z)
        {
            return world.eData.Biomes[world.vegeGrid.GetBiomeAtLocation(new Vector2(x, z), world.terrain.AbsoluteTerrainWidth)];
        }

        // Every tree and creature: where it stands, and its type and energy or its genes.
        static string Signature(GameWorld world)
        {
            return string.Join(";", world.vegeGrid.allTrees.Where(t => t.isActive).Select(t => t._position.X + "," + t._position.Z + "," + t.treeTypeIndex + "," + t.energy))
                + "|" + string.Join(";", world.creatureList.Select(c => c._position.X + "," + c._position.Z + ":" + string.Join(",", c.GeneticValues)));
        }

        [Fact]
        public void SeedBuildsAWorldWithTreesAndTheChosenCreatures()
        {
            GameWorld world = NewWorld(42, 12);
            TreeObject[] trees = world.vegeGrid.allTrees.Where(t => t.isActive).ToArray();
            Assert.NotEmpty(trees);
            Assert.All(trees, t => Assert.True(t.parentNode.currentBiome.TreeTypeIndices.Contains(t.treeTypeIndex)));
            Assert.Equal(12, world.creatureList.Count());
            Assert.Equal(12, world.creatureList.liveCreatures);
            Assert.Single(world.speciesList);
            Assert.All(world.creatureList, c => Assert.False(world.Nursery.WithinNursery(c._position)));

            string first = Signature(world);
            Assert.Equal(first, Signature(NewWorld(42, 12)));
            Assert.NotEqual(first, Signature(NewWorld(7, 12)));
        }

        [Fact]
        public void ClimateMapFollowsTheGlobalValues()
        {
            GameWorld world = NewWorld(3, 1);
            float width = world.terrain.AbsoluteTerrainWidth, x = width * 0.5f, far = width * 0.7f;
            Vector2 before = Climate(world, x, far);
            float readout = world.cCamera.temperature;
            world.climate.globalTemperature = 0.5f;
            world.climate.globalFertility = -0.5f;
            // Fewer frames than one pass over the grid's nodes (80), so no grown tree feeds the
            // ground yet.
            game.Frames(75);
            Vector2 after = Climate(world, x, far);
            Assert.True(after.X > before.X + 0.004f, "temperature " + before.X + " -> " + after.X);
            Assert.True(after.Y < before.Y - 0.008f, "fertility " + before.Y + " -> " + after.Y);
            Assert.True(world.cCamera.temperature > readout + 0.4f, "readout " + readout + " -> " + world.cCamera.temperature);
        }

        // The mean fertility on the ground under the trees.
        static float MeanFertility(GameWorld world, IEnumerable<TreeObject> trees)
        {
            return trees.Average(t => Climate(world, t._position.X, t._position.Z).Y);
        }

        [Fact]
        public void UpdateEcosystemGrowsTheTreesAndTheyFeedTheGround()
        {
            GameWorld world = NewWorld(5, 1);
            var trees = world.vegeGrid.allTrees.Where(t => t.isActive).ToList();
            float energy = trees.Sum(t => t.energy);
            float fertility = MeanFertility(world, trees);
            game.Frames(340);
            float grown = world.vegeGrid.allTrees.Where(t => t.isActive).Sum(t => t.energy);
            Assert.True(grown > energy * 1.2f, energy + " -> " + grown);
            // Grown trees above the water push the fertility around them towards their own (mostly
            // Oak, 0.65, in this forest); the stand-in's flat land must count as above the water.
            Assert.True(MeanFertility(world, trees) > fertility + 0.005f, fertility + " -> " + MeanFertility(world, trees));
        }

        [Fact]
        public void EverythingKeepsWithinTheSoftWallsOfTheWorldBuilt()
        {
            float size = game.world.worldSize;
            game.world.worldSize = 0.5f;
            try
            {
                GameWorld world = NewWorld(11, 4);
                float width = world.terrain.AbsoluteTerrainWidth, low = width * 0.05f, high = width * 0.95f;
                Assert.All(world.vegeGrid.allTrees.Where(t => t.isActive), t => Assert.True(world.MapBoundaries.Contains(t._position)));
                Assert.All(world.creatureList, c => Assert.True(world.MapBoundaries.Contains(c._position)));

                Creature creature = world.creatureList.First();
                creature._position = new Vector3(-500, 0, width + 500);
                world.cCamera.rtsTarget = new Vector3(width * 2, 0, -500);
                game.Frames(1);
                Assert.Equal(new Vector2(low, high), new Vector2(creature._position.X, creature._position.Z));
                Assert.Equal(new Vector2(high, low), new Vector2(world.cCamera.rtsTarget.X, world.cCamera.rtsTarget.Z));
            }
            finally
            {
                game.world.worldSize = size;
            }
        }

        [Fact]
        public void BiomesIceAndWaterFollowTheClimate()
        {
            GameWorld world = NewWorld(13, 1);
            float width = world.terrain.AbsoluteTerrainWidth;
            Vector3 camera = world.cCamera._position;
            Assert.Equal("Forest", BiomeAt(world, camera.X, camera.Z).Name);
            Assert.True(world.cCamera.temperature > 0);

            // Frozen ground under the camera: below the 0.21 at which creatures and rovers find
            // ice, shown below 0 degrees, tundra on the grid and on the satellite map.
            world.climate.ChangeLocalTemperature(new Vector2(camera.X, camera.Z), 1, 0);
            game.Frames(61);
            Biome tundra = BiomeAt(world, camera.X, camera.Z);
            Assert.True(Climate(world, camera.X, camera.Z).X < 0.21f);
            Assert.True(world.cCamera.temperature < 0);
            Assert.Equal("Tundra", tundra.Name);
            Color[] satMap = new Color[128 * 128];
            game.terrainGlobalImage.GetData(satMap);
            Assert.Equal(tundra.GroundColour, satMap[(int)(camera.X / width * 128) + (int)(camera.Z / width * 128) * 128]);

            // The stand-in renderer draws no relief, so the climate gets a height map whose near
            // half (small Z, its first rows) is high ground and whose far half lies under water.
            Texture2D relief = new Texture2D(game.GraphicsDevice, 64, 64, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] heights = new Color[64 * 64];
            for (int i = 0; i < heights.Length; i++)
                heights[i] = i < heights.Length / 2 ? Color.White : Color.Black;
            relief.SetData(heights);
            world.climate.Refresh(game.GraphicsDevice, relief, world.waterPlane.waterHeightRatio);

            Vector2 highGround = Climate(world, width / 2, width / 4), water = Climate(world, width / 2, width * 0.9f);
            Assert.Equal(0f, water.Y);
            Assert.True(highGround.Y > 0);
            Assert.True(highGround.X < water.X);
        }
    }
}
