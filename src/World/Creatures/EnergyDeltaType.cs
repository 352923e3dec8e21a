namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// An enum describing the type of energyDelta to log.
    /// </summary>
    public enum EnergyDeltaType { Grazing, EatingVegetation, EatingMeat, GivingBirth, Healing, BirthTransferFromParent, DeathTransferToBiomass, BeingFed, Droop, Balance, CompressiveStress }
}
