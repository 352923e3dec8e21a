/*
 * Two fence materials: BarbedWire is value 0, Concrete is 1.
 */
namespace SpeciesALRE.World.Artificial
{
    public enum FenceType { BarbedWire, Concrete}
}
