using System;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using SpeciesALRE.Drawables;

namespace SpeciesALRE.World.Ecosystem
{
    /// <summary>
    /// The world's climate: global temperature and fertility knobs, and the fertility/temperature
    /// map that vegetation, biomes, creatures, devices and rovers read back through the render
    /// target's Rg32 backup (X = temperature, Y = fertility, both 0..1). The map is computed on the
    /// CPU from the global values, the height map, the water level and the local changes that
    /// devices and trees paint, and is then set into the render target's texture; the backup is
    /// read from that texture.
    /// </summary>
    public class ClimateSystem : ISaveLoadable
    {
        /// <summary>
        /// Targets set by the player (UI clamps -1..0.5 and -0.5..0.5); the map follows them
        /// gradually.
        /// </summary>
        public float globalTemperature = 0f;
        public float globalFertility = 0f;

        // The values the map currently uses, easing towards the targets above.
        float currentTemperature = 0f;
        float currentFertility = 0f;

        public const int MapSize = 128;

        // Map value at a global value of 0 on flat land; 0.45 is 24 degrees (see
        // World.TemperatureToDegrees).
        const float baseTemperature = 0.45f;
        const float baseFertility = 0.5f;
        // High ground is colder and poorer: at the top of the height map the temperature falls
        // by 0.3 and the fertility by 0.2.
        const float heightCooling = 0.3f;
        const float heightBarrenness = 0.2f;
        // Seconds of simulation time over which the map moves about 63% of the way to a new
        // global value.
        const float globalResponseTime = 60f;
        // Local changes fade by this fraction per second of simulation time when nothing renews
        // them (about 6 minutes to fade to a third).
        const float localDecayRate = 0.003f;
        // Radius, in world units, of the area a local change paints unless its caller gives one.
        const float localChangeRadius = 600f;

        FlatRenderTarget fertilityTemperatureRenderTarget;
        Rg32[] map = new Rg32[MapSize * MapSize];
        float[] localTemperature = new float[MapSize * MapSize];
        float[] localFertility = new float[MapSize * MapSize];

        // Height of the land under each map texel (0..1 of the height map's range) and the
        // highest of them; read again only when the height map texture changes.
        float[] texelHeight = new float[MapSize * MapSize];
        float highestTexel = 0f;
        Texture2D sampledHeightMap;

        float absoluteTerrainWidth;

        public FlatRenderTarget FertilityTemperatureRenderTarget { get { return fertilityTemperatureRenderTarget; } }

        public Texture2D FertilityTemperatureMap { get { return fertilityTemperatureRenderTarget.Texture; } }

        public ClimateSystem(GraphicsDevice GraphicsDevice, float absoluteTerrainWidth)
        {
            this.absoluteTerrainWidth = absoluteTerrainWidth;
            fertilityTemperatureRenderTarget = new FlatRenderTarget(GraphicsDevice, MapSize, MapSize, 1, SurfaceFormat.Rg32, RenderTargetBackupMode.Manual);
        }

        /// <summary>
        /// Brings the map straight to the current global values (no easing) and backs it up, so a
        /// new world starts with a settled climate that the grid can read at once.
        /// </summary>
        public void Settle(GraphicsDevice GraphicsDevice, Texture2D heightMap, float waterHeightRatio)
        {
            currentTemperature = globalTemperature;
            currentFertility = globalFertility;
            Refresh(GraphicsDevice, heightMap, waterHeightRatio);
        }

        /// <summary>
        /// Rebuilds the map from the current state without advancing time and backs it up (after a
        /// load, or a new height map).
        /// </summary>
        public void Refresh(GraphicsDevice GraphicsDevice, Texture2D heightMap, float waterHeightRatio)
        {
            Step(GraphicsDevice, 0, heightMap, waterHeightRatio);
            fertilityTemperatureRenderTarget.TakeBackup();
        }

        #region Local changes
        /// <summary>
        /// Moves the fertility around the position towards the target; rate is the fraction of the
        /// gap closed at the centre (it falls off to nothing at the edge of the area, radius world
        /// units out).
        /// </summary>
        public void ChangeLocalFertility(Vector2 position, float rate, float target, float radius = localChangeRadius)
        {
            PaintLocalChange(position, rate, target, localFertility, 1, radius);
        }

        public void ChangeLocalTemperature(Vector2 position, float rate, float target)
        {
            PaintLocalChange(position, rate, target, localTemperature, 0, localChangeRadius);
        }

        void PaintLocalChange(Vector2 position, float rate, float target, float[] layer, int channel, float changeRadius)
        {
            float texelsPerUnit = MapSize / absoluteTerrainWidth;
            float centreX = position.X * texelsPerUnit;
            float centreRow = MapSize - position.Y * texelsPerUnit;
            // At least one texel, so the texel under the position is always reached.
            float radius = Math.Max(changeRadius * texelsPerUnit, 1);

            int minX = Math.Max(0, (int)(centreX - radius));
            int maxX = Math.Min(MapSize - 1, (int)(centreX + radius));
            int minY = Math.Max(0, (int)(centreRow - radius));
            int maxY = Math.Min(MapSize - 1, (int)(centreRow + radius));
            for (int row = minY; row <= maxY; row++)
            {
                for (int column = minX; column <= maxX; column++)
                {
                    float distance = (new Vector2(column + 0.5f, row + 0.5f) - new Vector2(centreX, centreRow)).Length();
                    if (distance >= radius)
                        continue;
                    int i = column + row * MapSize;
                    Vector2 current = map[i].ToVector2();
                    float value = channel == 0 ? current.X : current.Y;
                    // Kept within -1..1, so a change that the map cannot show (fertility under
                    // water is always 0) does not pile up without end.
                    layer[i] = MathHelper.Clamp(layer[i] + (target - value) * rate * (1 - distance / radius), -1, 1);
                }
            }
        }
        #endregion

