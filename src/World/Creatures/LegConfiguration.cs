/*
 * Eight values, one for each I/O pattern across three letter positions.
 */
namespace SpeciesALRE.World.Creatures
{
    public enum LegConfiguration { III, IIO, IOI, OII, IOO, OIO, OOI, OOO }
}
