/*
 * Parses a "{X:1 Y:2 Z:3 W:4}" string from Extensions by dropping the outer braces, splitting on
 * spaces and reading the text after each colon with the invariant culture.
 */
using System;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace SpeciesALRE
{
    public static class Vector4Parser
    {
        public static Vector4 Parse(string v3)
        {
            // Components are read in X, Y, Z, W order, and fewer than four tokens or a token
            // without a colon throws.
            string[] comp = v3.Substring(1, v3.Length - 2).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            Vector4 result = new Vector4(
            float.Parse(comp[0].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(comp[1].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(comp[2].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(comp[3].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture));

            return result;
        }
    }
}
