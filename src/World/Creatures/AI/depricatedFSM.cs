/*
 * Declares an empty class in the creature AI namespace, with no members.
 */
namespace SpeciesALRE.World.Creatures.AI
{
    class depricatedFSM
    {
    }
}
