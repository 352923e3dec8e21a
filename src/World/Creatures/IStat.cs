namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Provides a new unified standard for 'creature stats'. Stats are pieces of data that typically have extra
    /// properties other than their primitive value, whether that be limits, additional modification, redirection,
    /// auto-modification or numeric formatting, etc.
    /// Although all stats need to implement this interface, for most of them, it is a necessity when we need to access IStat values
    /// when behind comparative type information - this is the case in various behaviourTree functions.
    /// </summary>
    public interface IStat
    {
        /// <summary>
        /// The raw value, before rounding or any multiplier.
        /// </summary>
        float FloatValue { get; }
        string Name { get; }
        string PrintableName { get; }
        string Description { get; }
        string ValueDescription { get; }
        /// <summary>
        /// Tells apart several stats that share the same Name.
        /// </summary>
        int DuplicateIndex { get; }
        /// <summary>
        /// The multiplier used by the overloads that take no multiplier argument.
        /// </summary>
        float StatMultiplier { get; }

        /// <summary>
        /// Rounds the value to roundingDecimals places, e.g. 2 turns 3.14159 into 3.14.
        /// </summary>
        float GetValue(int roundingDecimals);
        /// <summary>
        /// Applies the multiplier passed in, overriding StatMultiplier for this one call.
        /// </summary>
        float GetValue(int roundingDecimals, float multiplier);
        string GetNameAndValue(int roundingDecimals);
        string GetNameAndValue(int roundingDecimals, float multiplier);

    }
}
