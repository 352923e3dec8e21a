
using Microsoft.Xna.Framework;

using SpeciesALRE.World.Creatures;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Serves as a description for different forms of stat genetic influences.
    /// 
    /// Base indicates a control that defines how much of that stat a creature will start with.
    /// NegativeCorrelation drives a stat's size underneath the mean value, or reduce a reduced stat's size down (mutation range is between -MutationCap and MutationRange)
    /// PositiveCorrelation drives a stat's size above the mean value, or increase a bloated stat's size up (mutation range is between -MutationRange and +MutationRange)
    /// NegativeModifier reduces the mutation range of a stat by up to cap%. It also pivots the mutation range around 0 instead of the stat's size (making downwards jumps more likely) 
    /// PositiveModifier reduces the mutation range of a stat by up to cap%. It also pivots the mutation range around 0 instead of the stat's size (making upwards jumps more likely) 
    /// </summary>
    public enum InfluenceType { Base, PositiveCorrelation, NegativeCorrelation, PositiveModifier, NegativeModifier }
}
