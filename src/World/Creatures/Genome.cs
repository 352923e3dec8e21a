/*
 * Holds a creature's heritable stats in two forms that are kept in step: a flat list of 77 floats
 * and a stat collection shared by the gene objects built over it. The constructor lays the genes
 * over consecutive stat slots and, on first use, builds static tables that mark which slots are
 * discrete or mapped. Those tables steer the distance measures, the way two parents are merged,
 * and the mutate-then-clamp pass. After any change made through the genes, the stats are copied
 * back into the float list. The float list can be saved as XML or encoded as a letter string, with
 * two letters per character of each printed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using SpeciesALRE.World.Creatures;
using System.Xml;
using System.Globalization;
using Microsoft.Xna.Framework;
using SpeciesALRE.World.Ecosystem;
using SpeciesALRE.World.Speciation;
using SpeciesALRE.World.Genes;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Implements the save/load contract by writing and reading only the flat float list.
    /// </summary>
    public class Genome : ISaveLoadable
    {
        public static Random rand;

        #region Genetic Parameters
	
	    /// <summary>
	    /// Cache of distances to other creatures, keyed by creature ID.
	    /// GetGeneticDifference(Creature) adds entries to the other creature's genome, and every
	    /// distance computation also overwrites key 0.
	    /// </summary>
	    Dictionary<int, float> geneticDistances;
        public Dictionary<int, float> GeneticDistances
	    {
		    get { return geneticDistances; }
		    set { geneticDistances = value; }
	    }

        // Attributes indexed by int.
        // Stat Values are clamped for mutational and random purposes.

        GeneticSize gSize;
        public GeneticSize GSize
        {
            get { return gSize; }
            set { gSize = value; }
        }
        GeneticSkin skin;
        public GeneticSkin Skin
        {
            get { return skin; }
            set { skin = value; }
        }
        GeneticTorso torso;
        public GeneticTorso Torso
        {
            get { return torso; }
            set { torso = value; }
        }
        GeneCollection<GeneticLimb> limbs;
        public GeneCollection<GeneticLimb> Limbs
        {
            get { return limbs; }
            set { limbs = value; }
        }
        GeneticNeck neck;
        public GeneticNeck Neck
        {
            get { return neck; }
            set { neck = value; }
        }
        GeneticHead head;
        public GeneticHead Head
        {
            get { return head; }
            set { head = value; }
        }
        GeneticTail tail;
        public GeneticTail Tail
        {
            get { return tail; }
            set { tail = value; }
        }
        GeneticPersonality personality;
        public GeneticPersonality Personality
        {
            get { return personality; }
            set { personality = value; }
        }
        GeneticNumberOfFeatures numberOfFeatures;
        public GeneticNumberOfFeatures NumberOfFeatures
        {
            get { return numberOfFeatures; }
            set { numberOfFeatures = value; }
        }
        GeneCollection<GeneticFeature> features;
        public GeneCollection<GeneticFeature> Features
        {
            get { return features; }
            set { features = value; }
        }
        /// <summary>
        /// Flat copy of every stat value, in the same slot order as statCollection; a value of -1
        /// marks a slot whose gene is absent. It only reflects the genes after CopyToFloatList is
        /// called, and the genes only reflect it after CopyFromFloatList.
        /// </summary>
        List<float> geneticValues;
        public List<float> GeneticValues
        {
            get { return geneticValues; }
            set { geneticValues = value; }
        }

        public int ID = 0;
                
        GeneticStatCollection statCollection;
        public GeneticStatCollection StatCollection
        {
            get { return statCollection; }
            set { statCollection = value; }
        }

        /// <summary>
        /// Must equal the number of slots the genes claim in the constructor, or the blank-name
        /// check there throws; it also bounds both distance loops.
        /// </summary>
        int geneticStatCount = 77;

        public SpeciesName name;

        /// <summary>
        /// Static and shared by every genome, these are filled once by the first Genome constructed
        /// and hold genome-wide slot indices.
        /// </summary>
        public static int[] mappedIndices;
        public static int[] discreetIndices;

        #endregion

        #region Genetic String Parameters

        private string geneticString;
        public string GeneticString
        {
            get { return geneticString; }
            set { geneticString = value; }
        }
        /// <summary>
        /// Reused across calls to GenerateGeneticString; with 77 values at 26 letters each, a full
        /// string is 2002 characters.
        /// </summary>
        private StringBuilder geneticStringBuilder = new StringBuilder(2000);

        #endregion

        public Genome(CreatureData cData, StatData sData)
        {
            geneticDistances = new Dictionary<int, float>(1500);

            #region Scalar components

            // Zero-filled so that indexing by slot works before any gene writes a value.
            geneticValues = new List<float>(geneticStatCount);
            for (int i = 0; i < geneticStatCount; i++)
                geneticValues.Add(0);

            statCollection = new GeneticStatCollection(geneticStatCount);

            #endregion

            // Passed by reference to each gene constructor in turn, so the order of these calls
            // decides which stat slots each gene gets; reordering them would change the slot
            // layout.
            int genomeIndex = 0;

            gSize = new GeneticSize(statCollection, cData, sData, ref genomeIndex);
            skin = new GeneticSkin(statCollection, cData, sData, ref genomeIndex);
            torso = new GeneticTorso(statCollection, cData, sData, ref genomeIndex);
            List<GeneticLimb> newLimbList = new List<GeneticLimb>();
            newLimbList.Add(new GeneticLimb(statCollection, cData, sData, ref genomeIndex, 0));
            newLimbList.Add(new GeneticLimb(statCollection, cData, sData, ref genomeIndex, 1));
            newLimbList.Add(new GeneticLimb(statCollection, cData, sData, ref genomeIndex, 2));
            limbs = new GeneCollection<GeneticLimb>(newLimbList);
            neck = new GeneticNeck(statCollection, cData, sData, ref genomeIndex);
            head = new GeneticHead(statCollection, cData, sData, ref genomeIndex);
            tail = new GeneticTail(statCollection, cData, sData, ref genomeIndex);
            personality = new GeneticPersonality(statCollection, cData, sData, ref genomeIndex);
            numberOfFeatures = new GeneticNumberOfFeatures(statCollection, cData, sData, ref genomeIndex);
            List<GeneticFeature> newFeatList = new List<GeneticFeature>();
            newFeatList.Add(new GeneticFeature(statCollection, cData, sData, ref genomeIndex, 0));
            newFeatList.Add(new GeneticFeature(statCollection, cData, sData, ref genomeIndex, 1));
            newFeatList.Add(new GeneticFeature(statCollection, cData, sData, ref genomeIndex, 2));
            newFeatList.Add(new GeneticFeature(statCollection, cData, sData, ref genomeIndex, 3));
            newFeatList.Add(new GeneticFeature(statCollection, cData, sData, ref genomeIndex, 4));
            features = new GeneCollection<GeneticFeature>(newFeatList);

            // A slot whose stat name still begins with "blank" was claimed by no gene, which means
            // the genes above and geneticStatCount disagree.
            for (int i = 0; i < geneticStatCount; i++)
                if (statCollection[i].Name.StartsWith("blank"))
                    throw new Exception("Stat " + i + " has not been initialised");

            // Only the first genome builds the tables, which assumes every genome has the same
            // gene layout; gSize is not passed in, so its slots are never added to either list.
            if (discreetIndices == null)
            {
                List<int> discreetIndexList = new List<int>();
                List<int> mappedIndexList = new List<int>();

                AddGeneDiscreetsToIndexList(skin, discreetIndexList, mappedIndexList);

                AddGeneDiscreetsToIndexList(torso, discreetIndexList, mappedIndexList);

                foreach (GeneticLimb limb in limbs)
                    AddGeneDiscreetsToIndexList(limb, discreetIndexList, mappedIndexList);

                AddGeneDiscreetsToIndexList(neck, discreetIndexList, mappedIndexList);

                AddGeneDiscreetsToIndexList(head, discreetIndexList, mappedIndexList);

                AddGeneDiscreetsToIndexList(tail, discreetIndexList, mappedIndexList);

                AddGeneDiscreetsToIndexList(personality, discreetIndexList, mappedIndexList);

                AddGeneDiscreetsToIndexList(numberOfFeatures, discreetIndexList, mappedIndexList);

                foreach (GeneticFeature feature in features)
                    AddGeneDiscreetsToIndexList(feature, discreetIndexList, mappedIndexList);

                discreetIndices = discreetIndexList.ToArray();
                mappedIndices = mappedIndexList.ToArray();

                InitialiseDiscreetIndexLookupTable();
            }
        }

        /// <summary>
        /// Gene-local discrete and mapped indices are shifted by the gene's StartIndex to turn them
        /// into genome-wide slots; for example, local index 2 in a gene starting at slot 10 becomes
        /// slot 12.
        /// </summary>
        private void AddGeneDiscreetsToIndexList(Gene gene, List<int> discreetIndexList, List<int> mappedIndexList)
        {
            if (gene.DiscreetIndices != null)
                foreach (int index in gene.DiscreetIndices)
                    discreetIndexList.Add(index + gene.StartIndex);
            if(gene.MappedIndices != null)
                foreach (int mappedIndex in gene.MappedIndices)
                    mappedIndexList.Add(mappedIndex + gene.StartIndex);
        }

        /// <summary>
        /// Requires discreetIndices to be set first, and every index must be below 91, the size of
        /// the lookup table.
        /// </summary>
        public static void InitialiseDiscreetIndexLookupTable()
        {
            foreach (int discreetIndex in discreetIndices)
                discreentIndexLookupTable[discreetIndex] = true;
        }

        /// <summary>
        /// Constant-time array lookup, used on every slot of the distance loops and of MergeFrom.
        /// </summary>
        public static bool indexIsDiscreet(int i)
        {
            return discreentIndexLookupTable[i];
        }
        
        /// <summary>
        /// Unlike indexIsDiscreet, this does a linear search over mappedIndices, and it is only
        /// reached for discrete slots that differ.
        /// </summary>
        public static bool indexIsMapped(int i)
        {
            return mappedIndices.Contains(i);
        }

        /// <summary>
        /// Zeroes the float list and clears the string but leaves statCollection unchanged.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < GeneticValues.Count; i++)
                GeneticValues[i] = 0;
            geneticString = "";
        }

        /// <summary>
        /// Reuses the given creature object instead of allocating one, reinitialising it from this
        /// genome.
        /// </summary>
        private Creature RegenerateCreature(CreatureData cData, Creature nextInQueue)
        {
            Creature regeneratingCreature = nextInQueue;
            regeneratingCreature.InitialiseFromGenome(cData, 0, this);
            return regeneratingCreature;
        }
	
	    /// <summary>
	    /// Sums a distance over all slots in four ways. Continuous slots add the squared
	    /// difference. Differing discrete slots before the first feature add 3, or 3 times the
	    /// mutation-map distance if the slot is mapped. Differing feature slots add 0.5. Slots
	    /// where only one side has a value add 1.
	    /// </summary>
	    public float GetGeneticDifference(List<float> c2Genetics)
        {
		    float diffToReturn = 0;
            int c1Pre = 0, c2Pre = 0;
		
		    // c1Pre and c2Pre shift the read position of each list. A slot present only in this
		    // genome adds 1 and holds the other list's read position back by one, and the reverse
		    // holds for c1Pre.
		    for(int i = 0, c = geneticStatCount; i < c; i++)
		    {
                //only if both genomes have a valid stat at this point (an invalid stat means a nonexistent gene e.g. limbs)
                if (GeneticValues[i - c1Pre] != -1 && c2Genetics[i - c2Pre] != -1)
                {
                    // Discreteness and mapping are looked up at this genome's shifted index, not
                    // at i.
                    if (indexIsDiscreet(i - c1Pre))
                    { //if the stat is a discreet then it is counted differently
                        if (GeneticValues[i - c1Pre] != c2Genetics[i - c2Pre])
                            if (i < Features[0].StartIndex)
                                if (indexIsMapped(i - c1Pre))
                                    diffToReturn += 3 * ((MappedGeneticStat)StatCollection[i - c1Pre]).GetMutationMapDistance((int)GeneticValues[i - c1Pre], (int)c2Genetics[i - c2Pre]); 
                                    //this basically is used to calculate the distance between two mapped stats. loops through the depth of mutations from one stat to another doing manhattan on each gene.
                                else
                                    diffToReturn += 3; //if not mapped then the difference in value is 3
                            else
                                diffToReturn += 0.5f; //this is the difference for features. important to determine sensory speciation?
                    }
                    else //else if the stat is non-discreet, it is the squared euclidean difference.
                    {
                        // For example, 0.2 against 0.5 gives an absolute difference of 0.3, which
                        // adds 0.09.
                        float cDiff = Math.Abs(GeneticValues[i - c1Pre] - c2Genetics[i - c2Pre]);
                        diffToReturn += cDiff * cDiff;
                    }
                }
                else if (GeneticValues[i - c1Pre] != -1)
                {
                    c2Pre++;
                    diffToReturn++;
                }
                else if (c2Genetics[i - c2Pre] != -1)
                {
                    c1Pre++;
                    diffToReturn++;
                }
            }
		    // The result is always written to key 0, which no creature's ID takes, whatever is
		    // being compared.
		    geneticDistances[0] = diffToReturn;
		    return diffToReturn;
	    }

        /// <summary>
        /// A cached distance is returned only if this genome already holds an entry for c2's ID. On
        /// a miss, the result is stored in c2's genome under this genome's ID, so a later call from
        /// c2 back to this creature hits the cache.
        /// </summary>
        public float GetGeneticDifference(Creature c2)
        {       
            float dif = 0;
            if (geneticDistances.ContainsKey(c2.ID))
            {
                dif = geneticDistances[c2.ID];
            }
            else
            {
                dif = GetGeneticDifference(c2.GeneticValues);

                if (!c2.Genome.GeneticDistances.ContainsKey(this.ID))
                    c2.Genome.GeneticDistances.Add(this.ID, dif);
            }
            return dif;
        }

        /// <summary>
        /// Delegates to the pressure-filtered list overload using c2's float list.
        /// </summary>
        public float GetGeneticDifference(Creature c2, bool[] activeGenePressures)
        {
            return GetGeneticDifference(c2.GeneticValues, activeGenePressures);
        }

       

        /// <summary>
        /// Same scoring as the unfiltered overload, but only slots whose flag is true count, and
        /// the read offsets change only on those slots. The flag array must have at least
        /// geneticStatCount entries.
        /// </summary>
        public float GetGeneticDifference(List<float> c2Genetics, bool[] activeGenePressures)
        {
            float diffToReturn = 0;
            int c1Pre = 0, c2Pre = 0;

            for (int i = 0, c = geneticStatCount; i < c; i++)
            {
                if (activeGenePressures[i])
                {
                    if (GeneticValues[i - c1Pre] != -1 && c2Genetics[i - c2Pre] != -1)
                    {
                        if (indexIsDiscreet(i - c1Pre))
                        {
                            if (GeneticValues[i - c1Pre] != c2Genetics[i - c2Pre])
                                if (i < Features[0].StartIndex)
                                    if (indexIsMapped(i - c1Pre))
                                        diffToReturn += 3 * ((MappedGeneticStat)StatCollection[i - c1Pre]).GetMutationMapDistance((int)GeneticValues[i - c1Pre], (int)c2Genetics[i - c2Pre]);
                                    else
                                        diffToReturn += 3;
                                else
                                    diffToReturn += 0.5f;
                        }
                        else
                        {
                            float cDiff = Math.Abs(GeneticValues[i - c1Pre] - c2Genetics[i - c2Pre]);
                            diffToReturn += cDiff * cDiff;
                        }
                    }
                    else if (GeneticValues[i - c1Pre] != -1)
                    {
                        c2Pre++;
                        diffToReturn++;
                    }
                    else if (c2Genetics[i - c2Pre] != -1)
                    {
                        c1Pre++;
                        diffToReturn++;
                    }
                }
            }

            geneticDistances[0] = diffToReturn;

            return diffToReturn;
        }

        /// <summary>
        /// Takes the parent's values, pushes them into the stat collection so the genes see them,
        /// then mutates; the mutation pass copies the stats back into the float list.
        /// </summary>
        public void CopyFrom(Genome parentGenome, float mutationRate, CreatureData cData)
        {
            geneticValues.Clear();
            geneticValues.AddRange(parentGenome.GeneticValues);
            statCollection.CopyFromFloatList(geneticValues);
            MutateGeneticVariables(cData, mutationRate);

            // With a rate of 0 the mutation pass returns at once, so no gene is clamped there;
            // only the number-of-features gene is clamped here.
            if (mutationRate == 0)
                numberOfFeatures.Clamp();
        }

        /// <summary>
        /// Both parents must have at least as many values as this genome.
        /// </summary>
        public void MergeFrom(Genome parentGenome, Genome donorGenome, float mutationRate, CreatureData cData)
        {
            for (int i = 0; i < GeneticValues.Count; i++)
            {
                // A discrete slot is copied whole from one parent with even odds, so it never
                // takes a value between the two. A continuous slot takes a random point between
                // the parents; for example, 0.2 and 0.6 with t = 0.25 gives 0.3.
                if (indexIsDiscreet(i))
                {
                    if (GameRandom.Next(2) == 0)
                        GeneticValues[i] = parentGenome.GeneticValues[i];
                    else
                        GeneticValues[i] = donorGenome.GeneticValues[i];
                }
                else GeneticValues[i] = MathHelper.Lerp(parentGenome.GeneticValues[i], donorGenome.GeneticValues[i], (float)GameRandom.NextDouble());
            }
            // The merged list must reach the genes before mutation works on them.
            statCollection.CopyFromFloatList(geneticValues);
            MutateGeneticVariables(cData, mutationRate);
        }

        /// <summary>
        /// Each gene mutates and then clamps in turn, so later genes never see out-of-range values
        /// from earlier ones. All features are mutated before any of them is clamped.
        /// </summary>
        private void MutateGeneticVariables(CreatureData cData, float mutationRate)
        {
            if (mutationRate == 0)
                return;

            // The odds of a heavy mutation scale with the rate; for example, a rate of 0.5 gives
            // Next(48), which is a 1 in 48 chance. Only the size gene gets the heavy step.
            bool heavyMut = (GameRandom.Next((int)(24 / mutationRate)) == 0);

            gSize.Mutate(mutationRate);
            if (heavyMut)
                gSize.MutateHeavily(mutationRate);
            gSize.Clamp();
            skin.Mutate(mutationRate);
            skin.Clamp();
            torso.Mutate(mutationRate);
            torso.Clamp();
            for (int i = 0; i < 3; i++)
            {
                limbs[i].Mutate(mutationRate);
                limbs[i].Clamp();
            }
            neck.Mutate(mutationRate);
            neck.Clamp();
            head.Mutate(mutationRate);
            head.Clamp();
            tail.Mutate(mutationRate);
            tail.Clamp();
            numberOfFeatures.Mutate(mutationRate);
            numberOfFeatures.Clamp();

            // Features are clamped after mutating too, like the other genes (their scale would
            // otherwise drift below its minimum).
            foreach (GeneticFeature feature in features)
                feature.Mutate(mutationRate);      
            foreach (GeneticFeature feature in features)
                feature.Clamp();
            personality.Mutate(mutationRate);
            personality.Clamp();
            
            // Without this copy the float list would keep its pre-mutation values, and distances,
            // saves and genetic strings would ignore the mutation.
            statCollection.CopyToFloatList(geneticValues);
        }

        /// <summary>
        /// Each gene writes random values into its own stat slots; the final copy is what makes
        /// them visible in the float list.
        /// </summary>
        public void SetToRandom(CreatureData cData)
        {
            gSize.Randomise();
            skin.Randomise();
            torso.Randomise();          
            foreach (GeneticLimb limb in limbs)
                limb.Randomise();
            head.Randomise();
            NumberOfFeatures.Randomise();

            foreach (GeneticFeature feature in features)
                feature.Randomise(); 

            neck.Randomise();           
            tail.Randomise();
            personality.Randomise();
            // This copy is what makes the random values visible in the float list and everything
            // built from it.
            statCollection.CopyToFloatList(geneticValues);
        }

        /// <summary>
        /// Same pattern as SetToRandom, using each gene's blank values instead of random ones.
        /// </summary>
        public void SetToBlank(CreatureData cData)
        {
            gSize.Blank();
            skin.Blank();
            torso.Blank();
            foreach (GeneticLimb limb in limbs)
                limb.Blank();
            head.Blank();
            NumberOfFeatures.Blank();

            foreach (GeneticFeature feature in features)
                feature.Blank();

            neck.Blank();
            tail.Blank();
            personality.Blank();
            statCollection.CopyToFloatList(geneticValues);
        }

        /// <summary>
        /// Each value becomes a decimal string in the invariant culture, padded with leading zeros
        /// (after any minus sign) to 13 characters, the most a float prints. Every character is
        /// then swapped for a two-letter pair, so each value takes 26 letters.
        /// </summary>
        public string GenerateGeneticString()
        {
            //reusing geneticStringBuilder showed an increase in performance
            geneticStringBuilder.Remove(0, geneticStringBuilder.Length);

            // Values are encoded in list order, so their position in the string is their slot.
            foreach (float val in GeneticValues)
                geneticStringBuilder.Append(convertToGeneticFloat(val));
            return geneticStringBuilder.ToString();
        }

        /// <summary>
        /// Static Method for how to Read a Genetic String.
        /// Note: To Read Genes from a File, use the Load method instead!
        /// </summary>
        /// <param name="geneString"></param>
        /// <returns></returns>
        public static List<float> ReadGeneticString(string geneString)
        {
            // Reads 26 letters per value and parses them in the invariant culture; any "TG" pair
            // found where a value would start is skipped as a separator.
            List<float> tempGenetics = new List<float>();
            for (int i = 0; i < geneString.Length; i += 2)
            {
                string currentSegment = geneString.Substring(i, 2);
                if (currentSegment != "TG")
                {
                    currentSegment = geneString.Substring(i, 26);
                    string convertedString = convertFromGeneticFloat(currentSegment);
                    tempGenetics.Add(float.Parse(convertedString, CultureInfo.InvariantCulture));
                    // Together with the loop's own step of 2, this moves past the whole 26-letter
                    // block; for example, a 52-letter string yields two floats.
                    i += 24;
                }
            }
            return tempGenetics;
        }

        /// <summary>
        /// Turns each two-letter pair back into its character; a pair with no case adds nothing.
        /// </summary>
        private static string convertFromGeneticFloat(string value)
        {
            string toReturn = "";
            for (int i = 0; i < value.Length / 2; i++)
            {
                string currentSection = value.Substring(i * 2, 2);
                // This table must stay the exact inverse of the replacements in
                // convertToGeneticFloat, or values will not parse back.
                switch (currentSection)
                {
                    case "AA":
                        toReturn += "E";
                        break;
                    case "AC":
                        toReturn += "1";
                        break;
                    case "AG":
                        toReturn += "2";
                        break;
                    case "AT":
                        toReturn += "3";
                        break;
                    case "CA":
                        toReturn += "4";
                        break;
                    case "CC":
                        toReturn += "5";
                        break;
                    case "CG":
                        toReturn += "6";
                        break;
                    case "CT":
                        toReturn += "7";
                        break;
                    case "GA":
                        toReturn += "8";
                        break;
                    case "GC":
                        toReturn += "9";
                        break;
                    case "GG":
                        toReturn += ".";
                        break;
                    case "GT":
                        toReturn += "0";
                        break;
                    case "TA":
                        toReturn += "-";
                        break;
                    case "TC":
                        toReturn += "+";
                        break;
                    case "TG":
                        toReturn += "\r\n";
                        break;
                }
            }
            return toReturn;
        }

        /// <summary>
        /// The output is always made of letter pairs only; for example, 1.5 prints as "1.5", which
        /// is padded to "00000000001.5" and becomes 26 letters.
        /// </summary>
        private string convertToGeneticFloat(float value)
        {
            string convertedFloat = value.ToString(CultureInfo.InvariantCulture);

            if (convertedFloat.Length < 13)
            {
                // The minus sign stays in front of the zeros, so -2.25 becomes "-" followed by
                // "2.25" padded to 12 characters, which parses back to the same number.
                if (convertedFloat.StartsWith("-"))
                    convertedFloat = "-" + convertedFloat.Substring(1).PadLeft(12, '0');
                else
                    convertedFloat = convertedFloat.PadLeft(13, '0');
            }

            // The order is safe because every replacement inserts only letters, and later steps
            // only look for digits, the point and the signs, so nothing is replaced twice.
            convertedFloat = convertedFloat.Replace("E", "AA");
            convertedFloat = convertedFloat.Replace("1", "AC");
            convertedFloat = convertedFloat.Replace("2", "AG");
            convertedFloat = convertedFloat.Replace("3", "AT");
            convertedFloat = convertedFloat.Replace("4", "CA");
            convertedFloat = convertedFloat.Replace("5", "CC");
            convertedFloat = convertedFloat.Replace("6", "CG");
            convertedFloat = convertedFloat.Replace("7", "CT");
            convertedFloat = convertedFloat.Replace("8", "GA");
            convertedFloat = convertedFloat.Replace("9", "GC");
            convertedFloat = convertedFloat.Replace(".", "GG");
            convertedFloat = convertedFloat.Replace("0", "GT");
            convertedFloat = convertedFloat.Replace("-", "TA");
            convertedFloat = convertedFloat.Replace("+", "TC");
            convertedFloat = convertedFloat.Replace("\r\n", "TG");

            return convertedFloat;
        }

        /// <summary>
        /// Writes one element per value, named Gene0, Gene1 and so on, with the values in the
        /// invariant culture so they load back the same under any locale.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Genome");
            writer.WriteAttribute("Count", GeneticValues.Count);

            for (int i = 0; i < GeneticValues.Count; i++)
            {
                writer.WriteElementString("Gene" + i, GeneticValues[i].ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Rebuilds only the float list, appending values in the order of the child nodes; the stat
        /// collection is not updated here.
        /// </summary>
        public void Load(XmlNode genomeNode)
        {
            int geneCount = int.Parse(genomeNode.Attributes["Count"].Value);

            GeneticValues.Clear();

            foreach (XmlNode geneNode in genomeNode.ChildNodes)
            {
                // The "Gene" prefix is four characters long, so Substring(4) leaves the slot
                // number.
                int geneNumber = int.Parse(geneNode.LocalName.Substring(4));
                GeneticValues.Add(float.Parse(geneNode.InnerText, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Indexed by genome-wide slot, so its size must exceed the largest discrete index.
        /// </summary>
        public static bool[] discreentIndexLookupTable = new bool[91];
    }

    /// <summary>
    /// Holds where and how to draw one perception marker.
    /// </summary>
    public class PerceptionDisplayCircle
    {
        /// <summary>
        /// Overwrites all four fields at once; visible defaults to shown and isCross defaults to a
        /// circle.
        /// </summary>
        public void Update(Vector3 Position, float Size, bool Visible = true, bool isCross = false)
        {
            position = Position;
            size = Size;
            this.isCross = isCross;
            visible = Visible;
        }
        public Vector3 position;
        public float size;
        public bool isCross = false;
        public bool visible = true;
    }
}
