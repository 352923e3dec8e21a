namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Defines an applicable stat as one that can be changed externally (via genetics, mutations, neural networks, etc)
    /// </summary>
    public interface IGeneticStat : IStat
    {
        /// <summary>
        /// Repeats the first members of IStat, and adds GeneIndex.
        /// </summary>
        float FloatValue { get; }
        string Name { get; }
        string PrintableName { get; }
        string Description { get; }
        /// <summary>
        /// Position of this stat's gene in the genome, set by StatCollection.SetStat.
        /// </summary>
        int GeneIndex { get; set; }

        /// <summary>
        /// Returns the value rounded to the given number of decimal places.
        /// </summary>
        float GetValue(int roundingDecimals);
        string GetNameAndValue(int roundingDecimals);
    }
}
