/*
 * Tree stats, with separate red, green and blue colour channels.
 */
namespace SpeciesALRE.World.Artificial
{
    public enum TreeStat { energy, maxEnergy, size, colour_Red, colour_Green, colour_Blue }
}
