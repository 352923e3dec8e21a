using Microsoft.Xna.Framework;

namespace SpeciesALRE.World.Creatures
{
    /// <summary>
    /// A colour set from hue, lightness and saturation and read back as RGB. Recoloured in place
    /// by SetHLS, so a held reference sees later changes.
    /// </summary>
    public class HLSRGB
    {
        Vector3 rgbVector;

        /// <summary>
        /// Red, green and blue, each 0 to 1.
        /// </summary>
        public Vector3 RGBVector
        {
            get { return rgbVector; }
        }

        /// <summary>
        /// hue is in degrees (0 to 360, wrapping: 0 red, 120 green, 240 blue); lum and sat run 0
        /// to 1. Lum 0 is black and 1 white whatever the saturation; sat 0 is grey.
        /// </summary>
        public void SetHLS(float hue, float lum, float sat)
        {
            if (sat == 0)
            {
                rgbVector = new Vector3(lum, lum, lum);
                return;
            }

            float m2 = (lum <= 0.5f) ? lum * (1 + sat) : lum + sat - lum * sat;
            float m1 = 2 * lum - m2;

            rgbVector = new Vector3(
                HueToChannel(m1, m2, hue + 120),
                HueToChannel(m1, m2, hue),
                HueToChannel(m1, m2, hue - 120));
        }

        static float HueToChannel(float m1, float m2, float hue)
        {
            hue %= 360;
            if (hue < 0)
                hue += 360;

            if (hue < 60)
                return m1 + (m2 - m1) * hue / 60;
            if (hue < 180)
                return m2;
            if (hue < 240)
                return m1 + (m2 - m1) * (240 - hue) / 60;
            return m1;
        }
    }
}
