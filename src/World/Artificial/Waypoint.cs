/*
 * Defines an entity type that adds no members of its own to Entity.
 */
using Microsoft.Xna.Framework;


namespace SpeciesALRE.World.Artificial
{
    public class Waypoint : Entity
    {
    }
}
