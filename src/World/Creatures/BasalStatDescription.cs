using System.Collections.Generic;

namespace SpeciesALRE.World.Creatures
{
    #region STATDESCRIPTIONS
    /// <summary>
    /// Basal stats always pass 1 to the base description. externalName is separate from
    /// printableName and labels tick bars.
    /// </summary>
    public class BasalStatDescription : StatDescription
    {
        /// <summary>
        /// This is used as the name when generating tick bars.
        /// </summary>
        string externalName;
        public string ExternalName { get { return externalName; } set { externalName = value; } }

        // Basal stat.
        public BasalStatDescription(string name, string printableName, string description, string externalName, List<FloatStringPair> valueDescriptions)
            : base(name, printableName, description, 1, valueDescriptions)
        {
            this.externalName = externalName;
        }
    }
    #endregion
}
