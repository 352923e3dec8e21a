/*
 * Holds the ten base stats of one limb, six for the limb itself and four for its tip, each
 * registered in a shared stat collection together with the limb's index. The constructor and
 * Initialise must run in that order: construction creates the stats from the stat data's basal
 * types, and Initialise later binds the gene, reads whether the limb is a leg and loads each stat
 * from the imported model of the limb or of its tip. The float properties read each stat's current
 * value.
 */
using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    public class PheneticLimb : BasalStatContainer
    {
        private GeneticLimb gene;

        public GeneticLimb Gene { get { return gene; } }

        /// <summary>
        /// Read from the limb model's isLeg variable; CalculateLimbDamage divides the damage of a
        /// leg by four.
        /// </summary>
        public bool isLeg;

        private BasalStat walkSpeedBase;
        public float WalkSpeedBase { get { return walkSpeedBase.Value; } }

        private BasalStat walkStaminaBase;
        public float WalkStaminaBase { get { return walkStaminaBase.Value; } }

        private BasalStat runSpeedBase;
        public float RunSpeedBase { get { return runSpeedBase.Value; } }

        private BasalStat runStaminaBase;
        public float RunStaminaBase { get { return runStaminaBase.Value; } }

        private BasalStat damageBase;
        public float DamageBase { get { return damageBase.Value; } }

        private BasalStat energyCostBase;
        public float EnergyCostBase { get { return energyCostBase.Value; } }

        private BasalStat tipSpeedBase;
        public float TipSpeedBase { get { return tipSpeedBase.Value; } }

        private BasalStat tipStaminaBase;
        public float TipStaminaBase { get { return tipStaminaBase.Value; } }

        private BasalStat tipDamageBase;
        public float TipDamageBase { get { return tipDamageBase.Value; } }

        private BasalStat tipEnergyCostBase;
        public float TipEnergyCostBase { get { return tipEnergyCostBase.Value; } }

        /// <summary>
        /// limbIndex goes to every stat so the three limbs can share one collection; the
        /// description keys for damage and energy cost carry a limb prefix that the field names
        /// lack.
        /// </summary>
        public PheneticLimb(StatData sData, System.Collections.Generic.Dictionary<string, IStat> StatCollection, int limbIndex)
        {
            this.walkSpeedBase = AddNewBasalStat(sData.BasalStatTypes["walkSpeedBase"], StatCollection, limbIndex);

            this.walkStaminaBase = AddNewBasalStat(sData.BasalStatTypes["walkStaminaBase"], StatCollection, limbIndex);

            this.runSpeedBase = AddNewBasalStat(sData.BasalStatTypes["runSpeedBase"], StatCollection, limbIndex);

            this.runStaminaBase = AddNewBasalStat(sData.BasalStatTypes["runStaminaBase"], StatCollection, limbIndex);

            this.damageBase = AddNewBasalStat(sData.BasalStatTypes["limbDamageBase"], StatCollection, limbIndex);

            this.energyCostBase = AddNewBasalStat(sData.BasalStatTypes["limbEnergyCostBase"], StatCollection, limbIndex);

            this.tipSpeedBase = AddNewBasalStat(sData.BasalStatTypes["limbTipSpeedBase"], StatCollection, limbIndex);

            this.tipStaminaBase = AddNewBasalStat(sData.BasalStatTypes["limbTipStaminaBase"], StatCollection, limbIndex);

            this.tipDamageBase = AddNewBasalStat(sData.BasalStatTypes["limbTipDamageBase"], StatCollection, limbIndex);

            this.tipEnergyCostBase = AddNewBasalStat(sData.BasalStatTypes["limbTipEnergyCostBase"], StatCollection, limbIndex);
        }

        public void Initialise(GeneticLimb baseGene, Limb limb)
        {
            this.gene = baseGene;

            // bool.Parse accepts only true or false, in any case and with surrounding spaces, and
            // throws on any other text.
            this.isLeg = bool.Parse(limb.ImportedModel.Variables["isLeg"]);

            walkSpeedBase.Initialise(limb.ImportedModel);

            walkStaminaBase.Initialise(limb.ImportedModel);

            runSpeedBase.Initialise(limb.ImportedModel);

            runStaminaBase.Initialise(limb.ImportedModel);

            damageBase.Initialise(limb.ImportedModel);

            energyCostBase.Initialise(limb.ImportedModel);

            // The four tip stats read from the tip's own model rather than the limb's, so a limb
            // and its tip get separate values.
            tipSpeedBase.Initialise(limb.LimbTip.ImportedModel);

            tipStaminaBase.Initialise(limb.LimbTip.ImportedModel);

            tipDamageBase.Initialise(limb.LimbTip.ImportedModel);

            tipEnergyCostBase.Initialise(limb.LimbTip.ImportedModel);
        }
    }
}
