using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// Scores a creature by its genetic distance to TargetGenome, so a creature nearer the target
    /// scores lower: Low mode picks the nearest, High mode the furthest. Only the genes whose
    /// ActiveGenePressures flag is set count; with no flags (null) every gene counts. Every entity
    /// passed in must be a Creature, or the cast throws, and TargetGenome must be set.
    /// </summary>
    public class CreaturePrioritiser_ByTarget : CreaturePrioritiser
    {
        Genome targetGenome = null;
        public Genome TargetGenome { get { return targetGenome; } set { targetGenome = value; } }

        bool[] activeGenePressures = null;
        public bool[] ActiveGenePressures { get { return activeGenePressures; } set { activeGenePressures = value; } }

        public override float GetOptimalityValue(Entity c)
        {
            Creature creature = (Creature)c;

            // Measured from the creature's genome, as the nursery's distance bar does.
            if (activeGenePressures == null)
                return creature.Genome.GetGeneticDifference(targetGenome.GeneticValues);
            return creature.Genome.GetGeneticDifference(targetGenome.GeneticValues, activeGenePressures);
        }
    }
}
