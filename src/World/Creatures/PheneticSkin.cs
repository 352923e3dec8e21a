using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// The basal stats of a creature's body covering, read from the imported cover texture its skin
    /// type chose: the temperature it is most comfortable at, in degrees, and its armour.
    /// </summary>
    public class PheneticSkin : BasalStatContainer
    {
        private GeneticSkin gene;
        public GeneticSkin Gene { get { return gene; } }

        private BasalStat optimalTemperature;
        public float OptimalTemperature { get { return optimalTemperature.Value; } }

        private BasalStat armour;
        public float Armour { get { return armour.Value; } }

        public PheneticSkin(StatData sData, Dictionary<string, IStat> StatCollection)
        {
            this.optimalTemperature = AddNewBasalStat(sData.BasalStatTypes["optimalTemperature"], StatCollection);
            this.armour = AddNewBasalStat(sData.BasalStatTypes["armour"], StatCollection);
        }

        public void Initialise(GeneticSkin baseGene, BodyCovering bodyCovering)
        {
            this.gene = baseGene;

            optimalTemperature.Initialise(bodyCovering.ImportedDetailTexture);
            armour.Initialise(bodyCovering.ImportedDetailTexture);
        }
    }
}
