/*
 * Builds a biome from an imported asset, using the asset as the ground texture and parsing its
 * variables for the map index, grass frequency, graze rate, ground colour and a weighted tree
 * list. Tree names are matched against the environment data's tree types, filling parallel lists
 * of type indices and frequencies.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World.Creatures;
using System.Globalization;

namespace SpeciesALRE.World.Ecosystem {
    public class Biome {

        private String name;

        public int mapIndex;
        /// <summary>
        /// Sum of treeTypeFrequencies, set by the constructor; it stays 0 if no tree entry matched.
        /// </summary>
        public int totalFrequency = 0;
        public float grassFrequency = 0;
        public float grazeRate = 0;
        /// <summary>
        /// Kept parallel to treeTypeFrequencies: position i in both lists describes one tree type.
        /// </summary>
        private List<int> treeTypeIndices;
        private List<int> treeTypeFrequencies;

        Texture2D groundTexture;
        Color groundColour;

        public String Name {
            get { return name; }
            set { name = value; }
        }


        public List<int> TreeTypeIndices {
            get { return treeTypeIndices; }
            set { treeTypeIndices = value; }
        }

        public List<int> TreeTypeFrequencies {
            get { return treeTypeFrequencies; }
            set { treeTypeFrequencies = value; }
        }

        public Texture2D GroundTexture {
            get { return groundTexture; }
            set { groundTexture = value; }
        }

        public Color GroundColour {
            get { return groundColour; }
            set { groundColour = value; }
        }

        public Biome(ImportedAsset importedBiome, EnvironmentData eData) {
            name = importedBiome.name;
            groundTexture = (Texture2D)importedBiome.asset;
            mapIndex = Int32.Parse(importedBiome.Variables["mapIndex"], CultureInfo.InvariantCulture);



            grassFrequency = float.Parse(importedBiome.Variables["grass"], CultureInfo.InvariantCulture);
            grazeRate = float.Parse(importedBiome.Variables["grazeRate"], CultureInfo.InvariantCulture);

            // Expects three comma-separated byte values for red, green and blue; a value above 255
            // makes Byte.Parse throw.
            string[] colours = importedBiome.Variables["colour"].Split(',');
            groundColour = new Color(Byte.Parse(colours[0], CultureInfo.InvariantCulture), Byte.Parse(colours[1], CultureInfo.InvariantCulture), Byte.Parse(colours[2], CultureInfo.InvariantCulture));
            treeTypeIndices = new List<int>();
            treeTypeFrequencies = new List<int>();
            // Entries take the form name|frequency: "oak|3, pine|1" yields names oak and pine with
            // frequencies 3 and 1. An entry without a bar makes Substring throw, and an unmatched
            // name is skipped.
            string[] treeTypeArray = importedBiome.Variables["treeList"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in treeTypeArray) {
                foreach (KeyValuePair<int, TreeType> tType in eData.treeTypes) {
                    if (tType.Value.name == s.Substring(0, s.IndexOf("|")).Trim()) {
                        treeTypeIndices.Add(tType.Value.index);
                        treeTypeFrequencies.Add(Int32.Parse(s.Substring(s.IndexOf("|") + 1).Trim()));
                    }
                }
            }
            foreach (int i in treeTypeFrequencies) {
                totalFrequency += i;
            }
        }

    }
}
