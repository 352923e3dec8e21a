/*
 * Holds how a highlight tint is drawn: an optional colour stored as a Vector3, a style and a
 * period.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpeciesALRE.World;
using SpeciesALRE.Instancing;
using SpeciesALRE.Drawables;

namespace SpeciesALRE.World.Creatures
{
    public class HighlightTintSetting
    {
        public Vector3? Colour { get; set; }
        public HighlightTintStyle Style { get; set; }
        public float Period { get; set; }
        public HighlightTintSetting(Color? colour, HighlightTintStyle style, float period)
        {
            // A missing colour stays null instead of becoming a default vector, so no colour
            // remains distinguishable from black.
            if (colour.HasValue)
                Colour = colour.Value.ToVector3();
            else
                Colour = null;
            Style = style;
            Period = period;
        }
    }
}
