namespace SpeciesALRE.World.Speciation
{
    /// <summary>
    /// Enumerates the Ownership states a Clade can be in.
    /// </summary>
    public enum Ownership { PlayerOwned, PartiallyPlayerOwned, Wild }
}
