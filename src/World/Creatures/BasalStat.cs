using System.Globalization;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A float stat read from an imported body-part asset: the value of the asset variable named
    /// by the description's ExternalName (e.g. "walkSpeed", "damage"), parsed in the invariant
    /// culture. Created through BasalStatContainer.AddNewBasalStat.
    /// </summary>
    public class BasalStat : FloatingStat
    {
        string externalName;

        public BasalStat(BasalStatDescription statDescription, int duplicateIndex)
            : base(statDescription)
        {
            this.externalName = statDescription.ExternalName;
            this.DuplicateIndex = duplicateIndex;
        }

        /// <summary>
        /// Throws if the asset has no variable of that name, or its text is not a number.
        /// </summary>
        public void Initialise(ImportedAsset asset)
        {
            Initialise(float.Parse(asset.Variables[externalName], CultureInfo.InvariantCulture));
        }
    }
}
