/*
 * Limb genes are a view over a shared float list; limb index owns seven floats starting at 20 +
 * index * 7. The six properties read and write offsets 0 to 5 of that block, so index 2 covers 34
 * to 40 with Type at 34 and TipScale at 39. The constructor keeps the list reference it is given,
 * so writes are seen by every other holder of that list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public class GeneticLimb_d
    {
        int index;

        public float Type
        {
            get { return GeneticValues[20 + index * 7]; }
            set { GeneticValues[20 + index * 7] = value; }
        }

        public float Size
        {
            get { return GeneticValues[20 + index * 7 + 1]; }
            set { GeneticValues[20 + index * 7 + 1] = value; }
        }

        public float Tricep
        {
            get { return GeneticValues[20 + index * 7 + 2]; }
            set { GeneticValues[20 + index * 7 + 2] = value ; }
        }

        public float Bicep
        {
            get { return GeneticValues[20 + index * 7 + 3]; }
            set { GeneticValues[20 + index * 7 + 3] = value; }
        }

        public float TipType
        {
            get { return GeneticValues[20 + index * 7 + 4]; }
            set { GeneticValues[20 + index * 7 + 4] = value; }
        }

        public float TipScale
        {
            get { return GeneticValues[20 + index * 7 + 5]; }
            set { GeneticValues[20 + index * 7 + 5] = value; }
        }

        /// <summary>
        /// This empty default is replaced by the constructor; the indexers above need the list long
        /// enough for this limb's block, or List throws ArgumentOutOfRangeException.
        /// </summary>
        List<float> geneticValues = new List<float>();
        public List<float> GeneticValues
        {
            get { return geneticValues; }
            set { geneticValues = value; }
        }

        // This constructor is used when creatures are being reconstructed from a
        // file, or during mutation and crossover where no new information is
        // entered manually
        public GeneticLimb_d(List<float> geneticValues, int index)
        {
            this.index = index;
            this.geneticValues = geneticValues;
        }

        /// <summary>
        /// Zeroes the six used floats; offset 6 of the block is left unchanged.
        /// </summary>
        internal void Reset()
        {
            Bicep = 0;
            Size = 0;
            TipScale = 0;
            TipType = 0;
            Tricep = 0;
            Type = 0;
        }

        public void Initialise(float type, float size, float tricep, float bicep, float tipType, float tipScale)
        {
            Type = type;
            Size = size;
            Tricep = tricep;
            Bicep = bicep;
            TipType = tipType;
            TipScale = tipScale;
        }
    }
}
