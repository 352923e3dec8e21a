/*
 * Holds one tree species' parameters, read from an imported asset's variable table, together with
 * its instanced model and a buffer of per-instance transforms. The constructor parses every value
 * with the invariant culture, doubles size and seed distance, and sizes the buffer to
 * ProfileOptions.MaximumNumberOfTrees. CreateInstanceTransformArray can resize the buffer later.
 * NumberOfTrees and currentInstance count placed trees and are zeroed by Clear, while
 * NumberOfTreesAtDraw is capped at the buffer length.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using SpeciesALRE.Instancing;
using System.Globalization;
using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Ecosystem
{
    public class TreeType
    {
        public int index = 0;
        public string name = "";

        /// <summary>
        /// The constructor overwrites every one of these defaults with parsed values.
        /// </summary>
        float size = 1.0f;
        float energy = 100;
        float seedTravelDistance = 3;
        float growthRate = 1;
        float fertility = 1;
        float foliageHeight = 1;
        float efficiency = 1;

        InstancedModel treeModel;

        public InstancedModel TreeModel
        {
            get { return treeModel; }
            set { treeModel = value; }
        }

        public float Size
        {
            get { return size; }
            set { size = value; }
        }

        public float Energy
        {
            get { return energy; }
            set { energy = value; }
        }

        public float SeedTravelDistance
        {
            get { return seedTravelDistance; }
            set { seedTravelDistance = value; }
        }

        public float GrowthRate
        {
            get { return growthRate; }
            set { growthRate = value; }
        }

        public float Fertility
        {
            get { return fertility; }
            set { fertility = value; }
        }

        public float FoliageHeight
        {
            get { return foliageHeight; }
            set { foliageHeight = value; }
        }

        public float Efficiency
        {
            get { return efficiency; }
            set { efficiency = value; }
        }

        public int currentInstance = 0;

        private InstancedVertex[] instanceTransforms;

        public InstancedVertex[] InstanceTransforms
        {
            get { return instanceTransforms; }
            set { instanceTransforms = value; }
        }

        private int numberOfTrees = 0;

        public int NumberOfTrees
        {
            get { return numberOfTrees; }
            set { numberOfTrees = value; }
        }

        private int numberOfTreesAtDraw = 0;

        public int NumberOfTreesAtDraw
        {
            // The cap keeps drawing inside the buffer; for example, a count of 1200 with a
            // 1000-entry buffer returns 1000.
            get { return Math.Min(numberOfTreesAtDraw, instanceTransforms.Length); }
            set { numberOfTreesAtDraw = value; }
        }

        public TreeType(ImportedAsset importStructure)
        {
            this.name = importStructure.name;
            index = int.Parse(importStructure.Variables["index"]);
            // Parsing with the invariant culture treats "." as the decimal point whatever the
            // system locale is, so "0.5" becomes 0.5 and then size becomes 1.0.
            size = float.Parse(importStructure.Variables["size"], CultureInfo.InvariantCulture) * 2;
            // petal size compensation
            energy = float.Parse(importStructure.Variables["energy"], CultureInfo.InvariantCulture);
            // Seed distance is doubled like size; for example, "1.5" gives 3.
            seedTravelDistance = float.Parse(importStructure.Variables["seedDistance"], CultureInfo.InvariantCulture) * 2;
            growthRate = float.Parse(importStructure.Variables["growthRate"], CultureInfo.InvariantCulture);
            fertility = float.Parse(importStructure.Variables["fertility"], CultureInfo.InvariantCulture);
            foliageHeight = float.Parse(importStructure.Variables["foliageHeight"], CultureInfo.InvariantCulture);
            efficiency = float.Parse(importStructure.Variables["efficiency"], CultureInfo.InvariantCulture);

            // The cast throws InvalidCastException if the imported asset is not an InstancedModel.
            treeModel = (InstancedModel)importStructure.asset;

            instanceTransforms = new InstancedVertex[ProfileOptions.MaximumNumberOfTrees];
        }

        public void CreateInstanceTransformArray(int maxTreeCount)
        {
            // Array.Resize keeps the existing entries up to the new length; shrinking drops the
            // tail, and growing adds default entries.
            Array.Resize<InstancedVertex>(ref instanceTransforms, maxTreeCount);
        }

        internal void Clear()
        {
            // Only the counters are reset; the buffer keeps its size and contents.
            NumberOfTrees = 0;
            currentInstance = 0;
        }

    }
}
