using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Speciation
{
    /// <summary>
    /// The record a species leaves behind once it has died out: the genome it is remembered by
    /// and the species itself. World.FossiliseSpecies makes them; the clade diagram shows them,
    /// and a selected fossil is displayed as a creature grown from its genome.
    /// </summary>
    public class Fossil
    {
        private Genome genome;
        private Species species;

        public Genome Genome
        {
            get { return genome; }
        }

        public Species Species
        {
            get { return species; }
        }

        public Fossil(Genome genome, Species species)
        {
            this.genome = genome;
            this.species = species;
        }
    }
}
