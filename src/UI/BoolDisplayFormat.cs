
namespace SpeciesALRE.UI
{
    /// <summary>
    /// Specifies various ways of displaying a boolean as an output string. Defining new behaviours should require
    /// adding a new entry here, then adding the behaviour to the switch case in PrintStyledBool(bool printBool).
    /// </summary>
    internal enum BoolDisplayFormat
    {
        /// <summary>
        /// Values are explicit, so existing numbers stay fixed when new formats are added.
        /// </summary>
        TrueFalse = 0,
        YesNo = 1
    }
}
