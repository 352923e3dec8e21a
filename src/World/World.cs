using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Particles;
using SpeciesALRE.Drawables;
using SpeciesALRE.World.Artificial;
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.World
{
    /// <summary>
    /// The simulation's hub: terrain, water, climate, vegetation, creatures, species, the player's
    /// machines and the camera. Game1 creates it once, fills cData/eData/sData, calls
    /// LoadWorldContent and InitialiseDisplayElements, then BuildWorld for every new or loaded game,
    /// and each frame UpdateEcosystem, PrepareDraw, Draw and DrawSatMap.
    /// </summary>
    public class World
    {
        #region Fields
        public CreatureData cData;
        public EnvironmentData eData;
        public StatData sData;

        public QuadTerrain terrain;
        /// <summary>
        /// World units between two height map samples (the terrain's flatScale).
        /// </summary>
        public float terrainScale;
        /// <summary>
        /// Set by the new-world screen before BuildWorld; scales the terrain, the height map's
        /// features and the camera's reach.
        /// </summary>
        public float worldSize = 1f;
        public HeightMap heightMap;
        public WaterPlane waterPlane;
        public EntityGrid vegeGrid;
        public ClimateSystem climate;
        public GameCamera cCamera;
        public SkyDome skyDome;
        public BackgroundSetting currentBackgroundSetting;
        public MapBoundaries MapBoundaries;

        public CreatureList creatureList;
        public SpeciesList speciesList;
        public List<Fossil> fossilList;

        public RoverList roverList;
        public FenceList fenceList;
        public ClimateDeviceList deviceList;
        public Nursery Nursery;

        public ParticleManager particleManager;

        public float gameSpeedMultiplier = 1f;
        public float totalSimulationTime = 0f;
        /// <summary>
        /// Added to rover velocities every frame.
        /// </summary>
        public Vector3 gravitationalConstant = new Vector3(0, -0.1f, 0);
        public bool drawGround = true;
        /// <summary>
        /// Extra speed for the vegetation while a new world settles: it starts at
        /// startupAccelleration and eases back to 1 (normal speed).
        /// </summary>
        public float environmentSimulationAccelleration = 1f;

        #region New world settings
        // Set by the new-world screen before BuildWorld is called with an empty path.
        public WorldCreaturesOption creaturesOption = WorldCreaturesOption.Initialise_Random;
        public int startingCreatureCount = 30;
        /// <summary>
        /// The exported creature (.txt) used by Initialise_From_Export.
        /// </summary>
        public string startingCreatureFile = "";
        /// <summary>
        /// 0..1 of the map, Y measured upward from the bottom of the map preview (MapPreview).
        /// </summary>
        public Vector2 nurseryLocation = new Vector2(0.5f, 0.5f);
        #endregion

        /// <summary>
        /// The seed the current world was built from; saved so a load rebuilds the same terrain.
        /// </summary>
        public int worldSeed = 0;

        public const int NodesPerSide = 20;
        const float startupAccelleration = 8f;
        const int satMapSize = 128;

        ContentManager content;
        SpriteBatch spriteBatch;
        Effect terrainEffect;
        EasterEggDrawer easterEggDrawer;
        Texture2D iceTexture, sulphurTexture;
        Texture2D satMap;
        Color[] satMapColours;
        int satMapCounter = 0;
        Vector3 sunlightVector = Vector3.Normalize(new Vector3(0.3f, 0.8f, 0.5f));
        #endregion

        public World()
        {
            particleManager = new ParticleManager();
            speciesList = new SpeciesList();
            fossilList = new List<Fossil>();
            roverList = new RoverList();
            fenceList = new FenceList();
            deviceList = new ClimateDeviceList();
            creatureList = new CreatureList();
            MapBoundaries = new MapBoundaries();
            heightMap = new HeightMap();
            waterPlane = new WaterPlane();
            easterEggDrawer = new EasterEggDrawer();
            // The one backdrop: fresh water, ground, walls at the map edge, a pale sky fog.
            currentBackgroundSetting = new BackgroundSetting("Earth", null, WaterType.Freshwater, true, false, true, 0f, 0, new Color(170, 190, 210));
        }

        #region Loading
        public void LoadWorldContent(GraphicsDevice GraphicsDevice, ContentManager Content)
        {
            content = Content;
            cCamera = new GameCamera(GraphicsDevice);

            // NoiseMap draws with the full-screen quad, which Game1 only sets up when it tests the
            // shader model.
            if (FlatRenderTarget.fullScreenVertices == null)
            {
                FlatRenderTarget.SetUpFullscreenVertices();
                FlatRenderTarget.fullScreenVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionTexture.VertexElements);
            }
            BlurredRenderTarget.blurEffect = Content.Load<Effect>("GaussianBlur");

            heightMap.Initialise(GraphicsDevice);
            heightMap.LoadContent(Content);
            waterPlane.LoadContent(GraphicsDevice, Content);
            terrainEffect = Content.Load<Effect>(@"Terrain\terrainShader");
            easterEggDrawer.LoadContent(Content);
            creatureList.LoadContent(GraphicsDevice, Content, speciesList);
            fenceList.LoadContent(Content);
            deviceList.LoadContent(Content);

            iceTexture = SolidTexture(GraphicsDevice, new Color(225, 235, 250));
            sulphurTexture = SolidTexture(GraphicsDevice, new Color(205, 190, 70));
        }

        public void InitialiseDisplayElements(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, ContentManager Content)
        {
            this.spriteBatch = spriteBatch;
            skyDome = new SkyDome(GraphicsDevice);
            skyDome.SkyIndex = currentBackgroundSetting.SkyIndex;
            cCamera.grassDrawer = new GrassDrawer(GraphicsDevice, this);
        }

        static Texture2D SolidTexture(GraphicsDevice GraphicsDevice, Color colour)
        {
            Texture2D texture = new Texture2D(GraphicsDevice, 4, 4, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] texels = new Color[16];
            for (int i = 0; i < texels.Length; i++)
                texels[i] = colour;
            texture.SetData<Color>(texels);
            return texture;
        }
        #endregion

        #region Building
        /// <summary>
        /// Builds a new world from the seed and the new-world settings when loadGameFilePath is
        /// empty, else rebuilds the saved world (the save's own seed is used) and clears the path,
        /// so a restart after a mass extinction makes a new world. The same seed and settings
        /// always build the same world.
        /// </summary>
        public void BuildWorld(GraphicsDevice GraphicsDevice, ref string loadGameFilePath, int seed)
        {
            XmlElement save = null;
            if (!string.IsNullOrEmpty(loadGameFilePath))
            {
                XmlDocument document = new XmlDocument();
                document.Load(loadGameFilePath);
                save = document.DocumentElement;
                XmlNode worldNode = save["World"];
                seed = worldNode.Attributes["Seed"].ValueToInt();
                worldSize = worldNode.Attributes["WorldSize"].ValueToFloat();
                nurseryLocation = worldNode.Attributes["NurseryLocation"].ValueToVector2();
            }

            worldSeed = seed;
            GameRandom.SetSeed(seed);
            ClearWorld(GraphicsDevice);
            GenerateEnvironment(GraphicsDevice, save);

            if (save == null)
            {
                environmentSimulationAccelleration = startupAccelleration;
                PopulateNewWorld();
            }
            else
            {
                LoadGame(GraphicsDevice, save);
                loadGameFilePath = "";
            }
        }

        /// <summary>
        /// Empties everything the previous world held. The list objects are kept, because the UI
        /// holds them.
        /// </summary>
        void ClearWorld(GraphicsDevice GraphicsDevice)
        {
            totalSimulationTime = 0;
            creatureList.InitialiseQueue(GraphicsDevice, cData, sData);
            speciesList.Clear();
            speciesList.Extinct.Clear();
            fossilList.Clear();
            roverList.Clear();
            fenceList.Clear();
            deviceList.Clear();
            satMap = null;
        }

        /// <summary>
        /// Terrain, water, climate, vegetation, camera, nursery and memorials, in that order (each
        /// reads the ones before it). With a save, the climate and water come from it before the
        /// vegetation is grown.
        /// </summary>
        void GenerateEnvironment(GraphicsDevice GraphicsDevice, XmlElement save)
        {
            if (spriteBatch == null)
                spriteBatch = new SpriteBatch(GraphicsDevice);

            heightMap.GenerateWithNewSeed(GraphicsDevice, spriteBatch, worldSize, currentBackgroundSetting.InvertHeightMap, worldSeed, nurseryLocation);
            terrain = new QuadTerrain(GraphicsDevice, heightMap.Texture, terrainEffect, 20f * worldSize, 4f * worldSize);
            terrainScale = terrain.flatScale;
            MapBoundaries.SetTerrainWidth(terrain.AbsoluteTerrainWidth);

            waterPlane.modifiableWaterHeight = 0.2f;
            waterPlane.ModifiableWaterHeightTarget = 0.2f;
            climate = new ClimateSystem(GraphicsDevice, terrain.AbsoluteTerrainWidth);
            climate.globalFertility = currentBackgroundSetting.RecommendedFertility;
            if (save != null)
            {
                XmlNode worldNode = save["World"];
                totalSimulationTime = worldNode.Attributes["TotalSimulationTime"].ValueToFloat();
                waterPlane.modifiableWaterHeight = worldNode.Attributes["WaterHeight"].ValueToFloat();
                waterPlane.ModifiableWaterHeightTarget = worldNode.Attributes["WaterHeightTarget"].ValueToFloat();
                climate.Load(save["Climate"]);
            }
            UpdateWaterHeight();
            if (save == null)
                climate.Settle(GraphicsDevice, heightMap.Texture, waterPlane.waterHeightRatio);
            else
                climate.Refresh(GraphicsDevice, heightMap.Texture, waterPlane.waterHeightRatio);

            vegeGrid = new EntityGrid(GraphicsDevice, this, climate, NodesPerSide);
            vegeGrid.GenerateGrass(GraphicsDevice, climate.FertilityTemperatureRenderTarget.BackupRg32);

            float width = terrain.AbsoluteTerrainWidth;
            cCamera.Initialise(GraphicsDevice, worldSize);
            cCamera.rtsTarget = new Vector3(width * 0.5f, 0, width * 0.5f);
            cCamera._position = new Vector3(width * 0.5f, 2000, width * 0.4f);
            if (cCamera.grassDrawer != null)
                cCamera.UpdateLocalVegeNodes(vegeGrid, width, true);

            Vector3 nurseryPosition = new Vector3(nurseryLocation.X * width, 0, (1 - nurseryLocation.Y) * width);
            nurseryPosition.Y = terrain.getHeight(nurseryPosition.X, nurseryPosition.Z);
            Nursery = new Nursery(GraphicsDevice, content, nurseryPosition, this);

            easterEggDrawer.GeneratePositions(terrain);
        }

        /// <summary>
        /// The first creatures, as creaturesOption says: blank genomes, random genomes, or copies of
        /// an exported creature; all in one founding species, near the middle of the map on
        /// grazing land outside the nursery.
        /// </summary>
        void PopulateNewWorld()
        {
            Genome exported = null;
            if (creaturesOption == WorldCreaturesOption.Initialise_From_Export)
                exported = ImportCreature(startingCreatureFile);

            Species founders = new Species(null, speciesList, null, totalSimulationTime);
            if (exported != null)
                founders.Name = exported.name;
            speciesList.Add(founders);

            float width = terrain.AbsoluteTerrainWidth;
            Vector2 centre = new Vector2(width * 0.5f, width * 0.5f);
            int count = Math.Min(startingCreatureCount, ProfileOptions.creatureTotalCap);
            for (int i = 0; i < count; i++)
            {
                Creature creature = creatureList.GetCreatureFromQueue();
                if (creaturesOption == WorldCreaturesOption.Initialise_Blank_Slate)
                    creature.InitialiseBlankSlate(cData);
                else if (creaturesOption == WorldCreaturesOption.Initialise_From_Export)
                    creature.InitialiseFromGenome(cData, 0, exported);
                else
                    creature.InitialiseRandom(cData);

                creature.AddToWorld(this);
                creature._position = FindStartingSpot(centre, width * 0.15f);
                creature.UpdateLocalVegeNodes(vegeGrid, width, true);
                creatureList.Add(creature, founders);
            }
        }

        /// <summary>
        /// A random spot within the radius that is on land, has grass to graze and lies outside the
        /// nursery; after twenty failed tries the last spot tried is used.
        /// </summary>
        Vector3 FindStartingSpot(Vector2 centre, float radius)
        {
            Vector3 spot = Vector3.Zero;
            for (int attempt = 0; attempt < 20; attempt++)
            {
                float angle = GameRandom.NextFloat() * MathHelper.TwoPi;
                float distance = (float)Math.Sqrt(GameRandom.NextDouble()) * radius;
                spot = new Vector3(centre.X + (float)Math.Cos(angle) * distance, 0, centre.Y + (float)Math.Sin(angle) * distance);
                spot = MapBoundaries.ClampPosition(spot);
                spot.Y = terrain.getHeight(spot.X, spot.Z);

                if (spot.Y < waterPlane.waterHeight || Nursery.WithinNursery(spot))
                    continue;
                Biome biome;
                if (eData.Biomes.TryGetValue(vegeGrid.GetBiomeFromFertTemp(vegeGrid.GetFertilityTemperatureAtLocation(new Vector2(spot.X, spot.Z), terrain.AbsoluteTerrainWidth)), out biome)
                    && biome.grazeRate > 0.09f)
                    break;
            }
            return spot;
        }
        #endregion

        #region Updating
        public void UpdateEcosystem()
        {
            waterPlane.Update(totalSimulationTime, gameSpeedMultiplier);
            UpdateWaterHeight();

            // The start-up speed-up eases back to normal over a few hundred frames.
            if (environmentSimulationAccelleration > 1)
                environmentSimulationAccelleration = Math.Max(1f, 1 + (environmentSimulationAccelleration - 1) * 0.995f - 0.001f);
            vegeGrid.UpdateGlobalVegetation(climate.FertilityTemperatureRenderTarget.BackupRg32, gameSpeedMultiplier * environmentSimulationAccelleration, environmentSimulationAccelleration > 1);

            float width = terrain.AbsoluteTerrainWidth;
            if (cCamera.grassDrawer != null)
                cCamera.UpdateLocalVegeNodes(vegeGrid, width, false);

            // The temperature on the ground below the camera, for the UI's readout.
            Vector2 cameraGround = new Vector2(MathHelper.Clamp(cCamera._position.X, 0.01f, width - 0.01f), MathHelper.Clamp(cCamera._position.Z, 0.01f, width - 0.01f));
            cCamera.temperature = TemperatureToDegrees(vegeGrid.GetFertilityTemperatureAtLocation(cameraGround, width).ToVector2().X);
        }

        /// <summary>
        /// The water stands at its ratio of the terrain's highest point, so the relief decides where
        /// water lies and land that reads back flat stays dry.
        /// </summary>
        void UpdateWaterHeight()
        {
            waterPlane.CalculateWaterHeight(terrain.MaximumHeight / 255f, currentBackgroundSetting.WaterType);
            // On flat land the level would equal the ground, which the "above the water" tests
            // (trees feeding the ground, grazing) take as under water; it goes just below instead.
            if (terrain.MaximumHeight <= 0)
                waterPlane.waterHeight = -1;
        }

        /// <summary>
        /// Gives every extinct species that has none yet a fossil: the genome of one of its dead
        /// members still lying in the world. A species whose bodies are all gone leaves none.
        /// </summary>
        public void FossiliseSpecies()
        {
            foreach (Species species in speciesList.Extinct)
            {
                if (species.fossils.Count > 0)
                    continue;
                foreach (Creature creature in creatureList)
                {
                    if (creature.species == species && creature.FiniteStateMachine == CreatureFSM.Dead)
                    {
                        Genome genome = new Genome(cData, sData);
                        genome.CopyFrom(creature.Genome, 0, cData);
                        Fossil fossil = new Fossil(genome, species);
                        species.fossils.Add(fossil);
                        fossilList.Add(fossil);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Map temperature (0..1) to degrees Celsius: 0.21, the ice threshold, is 0 degrees; the
        /// map runs from -21 to 79 degrees.
        /// </summary>
        public static float TemperatureToDegrees(float temp)
        {
            return (temp - 0.21f) * 100f;
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Level of detail for the creatures, and the ground circles for the selection. The
        /// strongest mutation highlight is returned as totalRadiation (it sets the radiation
        /// sound's volume).
        /// </summary>
        public void PrepareDraw(Entity selectedEntity, Creature selectedCreature, SelectionMode mode, ref int renderThreadCount, ref float totalRadiation)
        {
            creatureList.PrepareDraw(cCamera, terrain, totalSimulationTime, selectedCreature, mode, ref renderThreadCount, ref totalRadiation, gameSpeedMultiplier);

            ISelectable selected = selectedEntity as ISelectable;
            if (selected != null)
                terrain.highlightCircle = new Vector3(selectedEntity._position.X, selectedEntity._position.Z, selected.SelectionCircleSize);
            else
                terrain.highlightCircle = Vector3.Zero;

            if (selectedCreature != null)
                terrain.visionDisplayParameters = new Vector4(selectedCreature.PerceptionCircle.position.X, selectedCreature.PerceptionCircle.position.Z,
                    selectedCreature.PerceptionCircle.size, selectedCreature.PerceptionCircle.visible ? 1 : 0);
            else
                terrain.visionDisplayParameters = new Vector4();
        }

        public void Draw(GraphicsDevice GraphicsDevice)
        {
            Vector3 fogColour = currentBackgroundSetting.FogColour.ToVector3();

            GraphicsDevice.RenderState.DepthBufferEnable = true;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            skyDome.DrawSky(GraphicsDevice, cCamera.CameraMatrices, false, totalSimulationTime);

            if (drawGround && currentBackgroundSetting.HasGroundPlane)
                terrain.Draw(GraphicsDevice, cCamera, sunlightVector, currentBackgroundSetting.FogColour, totalSimulationTime, climate.FertilityTemperatureMap);

            foreach (TreeType treeType in eData.treeTypes.Values)
                if (treeType.TreeModel != null && treeType.NumberOfTreesAtDraw > 0)
                    treeType.TreeModel.DrawInstances(treeType.InstanceTransforms, treeType.NumberOfTreesAtDraw, cCamera.ViewMatrix, cCamera.ProjectionMatrix,
                        terrain.visionDisplayParameters, terrain.highlightCircle, totalSimulationTime);

            // The grass drawer checks ProfileOptions.drawGrass itself.
            if (cCamera.grassDrawer != null)
                cCamera.grassDrawer.Draw(GraphicsDevice, cCamera.CameraMatrices);

            foreach (Creature creature in creatureList)
                if (creature.LOD.LODLevel != LODLevel.NotRendered)
                    creature.DrawCreatureStateBatched(GraphicsDevice, cCamera, false);
            creatureList.Draw_CreatureLODSprites(GraphicsDevice, cCamera.CameraMatrices);

            foreach (Rover rover in roverList)
                rover.Draw(cCamera, terrain, currentBackgroundSetting.FogColour, sunlightVector);
            fenceList.Draw(GraphicsDevice, cCamera, sunlightVector);
            deviceList.Draw(cCamera, sunlightVector, fogColour);
            Nursery.Draw(cCamera, sunlightVector, fogColour);
            easterEggDrawer.Draw(cCamera, sunlightVector, fogColour);

            // Water last, blended over everything beneath it.
            if (currentBackgroundSetting.WaterType != WaterType.None)
                waterPlane.Draw(GraphicsDevice, heightMap.Texture, climate.FertilityTemperatureMap, iceTexture, sulphurTexture, terrain.AbsoluteTerrainWidth, cCamera, totalSimulationTime);

            // The hover circle is set again by next frame's picking if something is still hovered.
            terrain.semiHighlightCircle = Vector3.Zero;
        }

        /// <summary>
        /// The satellite map: each pixel its biome's ground colour, darker in the low ground, and
        /// blue under water; rows run along world Z, as SatMap places things on it. Redrawn every
        /// 60th call.
        /// </summary>
        public Texture2D DrawSatMap(GraphicsDevice GraphicsDevice, QuadTerrain terrain)
        {
            if (satMap != null && satMapCounter++ % 60 != 0)
                return satMap;
            if (satMap == null)
            {
                satMap = new Texture2D(GraphicsDevice, satMapSize, satMapSize, 1, TextureUsage.None, SurfaceFormat.Color);
                satMapColours = new Color[satMapSize * satMapSize];
            }

            float width = terrain.AbsoluteTerrainWidth;
            for (int py = 0; py < satMapSize; py++)
            {
                for (int px = 0; px < satMapSize; px++)
                {
                    float x = (px + 0.5f) / satMapSize * width;
                    float z = (py + 0.5f) / satMapSize * width;
                    float height = terrain.getHeight(x, z);
                    Color colour = Color.Black;
                    Biome biome;
                    if (eData.Biomes.TryGetValue(vegeGrid.GetBiomeFromFertTemp(vegeGrid.GetFertilityTemperatureAtLocation(new Vector2(x, z), width)), out biome))
                        colour = biome.GroundColour;
                    float shade = terrain.MaximumHeight > 0 ? 0.6f + 0.4f * height / terrain.MaximumHeight : 1f;
                    Vector3 rgb = colour.ToVector3() * shade;
                    if (height < waterPlane.waterHeight)
                        rgb = Vector3.Lerp(rgb, new Vector3(0.12f, 0.28f, 0.55f), 0.75f);
                    satMapColours[px + py * satMapSize] = new Color(rgb);
                }
            }
            satMap.SetData<Color>(satMapColours);
            return satMap;
        }

        /// <summary>
        /// Draws a model whose effects have already been given their parameters (body parts set
        /// them with SetEffectParameters just before).
        /// </summary>
        public static void DrawStateBatchedModel(GraphicsDevice GraphicsDevice, Model model)
        {
            foreach (ModelMesh mesh in model.Meshes)
                mesh.Draw();
        }
        #endregion

        #region Saving and loading
        /// <summary>
        /// Writes the whole world as one XML document: the settings that rebuild the terrain (seed,
        /// size, nursery location), time, water, world options, climate, camera, species (living,
        /// then extinct), fossils, creatures, the vegetation grid, fences, climate devices, the
        /// nursery and rovers.
        /// </summary>
        public void SaveGame(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("SpeciesWorld");
                writer.WriteAttribute("Version", 1);

                writer.WriteStartElement("World");
                writer.WriteAttribute("Seed", worldSeed);
                writer.WriteAttribute("WorldSize", worldSize);
                writer.WriteAttribute("NurseryLocation", nurseryLocation);
                writer.WriteAttribute("TotalSimulationTime", totalSimulationTime);
                writer.WriteAttribute("EnvironmentSimulationAccelleration", environmentSimulationAccelleration);
                writer.WriteAttribute("WaterHeight", waterPlane.modifiableWaterHeight);
                writer.WriteAttribute("WaterHeightTarget", waterPlane.ModifiableWaterHeightTarget);
                writer.WriteEndElement();

                SaveWorldOptions(writer);
                climate.Save(writer);
                cCamera.Save(writer);

                writer.WriteStartElement("SpeciesList");
                writer.WriteStartElement("Living");
                foreach (Species species in speciesList)
                    species.Save(writer);
                writer.WriteEndElement();
                writer.WriteStartElement("Extinct");
                foreach (Species species in speciesList.Extinct)
                {
                    // A revived species is in both lists: it is written once, and its extinct
                    // entry only points at it, so the extinct indices stay as they are.
                    if (speciesList.Contains(species))
                    {
                        writer.WriteStartElement("Revived");
                        writer.WriteAttribute("LivingIndex", speciesList.IndexOf(species));
                        writer.WriteEndElement();
                    }
                    else
                        species.Save(writer);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("Fossils");
                foreach (Fossil fossil in fossilList)
                {
                    writer.WriteStartElement("Fossil");
                    bool alive = speciesList.Contains(fossil.Species);
                    writer.WriteAttribute("SpeciesIsAlive", alive);
                    writer.WriteAttribute("SpeciesIndex", alive ? speciesList.IndexOf(fossil.Species) : speciesList.Extinct.IndexOf(fossil.Species));
                    fossil.Genome.Save(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("Creatures");
                foreach (Creature creature in creatureList)
                    creature.Save(writer);
                writer.WriteEndElement();

                vegeGrid.Save(writer);
                fenceList.Save(writer);
                deviceList.Save(writer);
                Nursery.Save(writer);

                writer.WriteStartElement("Rovers");
                foreach (Rover rover in roverList)
                    rover.Save(writer);
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Reads everything but the terrain, water and climate (GenerateEnvironment has rebuilt
        /// those from the save) back into the freshly cleared world.
        /// </summary>
        void LoadGame(GraphicsDevice GraphicsDevice, XmlElement save)
        {
            environmentSimulationAccelleration = save["World"].Attributes["EnvironmentSimulationAccelleration"].ValueToFloat();
            LoadWorldOptions(save["WorldOptions"]);
            cCamera.Load(save["Camera"]);

            // Species first: creatures and fossils refer to them by index.
            List<Species> loadedSpecies = new List<Species>();
            foreach (XmlNode node in save["SpeciesList"]["Living"].ChildNodes)
                loadedSpecies.Add(LoadSpecies(node));
            foreach (XmlNode node in save["SpeciesList"]["Extinct"].ChildNodes)
            {
                if (node.LocalName == "Revived")
                    speciesList.Extinct.Add(speciesList[node.Attributes["LivingIndex"].ValueToInt()]);
                else
                {
                    Species species = LoadSpecies(node);
                    species.isExtinct = true;
                    loadedSpecies.Add(species);
                }
            }
            foreach (Species species in loadedSpecies)
            {
                if (species.parentSpeciesIndex < 0)
                    species.Parent = null;
                else if (species.parentIsStillAlive)
                    species.Parent = speciesList[species.parentSpeciesIndex];
                else
                    species.Parent = speciesList.Extinct[species.parentSpeciesIndex];
            }

            foreach (XmlNode node in save["Fossils"].ChildNodes)
            {
                Genome genome = new Genome(cData, sData);
                genome.Load(node["Genome"]);
                Species species = node.Attributes["SpeciesIsAlive"].ValueToBool()
                    ? speciesList[node.Attributes["SpeciesIndex"].ValueToInt()]
                    : speciesList.Extinct[node.Attributes["SpeciesIndex"].ValueToInt()];
                Fossil fossil = new Fossil(genome, species);
                species.fossils.Add(fossil);
                fossilList.Add(fossil);
            }

            // The grid's trees before the creatures, so both register with the finished grid;
            // the nursery before the creatures that come back into it.
            vegeGrid.Load(save["EntityGrid"]);
            Nursery.Load(save["Nursery"], GraphicsDevice, terrain);

            float width = terrain.AbsoluteTerrainWidth;
            foreach (XmlNode node in save["Creatures"].ChildNodes)
            {
                Creature creature = creatureList.GetCreatureFromQueue();
                // AddToWorld first: it gives the creature its ID and starts its brain, and Load then
                // restores the saved state over it.
                creature.AddToWorld(this);
                creature.Load(node);
                Species species = creature.JustLoadedSpeciesIsAlive
                    ? speciesList[creature.JustLoadedSpeciesIndex]
                    : speciesList.Extinct[creature.JustLoadedSpeciesIndex];

                // A corpse already left its species when it died, so it is listed without
                // rejoining it.
                if (creature.FiniteStateMachine == CreatureFSM.Dead)
                {
                    creature.species = species;
                    creatureList.creatureList.Add(creature);
                    creatureList.creatureDictionary.Add(creature.ID, creature);
                }
                else
                    creatureList.Add(creature, species);
                creature.UpdateLocalVegeNodes(vegeGrid, width, true);
                if (creature.inNursery)
                    Nursery.AddCreature(creature, null);
            }

            fenceList.Load(save["Fences"], GraphicsDevice, terrain);
            deviceList.Load(save["ClimateDevices"], GraphicsDevice, terrain);

            foreach (XmlNode node in save["Rovers"].ChildNodes)
            {
                Rover rover = new Rover(Rover.DefaultChassis, Rover.DefaultWheel, Rover.DefaultSuspension, Vector3.Zero);
                rover.Load(node);
                roverList.Add(rover);
            }
        }

        Species LoadSpecies(XmlNode node)
        {
            // The constructor gives the species its list and a name, which Load needs; Load then
            // adds it to the living or the extinct list.
            Species species = new Species(null, speciesList, null, 0);
            species.Load(node);
            return species;
        }

        static void SaveWorldOptions(XmlWriter writer)
        {
            writer.WriteStartElement("WorldOptions");
            writer.WriteAttribute("SpeedModifier", WorldOptions.SpeedModifier);
            writer.WriteAttribute("StaminaModifier", WorldOptions.StaminaModifier);
            writer.WriteAttribute("DamageModifier", WorldOptions.DamageModifier);
            writer.WriteAttribute("AgingRate", WorldOptions.AgingRate);
            writer.WriteAttribute("ClimateLossModifier", WorldOptions.ClimateLossModifier);
            writer.WriteAttribute("GlobalMutationRate", WorldOptions.globalMutationRate);
            writer.WriteAttribute("SpeciesGeneticRange", WorldOptions.speciesGeneticRange);
            writer.WriteAttribute("TemperatureSensitivity", WorldOptions.TemperatureSensitivity);
            writer.WriteAttribute("FertilitySensitivity", WorldOptions.FertilitySensitivity);
            writer.WriteAttribute("TreeGrowthRate", WorldOptions.TreeGrowthRate);
            writer.WriteAttribute("ForestDensity", WorldOptions.ForestDensity);
            writer.WriteAttribute("DynamicFoodEfficiency", WorldOptions.DynamicFoodEfficiency);
            writer.WriteAttribute("MeatEfficiency", WorldOptions.MeatEfficiency);
            writer.WriteAttribute("VegetationEfficiency", WorldOptions.VegetationEfficiency);
            writer.WriteAttribute("GrazingEfficiency", WorldOptions.GrazingEfficiency);
            writer.WriteAttribute("ReproductionMode", WorldOptions.ReproductionMode);
            writer.WriteEndElement();
        }

        static void LoadWorldOptions(XmlNode node)
        {
            WorldOptions.SpeedModifier = node.Attributes["SpeedModifier"].ValueToFloat();
            WorldOptions.StaminaModifier = node.Attributes["StaminaModifier"].ValueToFloat();
            WorldOptions.DamageModifier = node.Attributes["DamageModifier"].ValueToFloat();
            WorldOptions.AgingRate = node.Attributes["AgingRate"].ValueToFloat();
            WorldOptions.ClimateLossModifier = node.Attributes["ClimateLossModifier"].ValueToFloat();
            WorldOptions.globalMutationRate = node.Attributes["GlobalMutationRate"].ValueToFloat();
            WorldOptions.speciesGeneticRange = node.Attributes["SpeciesGeneticRange"].ValueToFloat();
            WorldOptions.TemperatureSensitivity = node.Attributes["TemperatureSensitivity"].ValueToFloat();
            WorldOptions.FertilitySensitivity = node.Attributes["FertilitySensitivity"].ValueToFloat();
            WorldOptions.TreeGrowthRate = node.Attributes["TreeGrowthRate"].ValueToFloat();
            WorldOptions.ForestDensity = node.Attributes["ForestDensity"].ValueToInt();
            WorldOptions.DynamicFoodEfficiency = node.Attributes["DynamicFoodEfficiency"].ValueToBool();
            WorldOptions.MeatEfficiency = node.Attributes["MeatEfficiency"].ValueToFloat();
            WorldOptions.VegetationEfficiency = node.Attributes["VegetationEfficiency"].ValueToFloat();
            WorldOptions.GrazingEfficiency = node.Attributes["GrazingEfficiency"].ValueToFloat();
            WorldOptions.ReproductionMode = node.Attributes["ReproductionMode"].ValueToInt();
        }

        /// <summary>
        /// Writes the creature's genome to path (.txt added if missing) as XML: its species name,
        /// the genome in Genome.Save's format and, last, the source flag (0 engineered in the gene
        /// editor, 1 a specimen). Its thumbnail goes beside it as name_Thumb.png.
        /// </summary>
        public void ExportCreature(string path, Creature creature, int source)
        {
            if (!path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                path += ".txt";
            SpeciesName name = creature.species != null ? creature.species.Name : creature.Genome.name;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("ExportedCreature");
                writer.WriteStartElement("Name");
                writer.WriteAttribute("DescriptiveString", name.ToString());
                writer.WriteString(name.syllable1 + "," + name.syllable2 + "," + name.syllable3 + "," + name.syllable4 + "," + name.syllable5);
                writer.WriteEndElement();
                creature.Genome.Save(writer);
                writer.WriteElementString("Source", source.ToString());
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            if (creature.Thumbnail != null)
                creature.Thumbnail.Save(path.Substring(0, path.Length - 4) + "_Thumb.png", ImageFileFormat.Png);
        }

        /// <summary>
        /// Reads a creature written by ExportCreature: its genome, named after its species.
        /// </summary>
        public Genome ImportCreature(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlElement root = document.DocumentElement;

            Genome genome = new Genome(cData, sData);
            genome.Load(root["Genome"]);
            string[] syllables = root["Name"].InnerText.Split(',');
            genome.name.syllable1 = int.Parse(syllables[0]);
            genome.name.syllable2 = int.Parse(syllables[1]);
            genome.name.syllable3 = int.Parse(syllables[2]);
            genome.name.syllable4 = int.Parse(syllables[3]);
            genome.name.syllable5 = int.Parse(syllables[4]);
            return genome;
        }
        #endregion
    }
}
