using System.Collections;
using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// An ordered list of stats addressed by index. Subclasses fill internalList; SetStat then
    /// replaces the stat at an index. Enumerates as IStat.
    /// </summary>
    public class StatCollection : IEnumerable<IStat>
    {
        protected List<IStat> internalList = new List<IStat>();

        public int Count
        {
            get { return internalList.Count; }
        }

        public IStat this[int index]
        {
            get { return internalList[index]; }
        }

        /// <summary>
        /// Replaces the stat at index, which must already exist. A genetic stat also records index
        /// as its GeneIndex, its slot in the genome's list of values.
        /// </summary>
        public void SetStat(int index, IStat stat)
        {
            internalList[index] = stat;

            IGeneticStat geneticStat = stat as IGeneticStat;
            if (geneticStat != null)
                geneticStat.GeneIndex = index;
        }

        public IEnumerator<IStat> GetEnumerator()
        {
            return internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return internalList.GetEnumerator();
        }
    }
}
