/*
 * Same four sides, in the same order, as TabButtonAlign.
 */
namespace SpeciesALRE.UI
{
    public enum ToolTipAlign { Bottom, Right, Top, Left}
}
