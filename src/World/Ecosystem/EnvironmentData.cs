using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Ecosystem
{
    /// <summary>
    /// The environment's game data: tree types, biomes and the biome map, read from
    /// Content\Environment and then again from the same files in the Mods folder. A mod entry with
    /// the name of a shipped entry replaces it; any other mod entry is added. A mod biome map
    /// replaces the shipped one.
    /// </summary>
    public class EnvironmentData
    {
        /// <summary>
        /// The last loaded instance; trees find their type through it.
        /// </summary>
        public static EnvironmentData currentInstance;

        /// <summary>
        /// Keyed by TreeType.index.
        /// </summary>
        public Dictionary<int, TreeType> treeTypes = new Dictionary<int, TreeType>();

        /// <summary>
        /// Keyed by Biome.mapIndex, the number the biome map holds (its red channel divided by ten).
        /// </summary>
        public Dictionary<int, Biome> Biomes = new Dictionary<int, Biome>();

        public Texture2D biomeMap;
        public Color[] biomeMapStorage;

        const string treeTypeFile = @"\Environment\TreeTypes.txt";
        const string biomeFile = @"\Environment\Biomes.txt";
        const string biomeMapFile = @"\Environment\BiomeMap.txt";

        public EnvironmentData(ContentManager Content, string modPath)
        {
            currentInstance = this;

            // Biomes name their trees, so the tree types are read first.
            foreach (Dictionary<string, string> block in ReadBlocks(Content.RootDirectory + treeTypeFile, modPath + treeTypeFile))
            {
                TreeType treeType = new TreeType(new ImportedAsset(Content, block["name"], AssetType.InstancedModel, block["model"], block));
                treeTypes[treeType.index] = treeType;
            }

            foreach (Dictionary<string, string> block in ReadBlocks(Content.RootDirectory + biomeFile, modPath + biomeFile))
            {
                Biome biome = new Biome(new ImportedAsset(Content, block["name"], AssetType.Texture2D, block["texture"], block), this);
                Biomes[biome.mapIndex] = biome;
            }

            string mapPath = File.Exists(modPath + biomeMapFile) ? modPath + biomeMapFile : Content.RootDirectory + biomeMapFile;
            LoadBiomeMap(Content, mapPath);
        }

        /// <summary>
        /// The biome map as a texture whose red channel is ten times the biome index, one texel per
        /// number in the file, rows top to bottom.
        /// </summary>
        void LoadBiomeMap(ContentManager Content, string path)
        {
            List<int[]> rows = new List<int[]>();
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] numbers = line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                int[] row = new int[numbers.Length];
                for (int i = 0; i < numbers.Length; i++)
                    row[i] = int.Parse(numbers[i]);
                rows.Add(row);
            }

            // The lookup in EntityGrid indexes rows with the map's width, so the map is square.
            int size = rows.Count;
            biomeMapStorage = new Color[size * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                    biomeMapStorage[x + y * size] = new Color((byte)(rows[y][x] * 10), 0, 0);

            GraphicsDevice device = ((IGraphicsDeviceService)Content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            biomeMap = new Texture2D(device, size, size, 1, TextureUsage.None, SurfaceFormat.Color);
            biomeMap.SetData<Color>(biomeMapStorage);
        }

        /// <summary>
        /// The biome map index for a fertility/temperature pair (X temperature, Y fertility), by
        /// the same rule as EntityGrid.GetBiomeFromFertTemp.
        /// </summary>
        internal int GetBiomeIndex(Vector2 fertTemp)
        {
            int x = (int)MathHelper.Clamp(fertTemp.Y * biomeMap.Width - 0.5f, 0.9f, 10.9f);
            int y = (int)MathHelper.Clamp((1 - fertTemp.X) * biomeMap.Width - 0.5f, 0.9f, 10.9f);
            return (int)(biomeMapStorage[x + y * biomeMap.Width].R * 0.1f);
        }

        /// <summary>
        /// Reads the "key = value" blocks of the shipped file, then those of the mod file if it
        /// exists; a mod block replaces the shipped block of the same name, in its place.
        /// </summary>
        static List<Dictionary<string, string>> ReadBlocks(string contentPath, string modFilePath)
        {
            List<Dictionary<string, string>> blocks = ReadBlockFile(contentPath);
            if (File.Exists(modFilePath))
            {
                foreach (Dictionary<string, string> modBlock in ReadBlockFile(modFilePath))
                {
                    int existing = blocks.FindIndex(b => b["name"] == modBlock["name"]);
                    if (existing >= 0)
                        blocks[existing] = modBlock;
                    else
                        blocks.Add(modBlock);
                }
            }
            return blocks;
        }

        static List<Dictionary<string, string>> ReadBlockFile(string path)
        {
            List<Dictionary<string, string>> blocks = new List<Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("#"))
                    continue;
                if (line.Length == 0)
                {
                    current = null;
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals < 0)
                    throw new FormatException(path + ": expected \"key = value\" but found \"" + line + "\"");
                if (current == null)
                {
                    current = new Dictionary<string, string>();
                    blocks.Add(current);
                }
                current[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return blocks;
        }
    }
}
