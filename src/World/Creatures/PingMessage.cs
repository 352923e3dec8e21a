using Microsoft.Xna.Framework;
using SpeciesALRE.BehaviorTree;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A message passed from one creature to another, with its type deciding how it is handled.
    /// </summary>
    public class PingMessage
    {
        /// <summary>
        /// What to do with the ping..
        /// </summary>
        public PingType type;
        /// <summary>
        /// Bat signal sender.
        /// </summary>
        public Creature Sender;
        /// <summary>
        /// Bat signal reciever.
        /// </summary>
        public Creature Reciever;

    }
}
