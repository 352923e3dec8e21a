namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// An enum describing the type of metabolismDelta to log.
    /// </summary>
    public enum MetabolismDeltaType { Aging }
}
