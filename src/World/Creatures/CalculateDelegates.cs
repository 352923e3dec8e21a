/*
 * Float-returning calculation signatures. Each takes some of Genome, BodyPlan and Phenotype,
 * always in that order. The digits in a name list which of the three are passed.
 */
namespace SpeciesALRE.World.Creatures
{
    public delegate float Tier123CalculateDelegate(Genome genome, BodyPlan bodyPlan, Phenotype phenotype);
    public delegate float Tier12CalculateDelegate(Genome genome, BodyPlan bodyPlan);
    public delegate float Tier1CalculateDelegate(Genome genome);
    public delegate float Tier23CalculateDelegate(BodyPlan bodyPlan, Phenotype phenotype);
    public delegate float Tier2CalculateDelegate(BodyPlan bodyPlan);
    public delegate float Tier3CalculateDelegate(Phenotype phenotype);
}
