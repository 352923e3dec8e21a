using Microsoft.Xna.Framework;
using SpeciesALRE.World.Speciation;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// Seven Deadly Sins, AMIRITE. Plus the BTree modifiers.
    /// </summary>
    public class Personality
    {
        /// <summary>
        /// Personality seems to be specific to individual creatures.
        /// </summary>
        private float gluttony, sloth, aggression, cowardice, sensitivity, amorousness, empathy, motivation;

        private GeneticPersonality personality;

        /// <summary>
        /// Greed is the name of how much food creatures will munch down.
        /// </summary>
        public float Gluttony
        {
            get { return gluttony; }
        }
        public float Sloth
        {
            get { return sloth; }
        }
        /// <summary>
        /// Used in hunting/combat behavior activation
        /// </summary>
        public float Aggression
        {
            get { return aggression; }
        }
        /// <summary>
        /// Used in fleeing behavior activation.
        /// </summary>
        public float Cowardice
        {
            get { return cowardice; }
        }
        /// <summary>
        /// Again, used somewhere in behaviouring(activating).
        /// </summary>
        public float Sensitivity
        {
            get { return sensitivity; }
        }
        /// <summary>
        /// Used in mating.
        /// </summary>
        public float Amorousness
        {
            get { return amorousness; }
        }
        /// <summary>
        /// Used in following charactaristics.
        /// </summary>
        public float Empathy
        {
            get { return empathy; }
        }
        /// <summary>
        /// Modifies all behavior activation strenghts.
        /// </summary>
        public float Motivation
        {
            // Adds 0.1 on top of the 0.1 already added in Initialise, so the exposed value is the
            // genetic motivation plus 0.2.
            get { return motivation + 0.1f; }
        }


        /// <summary>
        /// Constructs the personality object to be used by Creatures
        /// </summary>
        public void Initialise(GeneticPersonality personality)
        {
            this.personality = personality;

            gluttony = personality.Gluttony;
            sloth = personality.Sloth;
            // Aggression is read from the genetic Wrath value.
            aggression = personality.Wrath;
            cowardice = personality.Cowardice;
            sensitivity = personality.Sensitivity;
            amorousness = personality.Amorousness;
            empathy = personality.Empathy;
            motivation = personality.Motivation + 0.1f;
        }
    }
}
