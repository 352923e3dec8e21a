/*
 * Anything that exposes a read-only Droop value through this interface.
 */
namespace SpeciesALRE.World.Creatures
{
    public interface IDroopable
    {
        Droop Droop { get; }
    }
}
