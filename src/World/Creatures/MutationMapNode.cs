using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// One asset index of a MutationMap: the links a mutation can follow from it, and its distance
    /// to every node of the map.
    /// </summary>
    public class MutationMapNode
    {
        /// <summary>
        /// Fewest mutations from this node to each node, indexed by node (0 to itself). A node that
        /// cannot be reached gets the map's Count, more than any real path.
        /// </summary>
        public int[] GeneticDistances;

        /// <summary>
        /// Links leaving this node; start is always this node.
        /// </summary>
        internal List<MutationLink> links = new List<MutationLink>();

        public MutationMapNode(int nodeCount)
        {
            GeneticDistances = new int[nodeCount];
        }
    }
}
