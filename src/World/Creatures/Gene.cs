/*
 * A gene is a window of consecutive slots in a shared GeneticStatCollection, starting at
 * startIndex and length slots long. Subclasses address their stats by local index; the helpers add
 * startIndex before touching the collection. A subclass constructor claims its window from a
 * running counter and then assigns its stats, so the start index must be set before any SetStat
 * call. The mutation hooks are empty so overrides can always call base.
 */
using System;
using System.Collections.Generic;
namespace SpeciesALRE.World.Creatures
{
    public class Gene
    {
        int length = 1;
        int startIndex = 0;
        /// <summary>
        /// Local indices of boolean, mapped and discreet stats; floating stats are not listed.
        /// Mapped stats are also recorded in mappedIndices.
        /// </summary>
        List<int> discreetIndices;
        List<int> mappedIndices;
        int geneCollectionIndex = 0;

        internal GeneticStatCollection geneticValuesReference;
        internal CreatureData cData;

        public int Length
        {
            get { return length; }
        }

        public int StartIndex
        {
            get { return startIndex; }
        }

        public int GeneCollectionIndex
        {
            get { return geneCollectionIndex; }
        }

        public List<int> DiscreetIndices
        {
            get { return discreetIndices; }
        }

        public List<int> MappedIndices
        {
            get { return mappedIndices; }
        }


        /// <summary>
        /// Each call appends its index, so assigning the same slot twice lists it twice.
        /// </summary>
        protected void SetStat(int index, BooleanGeneticStat value) { geneticValuesReference.SetStat(startIndex + index, value); discreetIndices.Add(index); }
        protected void SetStat(int index, MappedGeneticStat value) { geneticValuesReference.SetStat(startIndex + index, value); discreetIndices.Add(index); mappedIndices.Add(index); }
        protected void SetStat(int index, FloatingGeneticStat value) { geneticValuesReference.SetStat(startIndex + index, value); }
        protected void SetStat(int index, DiscreetGeneticStat value) { geneticValuesReference.SetStat(startIndex + index, value); discreetIndices.Add(index); }

        /// <summary>
        /// These getters cast the slot to the requested type and throw InvalidCastException if it
        /// holds a different stat type.
        /// </summary>
        protected BooleanGeneticStat GetBooleanStat(int index) { return (BooleanGeneticStat)geneticValuesReference[startIndex + index]; }
        protected MappedGeneticStat GetMappedStat(int index) { return (MappedGeneticStat)geneticValuesReference[startIndex + index]; }
        protected FloatingGeneticStat GetFloatingStat(int index) { return (FloatingGeneticStat)geneticValuesReference[startIndex + index]; }
        protected DiscreetGeneticStat GetDiscreetStat(int index) { return (DiscreetGeneticStat)geneticValuesReference[startIndex + index]; }

        public Gene()
        {
            discreetIndices=new List<int>();
            mappedIndices=new List<int>();
        }

        internal void SetStartIndex(int startIndex)
        {
            this.startIndex = startIndex;
        }

        internal void SetGeneCollectionIndex(int localIndex)
        {
            geneCollectionIndex = localIndex;
        }

        /// <summary>
        /// Example: with startIndex 10 and length 4 the gene covers slots 10 to 13 and currentGene
        /// becomes 14, where the next gene starts.
        /// </summary>
        protected void SetLengthAndAppendCurrentGene(int length, ref int currentGene)
        {
            this.length = length;
            currentGene += Length;
        }

        /// <summary>
        /// Returns a new array of length entries filled through the collection's CopyTo, starting
        /// at this gene's start index.
        /// </summary>
        public IGeneticStat[] GetGeneticValues()
        {
            IGeneticStat[] result = new IGeneticStat[length];
            geneticValuesReference.CopyTo(result, startIndex, length);
            return result;
        }

        public virtual void Mutate(float mutationRate) { }
        public virtual void Clamp() { }
        public virtual void Randomise() { }
        public virtual void Blank() { }
    }
}
