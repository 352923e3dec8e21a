/*
 * Registers four head stats in the shared StatCollection dictionary when it is built, then fills
 * them from a chosen head. The constructor creates each BasalStat from its type in sData and adds
 * it through AddNewBasalStat. Initialise later stores the gene and points every stat at the head's
 * imported model. The getters return each stat's Value.
 */
using System.Collections.Generic;
using SpeciesALRE.World.Genes;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// The basal stats of a creature's head, read from the imported head model its head type
    /// chose: bite damage, energy cost, eating rate and diet.
    /// </summary>
    public class PheneticHead : BasalStatContainer
    {
        private GeneticHead gene;
        public GeneticHead Gene { get { return gene; } }

        private BasalStat biteDamageBase;
        public float BiteDamageBase { get { return biteDamageBase.Value; } }

        private BasalStat energyCostBase;
        public float EnergyCostBase { get { return energyCostBase.Value; } }

        private BasalStat eatRateBase;
        public float EatRateBase { get { return eatRateBase.Value; } }

        private BasalStat dietBase;
        public float DietBase { get { return dietBase.Value; } }

        public PheneticHead(StatData sData, Dictionary<string, IStat> StatCollection)
        {
            // sData.BasalStatTypes is indexed directly, so a missing key throws
            // KeyNotFoundException rather than leaving a stat unset.
            this.biteDamageBase = AddNewBasalStat(sData.BasalStatTypes["biteDamageBase"], StatCollection);
            this.energyCostBase = AddNewBasalStat(sData.BasalStatTypes["headEnergyCostBase"], StatCollection);
            this.eatRateBase = AddNewBasalStat(sData.BasalStatTypes["headEatRateBase"], StatCollection);
            this.dietBase = AddNewBasalStat(sData.BasalStatTypes["headDietBase"], StatCollection);
        }

        public void Initialise(GeneticHead baseGene, Head head)
        {
            this.gene = baseGene;

            // All four stats read the same head.ImportedModel, so they change together when the
            // head changes.
            biteDamageBase.Initialise(head.ImportedModel);
            energyCostBase.Initialise(head.ImportedModel);
            eatRateBase.Initialise(head.ImportedModel);
            dietBase.Initialise(head.ImportedModel);
        }
    }
}
