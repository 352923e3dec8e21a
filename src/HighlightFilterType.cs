using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Creatures.AI.Senses;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE
{
    public enum HighlightFilterType
    {
        Default, Species, StatBased, None
    }
}
