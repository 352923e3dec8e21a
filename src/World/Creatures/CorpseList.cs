/*
 * Holds a fixed-size array of corpse slots made by Initialise; each slot starts null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
    public class CorpseList
    {
        public Corpse[] corpses;

        private int numberOfActiveCorpses;

        public void Initialise( int size )
        {
            this.corpses = new Corpse[ size ];
        }

        public void AddCorpse( Creature dyingCreature )
        {

        }
    }
}
