using System.Collections.Generic;

namespace SpeciesALRE.World.Speciation
{
    /// <summary>
    /// The living species, in the order they arose, plus the list of those that died out. The
    /// species list checks one living species for speciation per call, in turn.
    /// </summary>
    public class SpeciesList : List<Species>
    {
        /// <summary>
        /// Species whose last member has died, in the order they died out. Creature.Die moves a
        /// species here; World.FossiliseSpecies turns them into fossils.
        /// </summary>
        public List<Species> Extinct = new List<Species>();

        /// <summary>
        /// Index of the next living species to check; it wraps to the front after the last one.
        /// </summary>
        private int nextSpeciesToCheck = 0;

        /// <summary>
        /// Checks the next living species in turn for speciation. Any species split off from it
        /// (with it as their parent) join the end of this list and are checked in later turns. A
        /// species with no members has nothing to split and is passed over.
        /// </summary>
        public void CheckSingleSpeciesForSpeciation(float totalSimulationTime)
        {
            if (this.Count == 0)
                return;

            if (nextSpeciesToCheck >= this.Count)
                nextSpeciesToCheck = 0;

            Species species = this[nextSpeciesToCheck];
            nextSpeciesToCheck++;

            if (species.creatures.Count == 0)
                return;

            List<Species> newSpecies = species.CheckForSpeciation(totalSimulationTime, species);

            if (newSpecies != null)
            {
                foreach (Species s in newSpecies)
                {
                    if (!this.Contains(s))
                    {
                        this.Add(s);
                        s.beenRecorded = true;
                    }
                }
            }
        }
    }
}
