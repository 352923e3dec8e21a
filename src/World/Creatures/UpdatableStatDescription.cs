using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Describes a live stat (health, energy, biomass, pregnancy) that changes every frame during
    /// a creature's life, rather than being fixed at birth.
    /// </summary>
    public class UpdatableStatDescription : StatDescription
    {
        public UpdatableStatDescription(string name, string printableName, string description, float multiplier, List<FloatStringPair> valueDescriptions)
            : base(name, printableName, description, multiplier, valueDescriptions)
        {
        }
    }
}
