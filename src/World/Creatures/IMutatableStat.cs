/*
 * A stat that mutates itself, with the rate scaled by a float argument.
 */
namespace SpeciesALRE.World.Creatures
{
    public interface IMutatableStat
    {
        void Mutate(float mutationRateModifier);
    }
}
