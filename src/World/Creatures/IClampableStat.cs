/*
 * A stat that can be clamped by one parameterless Clamp call.
 */
namespace SpeciesALRE.World.Creatures
{
    public interface IClampableStat
    {
        void Clamp();
    }
}
