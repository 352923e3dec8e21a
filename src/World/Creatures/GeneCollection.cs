using System.Collections;
using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A fixed, ordered set of genes of one kind (the limbs, the features). Each gene is told its
    /// position in the set.
    /// </summary>
    public class GeneCollection<T> : IEnumerable<T> where T : Gene
    {
        List<T> genes;

        public GeneCollection(List<T> genes)
        {
            this.genes = genes;
            for (int i = 0; i < genes.Count; i++)
                genes[i].SetGeneCollectionIndex(i);
        }

        public T this[int index]
        {
            get { return genes[index]; }
        }

        /// <summary>
        /// The stats of every gene in order, each gene's slice after the previous one: five
        /// features of four stats give 20 entries, feature 1's first stat at index 4.
        /// </summary>
        public IGeneticStat[] GetGeneticValues()
        {
            List<IGeneticStat> values = new List<IGeneticStat>();
            foreach (T gene in genes)
                values.AddRange(gene.GetGeneticValues());
            return values.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return genes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return genes.GetEnumerator();
        }
    }
}
