using System.Linq;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Whether the size of the bar at max should be relative to the stat's max value, or relative to 
    /// if you selected 'absolute', then if you set the max size to 200 and the max value to 400, a stat of 200 would give a 50% bar.
    /// setting it to 'relative' would give an 100% bar.
    /// What this means is that absolute will see any stats greater than 200 overflowing out of the bar, while relative will see the
    /// 200-400 range remapped to 100-200%.
    /// MaxStatRelative differs from relative in that the 'MaxValue' will be chosen dynamically as a number entirely greater than the Value.
    /// </summary>
    public enum FillBarSizeFormat { Relative, Absolute, MaxStatRelative }
}
