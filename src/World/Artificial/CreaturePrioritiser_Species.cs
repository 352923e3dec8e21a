/*
 * Prioritiser that scores a creature 1 when its species equals the target species and 0 otherwise.
 */
using Microsoft.Xna.Framework;

using SpeciesALRE.World.Creatures;
using SpeciesALRE.World.Creatures.AI;

using SpeciesALRE.World.Speciation;
using SpeciesALRE;

namespace SpeciesALRE.World.Artificial
{
    public class CreaturePrioritiser_Species : CreaturePrioritiser
    {
        Species targetSpecies = null;
        public Species TargetSpecies { get { return targetSpecies; } set { targetSpecies = value; } }

        public override float GetOptimalityValue(Entity c)
        {
            // The explicit cast throws if the entity is not a Creature.
            Creature creature = (Creature)c;

            return creature.species == targetSpecies ? 1 : 0;
        }
    }
}
