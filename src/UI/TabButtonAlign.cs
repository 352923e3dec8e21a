/*
 * Four sides a tab button can align to, Bottom first.
 */
namespace SpeciesALRE.UI
{
    public enum TabButtonAlign { Bottom, Right, Top, Left}
}
