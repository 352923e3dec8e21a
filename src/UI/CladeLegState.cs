/*
 * Six states for a clade leg, mixing extinct, ancestor and ancient.
 */
namespace SpeciesALRE.UI
{
    public enum CladeLegState { Active, Extinct, Ancestor, ExtinctAncestor, Ancient, AncientAncestor }
}
