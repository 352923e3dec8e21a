namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Specifies the action the highlight drawing system should take with regards to color.
    /// </summary>
    public enum HighlightTintStyle { Constant, Instant, Cycle, Cumulative }
}
