
using Microsoft.Xna.Framework;

using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// StylizedLabel display type enum.
    /// Name displays the name of the gene,
    /// Value displays the current value of the gene,
    /// Name and Value displays both, 
    /// Formula part represents the name of the influenceType when connecting node links,
    /// ContextSensitive allows the presence of 'Formula Part' labels, but swaps in the name of the currently displayed stat appropriately,
    /// </summary>
    public enum StatLabelType { Value, NameAndValue, Name, FormulaPart, ContextSensitive }
}
