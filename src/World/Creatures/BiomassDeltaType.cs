namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// An enum describing the type of biomassDelta to log.
    /// </summary>
    /// <remarks>Whenever a new change type is added, update the Default generator constructor!</remarks>
    public enum BiomassDeltaType { Damage, EatingVegetationInefficiency, EatingMeatInefficiency, Decay, BeingEaten, DeathTransferFromEnergy, DeathTransferFromHealth, Waste }
}
