namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A float stat computed by the one formula its DerivedStatDescription holds. Each Initialise
    /// overload passes the tiers it is given (Genome, BodyPlan, Phenotype) and null for the rest,
    /// so it must be called with at least the tiers its formula takes: e.g. a Tier12 formula with
    /// Initialise(genome, bodyPlan).
    /// </summary>
    public class DerivedStat : FloatingStat
    {
        DerivedStatDescription derivedStatDescription;

        public DerivedStat(DerivedStatDescription statDescription)
            : base(statDescription)
        {
            this.derivedStatDescription = statDescription;
        }

        public void Initialise(Phenotype phenotype)
        {
            Calculate(null, null, phenotype);
        }

        public void Initialise(BodyPlan bodyPlan)
        {
            Calculate(null, bodyPlan, null);
        }

        public void Initialise(Genome genome, BodyPlan bodyPlan)
        {
            Calculate(genome, bodyPlan, null);
        }

        public void Initialise(Genome genome, BodyPlan bodyPlan, Phenotype phenotype)
        {
            Calculate(genome, bodyPlan, phenotype);
        }

        void Calculate(Genome genome, BodyPlan bodyPlan, Phenotype phenotype)
        {
            DerivedStatDescription d = derivedStatDescription;

            if (d.Tier1Formula != null)
                Initialise(d.Tier1Formula(genome));
            else if (d.Tier2Formula != null)
                Initialise(d.Tier2Formula(bodyPlan));
            else if (d.Tier3Formula != null)
                Initialise(d.Tier3Formula(phenotype));
            else if (d.Tier12Formula != null)
                Initialise(d.Tier12Formula(genome, bodyPlan));
            else if (d.Tier23Formula != null)
                Initialise(d.Tier23Formula(bodyPlan, phenotype));
            else if (d.Tier123Formula != null)
                Initialise(d.Tier123Formula(genome, bodyPlan, phenotype));
        }
    }
}
