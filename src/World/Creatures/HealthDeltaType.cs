namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// An enum describing the type of healthDelta to log.
    /// </summary>
    public enum HealthDeltaType { LackOfEnergy, Damage, Healing, Pregnancy, DeathTransferToBiomass, BeingRevived, Cold, Hot, Metabolism, ChildhoodGrowth, Moving }
}
