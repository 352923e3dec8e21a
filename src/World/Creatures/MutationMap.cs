using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Which asset a mapped gene (head type, skin type, limb type, feature model...) may mutate
    /// into. Nodes are the asset indices 0 to Count - 1; each MutationLink joins two of them both
    /// ways, and its weight sets how likely that mutation is among the links of a node. The
    /// distances between nodes count the fewest mutations and feed the genetic difference.
    /// </summary>
    public class MutationMap
    {
        MutationMapNode[] nodes;

        public MutationMapNode[] Nodes
        {
            get { return nodes; }
        }

        public int Count
        {
            get { return nodes.Length; }
        }

        /// <summary>
        /// count is the number of assets. Every link's start and end must be below count; a link
        /// from a node to itself is ignored.
        /// </summary>
        public MutationMap(int count, IEnumerable<MutationLink> links)
        {
            nodes = new MutationMapNode[count];
            for (int i = 0; i < count; i++)
                nodes[i] = new MutationMapNode(count);

            foreach (MutationLink link in links)
            {
                if (link.start == link.end)
                    continue;
                nodes[link.start].links.Add(link);
                MutationLink reverse;
                reverse.start = link.end;
                reverse.end = link.start;
                reverse.weight = link.weight;
                nodes[link.end].links.Add(reverse);
            }

            for (int i = 0; i < count; i++)
                CalculateDistances(i);
        }

        /// <summary>
        /// Breadth-first search from start over the links.
        /// </summary>
        void CalculateDistances(int start)
        {
            int[] distances = nodes[start].GeneticDistances;
            for (int i = 0; i < distances.Length; i++)
                distances[i] = -1;

            Queue<int> queue = new Queue<int>();
            distances[start] = 0;
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                foreach (MutationLink link in nodes[current].links)
                    if (distances[link.end] == -1)
                    {
                        distances[link.end] = distances[current] + 1;
                        queue.Enqueue(link.end);
                    }
            }

            for (int i = 0; i < distances.Length; i++)
                if (distances[i] == -1)
                    distances[i] = Count;
        }

        /// <summary>
        /// Picks one link of current at random, in proportion to the weights, and returns where it
        /// leads. A node with no links (or only zero weights) stays as it is.
        /// </summary>
        public int GetMutationResult(int current)
        {
            List<MutationLink> links = nodes[current].links;

            float totalWeight = 0;
            foreach (MutationLink link in links)
                totalWeight += link.weight;
            if (totalWeight <= 0)
                return current;

            float pick = GameRandom.NextFloat() * totalWeight;
            foreach (MutationLink link in links)
            {
                pick -= link.weight;
                if (pick < 0)
                    return link.end;
            }
            // Rounding can leave pick just above zero after the last link.
            return links[links.Count - 1].end;
        }
    }
}
