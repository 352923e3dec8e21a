/*
 * Limb positions Front, Mid and Rear, numbered 0 to 2.
 */
namespace SpeciesALRE.World.Creatures
{
    public enum LimbPos { Front = 0, Mid, Rear }
}
