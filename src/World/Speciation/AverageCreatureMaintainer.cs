/*
 * Keeps running per-index sums of a species' creatures' genetic values and turns them into an
 * average genome. Continuous values are summed into globalTotal, while at indices the genome marks
 * discrete each value is tallied in DiscreetValues by value and index, so the average there is the
 * most common value; -1 marks an absent index and stays -1 in the average. AddGeneticValues and
 * SubtractGeneticValues update the sums as creatures join and leave, and CalculateGeneticAverage
 * divides by the count passed in. Both update methods work in two static buffers shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpeciesALRE.World.Creatures;
namespace SpeciesALRE.World.Speciation
{
    /// <summary>
    /// Keeps track of the total epigenetic value of a species, as well as determining an average genetic value.
    /// </summary>
    public class AverageCreatureMaintainer
    {
        /// <summary>
        /// Running sums per index; at a discrete index it keeps the first creature's value, since
        /// later adds only tally those.
        /// </summary>
        internal List<float> globalTotal;
        internal List<float> globalAverage;

        public void AddGeneticValues(List<float> creatureGenome)
        {
            // A null genome adds no creature, so it leaves the totals and tallies as they are.
            if (creatureGenome == null)
                return;
            // The first creature sets the totals: its values become globalTotal unchanged and its
            // discrete values start the tallies.
            if (globalTotal == null)
            {
                // Each buffer holds 86 floats, so a longer genome cannot be copied in; Take drops
                // entries left from earlier calls beyond this genome's length.
                creatureGenome.CopyTo(GeneticValues2);
                for (int i = 0; i < creatureGenome.Count; i++)
                {
                    if (Genome.indexIsDiscreet(i))
                    {
                        KeyValuePair<int, int> KVP = new KeyValuePair<int, int>((int)GeneticValues2[i], i);
                        if (DiscreetValues.ContainsKey(KVP)) DiscreetValues[KVP] += 1;
                        else DiscreetValues.Add(KVP, 1);
                    }
                }
                globalTotal = GeneticValues2.Take(creatureGenome.Count).ToList();
            }
            else if (creatureGenome == null)
            {
                globalTotal.CopyTo(GeneticValues1);
                for (int i = 0; i < globalTotal.Count; i++)
                {
                    if (Genome.indexIsDiscreet(i))
                    {
                        KeyValuePair<int, int> KVP = new KeyValuePair<int, int>((int)GeneticValues1[i], i);
                        if (DiscreetValues.ContainsKey(KVP)) DiscreetValues[KVP] += 1;
                        else DiscreetValues.Add(KVP, 1);
                    }
                }
                globalTotal = GeneticValues1.ToList();
            }
            else
            {
                // Both lists are walked together: where both slots hold a value, discrete ones are
                // tallied and continuous ones added. Where only the creature's slot is -1, its
                // later reads lag one further behind the totals, and the reverse when only the
                // total's slot is -1; the walk stops at the shorter list.
                int l1Offset = 0;
                int l2Offset = 0;

                globalTotal.CopyTo(GeneticValues1);
                creatureGenome.CopyTo(GeneticValues2);
                int gv1_count = globalTotal.Count;
                int gv2_count = creatureGenome.Count;
                for (int i = 0; i < gv1_count; i++)
                {
                    if (i < gv2_count)
                    {
                        if (GeneticValues1[i - l1Offset] != -1 && GeneticValues2[i - l2Offset] != -1)
                        {
                            if (Genome.indexIsDiscreet(i - l2Offset))
                            {
                                KeyValuePair<int, int> KVP = new KeyValuePair<int, int>((int)GeneticValues2[i - l2Offset], i - l2Offset);
                                if (DiscreetValues.ContainsKey(KVP)) DiscreetValues[KVP] += 1;
                                else DiscreetValues.Add(KVP, 1);
                            }
                            else GeneticValues1[i - l1Offset] += GeneticValues2[i - l2Offset];
                        }
                        else if (GeneticValues1[i - l1Offset] != -1) l2Offset++;
                        else if (GeneticValues2[i - l2Offset] != -1) l1Offset++;
                    }
                    else break;
                }
                // The totals keep their own length even when the creature's list was shorter.
                globalTotal = GeneticValues1.Take(gv1_count).ToList();
            }
        }

        /// <summary>
        /// Undoes AddGeneticValues for one creature with the same walk: sums are reduced, and a
        /// tally drops by one and is removed at zero. The indexer throws if the pair was never
        /// tallied, and globalTotal must already be set.
        /// </summary>
        public void SubtractGeneticValues(List<float> creatureGeneticValues)
        {

            int l1Offset = 0;
            int l2Offset = 0;

            globalTotal.CopyTo(GeneticValues1);
            creatureGeneticValues.CopyTo(GeneticValues2);
            int gv1_count = globalTotal.Count;
            int gv2_count = creatureGeneticValues.Count;
            for (int i = 0; i < gv1_count; i++)
            {
                if (i < gv2_count)
                {
                    if (GeneticValues1[i - l1Offset] != -1 && GeneticValues2[i - l2Offset] != -1)
                    {
                        if (Genome.indexIsDiscreet(i - l2Offset))
                        {
                            KeyValuePair<int, int> KVP = new KeyValuePair<int, int>((int)GeneticValues2[i - l2Offset], i - l2Offset);
                            DiscreetValues[KVP] -= 1;
                            if (DiscreetValues[KVP] == 0) DiscreetValues.Remove(KVP);
                        }
                        else GeneticValues1[i - l1Offset] -= GeneticValues2[i - l2Offset];
                    }
                    else if (GeneticValues1[i - l1Offset] != -1) l2Offset++;
                    else if (GeneticValues2[i - l2Offset] != -1) l1Offset++;
                }
                else break;
            }
            globalTotal = GeneticValues1.Take(gv1_count).ToList();
        }

        /// <summary>
        /// Scratch space for the walks, static and so shared by all instances; only the first count
        /// entries of each call are meaningful.
        /// </summary>
        private static float[] GeneticValues1= new float[86];
        private static float[] GeneticValues2 = new float[86];

        /// <summary>
        /// Keys pair a discrete value with its index, counted by creatures carrying it: two
        /// creatures with value 3 at index 10 give ((3, 10), 2).
        /// </summary>
        public Dictionary<KeyValuePair<int, int>, int> DiscreetValues = new Dictionary<KeyValuePair<int,int>,int> ();

        /// <summary>
        /// On the first call, or while the average is empty, it copies the totals to get a list of
        /// the right length and runs again to fill it; after that it overwrites entries in place
        /// over the average's own length.
        /// </summary>
        public void CalculateGeneticAverage(int creaturesCount)
        {
            if (globalAverage != null)
            {
                if (globalAverage.Count > 0)
                {
                    for (int i = 0; i < globalAverage.Count; i++)
                    {
                        if (globalTotal[i] != -1)
                        {
                            if (!Genome.indexIsDiscreet(i))
                            {
                                // Example: a total of 12 over 4 creatures gives 3.
                                globalAverage[i] = (globalTotal[i] / creaturesCount);
                            }
                            else
                            {
                                int discreetCount = 0;
                                int discreetValue = 0;
                                // Scans every tally for this index and keeps the value with the
                                // highest count; on a tie the first one met in dictionary order
                                // stays, and with no tallies the result is 0.
                                foreach (KeyValuePair<KeyValuePair<int,int>,int> KVP in this.DiscreetValues)
                                {
                                    if (KVP.Key.Value == i)
                                    {
                                        if (KVP.Value > discreetCount) { discreetCount = KVP.Value; discreetValue = KVP.Key.Key; }
                                    }
                                }
                                globalAverage[i] = discreetValue;
                            }
                        }
                        else
                        {
                            globalAverage[i] = -1;
                        }
                    }
                }
                else
                {
                    // The average gets a list of its own, the length of the total, and is then
                    // worked out as above.
                    globalAverage = globalTotal.ToList();
                    if (globalAverage.Count > 0)
                        CalculateGeneticAverage(creaturesCount);
                }
            }
            else
            {
                globalAverage = globalTotal.ToList();
                CalculateGeneticAverage(creaturesCount);
            }
        }
    }
}
