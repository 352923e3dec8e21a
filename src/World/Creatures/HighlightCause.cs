namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// These define reasons that a creature may be highlighted - for use with any sort of highlight drawer that wants to filter by cause
    /// </summary>
    public enum HighlightCause { SpeciesHighlight, StatHighlight, SpeciesSelection, SpeciesHalfSelection, BeingIrradiated, BeingFed,
        /// <summary>
        /// Adding a cause here means each highlight drawer that filters by cause must also handle
        /// it.
        /// </summary>
        BeingSpliced, TakingDamage, BeingCaptured, BeingReleased, Feeding, Grazing, Inactive
    }
}
