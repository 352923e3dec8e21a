/*
 * Lists the modes for choosing which entities get highlighted.
 */
using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Ecosystem;

namespace SpeciesALRE
{
    public enum HighlightFilterType
    {
        Default, Species, StatBased, None
    }
}
