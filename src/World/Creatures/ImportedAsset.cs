using System;
using System.Collections.Generic;
using System.IO;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// One entry of the game data: a loaded asset (texture, model, textures of a material...) with
    /// the name it is listed under and its Variables, the text values the game reads from it
    /// ("isLeg", "pivotZ", "walkSpeed", "category"...). type says which kind of object asset is.
    /// </summary>
    public class ImportedAsset
    {
        public string name;
        public AssetType type;
        public object asset;
        public Dictionary<string, string> Variables;

        public ImportedAsset(string name, AssetType type, object asset, Dictionary<string, string> variables)
        {
            this.name = name;
            this.type = type;
            this.asset = asset;
            this.Variables = variables;
        }

        /// <summary>
        /// Reads a data file of blocks. A line "[kind]" starts a block, each "key = value" line
        /// after it adds a key (split at the first '=', both sides trimmed; a repeated key keeps
        /// the last value); blank lines and lines starting with '#' are skipped. Returns each
        /// block's kind (lower case) and keys, in file order. A key line before the first block,
        /// or a line that is neither, throws a FormatException naming the file and line.
        /// </summary>
        public static List<KeyValuePair<string, Dictionary<string, string>>> ReadBlocks(string path)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> blocks = new List<KeyValuePair<string, Dictionary<string, string>>>();
            Dictionary<string, string> current = null;
            int lineNumber = 0;

            foreach (string rawLine in File.ReadAllLines(path))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new Dictionary<string, string>();
                    blocks.Add(new KeyValuePair<string, Dictionary<string, string>>(line.Substring(1, line.Length - 2).Trim().ToLowerInvariant(), current));
                    continue;
                }

                int split = line.IndexOf('=');
                if (split <= 0 || current == null)
                    throw new FormatException(path + ", line " + lineNumber + ": expected \"[kind]\" or \"key = value\", found \"" + line + "\".");
                current[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
            }
            return blocks;
        }
    }
}
