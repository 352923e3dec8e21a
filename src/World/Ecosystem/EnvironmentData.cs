using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.Instancing;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Ecosystem
{
    /// <summary>
    /// The environment's game data: tree types, biomes and the biome map, read from
    /// Content\Environment and then from the Mods folder: an Environment.txt there (or in a folder
    /// under it) replaces entries of the same kind and name and adds the others; a BiomeMap.txt
    /// there replaces the shipped map.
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

        const string environmentFile = "Environment.txt";
        const string biomeMapFile = "BiomeMap.txt";

        public EnvironmentData(ContentManager Content, string modPath)
        {
            currentInstance = this;
            string contentFolder = Content.RootDirectory + @"\Environment\";

            List<KeyValuePair<string, Dictionary<string, string>>> blocks = ImportedAsset.ReadBlocks(contentFolder + environmentFile);
            foreach (string modFile in ModFiles(modPath, environmentFile))
                MergeBlocks(blocks, ImportedAsset.ReadBlocks(modFile));

            // Biomes name their trees, so every tree type is made before the first biome.
            foreach (KeyValuePair<string, Dictionary<string, string>> block in blocks)
            {
                if (block.Key != "treetype")
                    continue;
                Dictionary<string, string> variables = block.Value;
                TreeType treeType = new TreeType(new ImportedAsset(variables["name"], AssetType.InstancedModel, Content.Load<InstancedModel>(variables["model"]), variables));
                treeTypes[treeType.index] = treeType;
            }
            foreach (KeyValuePair<string, Dictionary<string, string>> block in blocks)
            {
                if (block.Key != "biome")
                    continue;
                Dictionary<string, string> variables = block.Value;
                Biome biome = new Biome(new ImportedAsset(variables["name"], AssetType.Texture2D, Content.Load<Texture2D>(variables["texture"]), variables), this);
                Biomes[biome.mapIndex] = biome;
            }

            string[] modMaps = ModFiles(modPath, biomeMapFile);
            LoadBiomeMap(Content, modMaps.Length > 0 ? modMaps[0] : contentFolder + biomeMapFile);
        }

        static string[] ModFiles(string modPath, string fileName)
        {
            if (!Directory.Exists(modPath))
                return new string[0];
            string[] files = Directory.GetFiles(modPath, fileName, SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// A mod block replaces the block of the same kind and name, in its place; others are added.
        /// </summary>
        static void MergeBlocks(List<KeyValuePair<string, Dictionary<string, string>>> blocks, List<KeyValuePair<string, Dictionary<string, string>>> modBlocks)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> modBlock in modBlocks)
            {
                int existing = blocks.FindIndex(b => b.Key == modBlock.Key && b.Value["name"] == modBlock.Value["name"]);
                if (existing >= 0)
                    blocks[existing] = modBlock;
                else
                    blocks.Add(modBlock);
            }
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
    }
}
