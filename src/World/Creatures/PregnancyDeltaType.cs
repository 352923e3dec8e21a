namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// An enum describing the type of pregnancyDelta to log.
    /// </summary>
    public enum PregnancyDeltaType { Growing, Birth }
}
