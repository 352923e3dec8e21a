/*
 * Parses a "{X:1.5 Y:-2}" string from Extensions. It drops the outer braces, splits on spaces and
 * reads the text after each colon with the invariant culture, so order, not the label, decides
 * each component.
 */
using System;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace SpeciesALRE
{
    public static class Vector2Parser
    {
        public static Vector2 Parse(string v3)
        {
            string[] comp = v3.Substring(1, v3.Length - 2).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            Vector2 result = new Vector2(
            float.Parse(comp[0].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(comp[1].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture));

            return result;
        }
    }
}
