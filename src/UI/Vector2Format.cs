
using Microsoft.Xna.Framework;

namespace SpeciesALRE.UI
{
    /// <summary>
    /// Whether the Vector2 displayed is in absolute (0,0)->(1000,1000) form, or relative (0,0)->(1,1) form.
    /// </summary>
    public enum Vector2Format  { Relative, Absolute }
}