        #region Map
        /// <summary>
        /// Advances the climate by the frame's simulation time and sets the new map into the render
        /// target. The map's rows run the other way from world Z (row 0 is the far edge), matching
        /// how EntityGrid reads it.
        /// </summary>
        public void RenderFertilityTemperatureMap(GraphicsDevice GraphicsDevice, GameTime gameTime, Texture2D heightMap, float gameSpeedMultiplier, float waterHeightRatio)
        {
            Step(GraphicsDevice, (float)gameTime.ElapsedGameTime.TotalSeconds * gameSpeedMultiplier, heightMap, waterHeightRatio);
        }

        /// <summary>
        /// Copies the map into the backup that EntityGrid holds. The camera's temperature is not
        /// needed here: World sets it from the backed-up map.
        /// </summary>
        public void TakeFertilityTemperatureBackup(GraphicsDevice GraphicsDevice, float cameraTemperature)
        {
            fertilityTemperatureRenderTarget.TakeBackup();
        }

        void Step(GraphicsDevice GraphicsDevice, float seconds, Texture2D heightMap, float waterHeightRatio)
        {
            if (heightMap != sampledHeightMap)
                SampleHeights(heightMap);

            float ease = 1 - (float)Math.Exp(-seconds / globalResponseTime);
            currentTemperature += (globalTemperature - currentTemperature) * ease;
            currentFertility += (globalFertility - currentFertility) * ease;
            float keep = 1 - MathHelper.Clamp(seconds * localDecayRate, 0, 1);

            // Water covers the land below this fraction of the highest point (the same rule
            // World uses for the water plane), so a flat map has no water.
            float waterLine = highestTexel * waterHeightRatio;

            for (int i = 0; i < map.Length; i++)
            {
                localTemperature[i] *= keep;
                localFertility[i] *= keep;

                float height = texelHeight[i];
                float temperature = baseTemperature + currentTemperature * 0.5f - height * heightCooling + localTemperature[i];
                float fertility = baseFertility + currentFertility - height * heightBarrenness + localFertility[i];
                if (height < waterLine)
                    fertility = 0;

                map[i] = new Rg32(MathHelper.Clamp(temperature, 0, 1), MathHelper.Clamp(fertility, 0, 1));
            }

            fertilityTemperatureRenderTarget.Begin(GraphicsDevice);
            fertilityTemperatureRenderTarget.Resolve(GraphicsDevice).SetData<Rg32>(map);
        }

        /// <summary>
        /// Reads the height under every map texel from the height map's red, green and blue
        /// channels (0..1).
        /// </summary>
        void SampleHeights(Texture2D heightMap)
        {
            sampledHeightMap = heightMap;
            highestTexel = 0;
            if (heightMap == null)
            {
                Array.Clear(texelHeight, 0, texelHeight.Length);
                return;
            }

            Color[] heights = new Color[heightMap.Width * heightMap.Height];
            heightMap.GetData<Color>(heights);
            for (int row = 0; row < MapSize; row++)
            {
                for (int column = 0; column < MapSize; column++)
                {
                    // Map row 0 is the far edge (largest Z), height map row 0 the near edge.
                    int heightX = Math.Min(heightMap.Width - 1, (int)((column + 0.5f) / MapSize * heightMap.Width));
                    int heightY = Math.Min(heightMap.Height - 1, (int)((MapSize - row - 0.5f) / MapSize * heightMap.Height));
                    Color c = heights[heightX + heightY * heightMap.Width];
                    float height = (c.R + c.G + c.B) / (3 * 255f);
                    texelHeight[column + row * MapSize] = height;
                    highestTexel = Math.Max(highestTexel, height);
                }
            }
        }
        #endregion

        #region Save + Load
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Climate");
            writer.WriteAttribute("GlobalTemperature", globalTemperature);
            writer.WriteAttribute("GlobalFertility", globalFertility);
            writer.WriteAttribute("CurrentTemperature", currentTemperature);
            writer.WriteAttribute("CurrentFertility", currentFertility);
            writer.WriteElementString("LocalTemperature", FloatsToString(localTemperature));
            writer.WriteElementString("LocalFertility", FloatsToString(localFertility));
            writer.WriteEndElement();
        }

        public void Load(XmlNode node)
        {
            globalTemperature = node.Attributes["GlobalTemperature"].ValueToFloat();
            globalFertility = node.Attributes["GlobalFertility"].ValueToFloat();
            currentTemperature = node.Attributes["CurrentTemperature"].ValueToFloat();
            currentFertility = node.Attributes["CurrentFertility"].ValueToFloat();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.LocalName == "LocalTemperature")
                    StringToFloats(child.InnerText, localTemperature);
                else if (child.LocalName == "LocalFertility")
                    StringToFloats(child.InnerText, localFertility);
            }
        }

        // The local layers are saved whole as base64 of their floats, so they come back exactly.
        static string FloatsToString(float[] values)
        {
            byte[] bytes = new byte[values.Length * sizeof(float)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return Convert.ToBase64String(bytes);
        }

        static void StringToFloats(string text, float[] values)
        {
            byte[] bytes = Convert.FromBase64String(text);
            Buffer.BlockCopy(bytes, 0, values, 0, Math.Min(bytes.Length, values.Length * sizeof(float)));
        }
        #endregion
    }
}
