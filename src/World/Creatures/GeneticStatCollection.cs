/*
 * Holds a creature's genetic stats and turns them into, and back from, a float list that uses the
 * same indices. The constructor fills the collection with placeholder floating stats so that every
 * index exists. CopyFromFloatList then loads each slot according to its stat type, and
 * CopyToFloatList writes each stat's FloatValue back to its own index. Add, Contains and Remove
 * act directly on the shared internalList. CopyTo works only through the overload that takes a
 * length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpeciesALRE.World.Creatures
{
    public class GeneticStatCollection : StatCollection
    {
        /// <summary>
        /// This hides the base indexer and gives read-only typed access. The cast throws if an
        /// entry in internalList is not an IGeneticStat.
        /// </summary>
        public new IGeneticStat this[int index]
        {
            get
            {
                return (IGeneticStat)internalList[index];
            }
        }


        /// <summary>
        /// The list needs at least Count entries, and entry i feeds stat i. The type checks run in
        /// a fixed order and stop at the first match. Mapped and discrete stats truncate, so 2.7
        /// becomes 2. A boolean stat is true only for exactly 1, so 0.999 gives false.
        /// </summary>
        internal void CopyFromFloatList(List<float> geneticValues)
        {
            for (int i = 0; i < Count; i++)
            {

                // Simple interpretations.
                FloatingGeneticStat tempFloatingGeneticStat = this[i] as FloatingGeneticStat;
                if (tempFloatingGeneticStat != null)
                {
                    tempFloatingGeneticStat.Initialise(geneticValues[i]);
                    continue;
                }
                MappedGeneticStat tempMappedGeneticStat = this[i] as MappedGeneticStat;
                if (tempMappedGeneticStat != null)
                {
                    tempMappedGeneticStat.Initialise((int)geneticValues[i]);
                    continue;
                }
                
                
                // Hack-job complex interpretations.
                BooleanGeneticStat tempBooleanGeneticStat = this[i] as BooleanGeneticStat;
                if (tempBooleanGeneticStat != null)
                {
                    tempBooleanGeneticStat.Initialise(geneticValues[i] == 1 ? true : false);
                    continue;
                }
                DiscreetGeneticStat tempDiscreteGeneticStat = this[i] as DiscreetGeneticStat;
                if (tempDiscreteGeneticStat != null)
                {
                    tempDiscreteGeneticStat.Initialise((int)geneticValues[i]);
                    continue;
                }

                // Any slot whose stat matches none of the four types aborts the whole copy. Slots
                // before it are already set.
                throw new Exception("This genetic stat is of an unknown type.");
            }
        }
        /// <summary>
        /// This writes in place and never grows the list, so geneticValues must already hold at
        /// least Count entries.
        /// </summary>
        internal void CopyToFloatList(List<float> geneticValues)
        {
            for (int i = 0; i < Count; i++)
            {
                geneticValues[i] = this[i].FloatValue;
            }
        }



        public GeneticStatCollection(int capacity)
        {
            // Each placeholder gets a distinct name, "blank0", "blank1" and so on. Every index
            // from 0 to capacity-1 therefore exists before the real stats go in.
            for (int i = 0; i < capacity; i++)
                this.Add(
                    new FloatingGeneticStat(new FloatingGeneticStatDescription("blank" + i, "UNUSED STAT" + i, "This genetic stat is unused. If you are seeing this, then something has gone terribly terribly wrong.", 0, 0, 0, 1, null)));

        }

        public void Add(IGeneticStat item)
        {
            internalList.Add(item);
        }

        public bool Contains(IGeneticStat item)
        {
            return internalList.Contains(item);
        }

        /// <summary>
        /// Throws an exception, as this overload is marked for usage only for the GeneticStatSelection.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(IGeneticStat[] array, int arrayIndex)
        {
            throw new Exception("This overload of CopyTo not implemented. Cast to StatCollection, or use CopyTo(array, arrayIndex, length).");
        }
        /// <summary>
        /// Copies length stats, starting at arrayIndex, to the start of array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        /// <param name="length"></param>
        public void CopyTo(IGeneticStat[] array, int arrayIndex, int length)
        {
            // This copies from an offset in the collection to the start of the array. With
            // arrayIndex 3 and length 2, array[0] gets this[3] and array[1] gets this[4].
            for (int i = 0; i < length; i++)
            {
                array[i] = this[arrayIndex + i];
            }
        }

        public bool Remove(IGeneticStat item)
        {
            return internalList.Remove(item);
        }


    }

}
