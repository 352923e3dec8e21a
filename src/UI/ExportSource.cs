using System.Linq;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Used to indicate what source the genes being exported to the mutage came from.
    /// </summary>
    public enum ExportSource { IndividualCreature, AverageCreature, GeneEditor }
}
