/*
 * Extends GroupBox with a settable Stat string; drawing passes straight to the base GroupBox, so
 * it looks like any other group box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpeciesALRE.UI
{
    public class AltText : GroupBox
    {
        string stat;
        public string Stat { get { return stat; } set { stat = value; } }

        public override void Draw()
        {
            base.Draw();
        }
    }
}
