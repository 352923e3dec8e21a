/*
 * Parses a "{X:1 Y:2 Z:3}" string from Extensions by dropping the outer braces, splitting on
 * spaces and reading the text after each colon with the invariant culture. Components are taken in
 * order and their labels are ignored.
 */
using System;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace SpeciesALRE
{
    public static class Vector3Parser
    {
      public static  Vector3 Parse(string  v3)
      {
            string[] comp = v3.Substring(1, v3.Length - 2).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            Vector3 result = new Vector3(
            float.Parse(comp[0].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(comp[1].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture),
            float.Parse(comp[2].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture));

            return result;
    }
  }
}
