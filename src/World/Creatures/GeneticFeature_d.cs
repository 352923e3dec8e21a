using System;
using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Views a shared list of genetic values as one feature, using 5 slots per feature starting at
    /// index 61.
    /// </summary>
    public class GeneticFeature_d
    {
        private int index;
        // Each feature in Genes.xml must correspond with a feature # Constant in the Gene class

        public int ModelType // model. ie "none, whale, eagle,..."
        {
            get
            {
                // The slot for a feature is 61 + index × 5 + offset: offset 0 is the model, 1 the
                // texture, 2 the location, 3 the scale and 4 is unused here. For example, index 2
                // uses slots 71 to 75.
                return (int)geneticValues[61 + (index * 5)];
            }
            set
            {
                geneticValues[61 + (index * 5)] = value;
            }
        }

        public int TextureType // texture pattern. ie "plain, clowfish, leopard,..."
        {
            get
            {
                return (int)geneticValues[61 + (index * 5) + 1];
            }
            set
            {
                geneticValues[61 + (index * 5) + 1] = value;
            }
        }
        public int Location // this functions diifferently for features vs core features. For features it determines which bone to attach this feature to, for core features it determines where exactly it should model on the body
        {
            get
            {
                return (int)geneticValues[61 + (index * 5) + 2];
            }
            set
            {
                geneticValues[61 + (index * 5) + 2] = value;
            }
        }

        public float Scale
        {
            get
            {
                return geneticValues[61 + (index * 5) + 3];
            }
            set
            {
                geneticValues[61 + (index * 5) + 3] = value;
            }
        }


        List<float> geneticValues = new List<float>();



        /// <param name="index">index determines if we're pointing at a core feature (0th-7th) or a MajorFeature (8th and beyond)</param>
        public GeneticFeature_d(List<float> geneticValues, int index)
        {
            this.index = index;
            this.geneticValues = geneticValues;
            this.EnsureSizeGeneticValues();

            // These defaults match the values EnsureSizeGeneticValues appends, so a newly grown
            // block and a cleared block look the same.
            ModelType = 0;
            TextureType = 1;
            Scale = 0.4f;
            Location = 25;
        }

        public void Clear()
        {
            this.EnsureSizeGeneticValues();

            ModelType = 0;
            TextureType = 1;
            Scale = 0.4f;
            Location = 25;
        }

        public void EnsureSizeGeneticValues()
        {
            // Appends whole 5-value blocks until the count exceeds this feature's scale slot, so
            // all four slots exist before they are read or written.
            while (geneticValues.Count <= (61 + (index * 5) + 3))
            {
                geneticValues.Add(0); // index: 0
                geneticValues.Add(1); // index: 1
                geneticValues.Add(25); // Index : 2
                geneticValues.Add(0.4f); // Index : 3
                geneticValues.Add(-1);
            }
        }
    }
}
