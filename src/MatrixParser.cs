/*
 * Reads back a matrix written by Extensions.ToStringInvariant. It strips the outer braces, splits
 * on spaces and braces, and parses the sixteen "Mxy:value" tokens as row-major elements with the
 * invariant culture.
 */
using System;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace SpeciesALRE
{
    public static class MatrixParser
    {
        public static Matrix Parse(string m)
        {
            // Example: "{ {M11:1 M12:0 M13:0 M14:0} {{M21:0 ..." yields the tokens "M11:1",
            // "M12:0" and so on, and the extra braces vanish as empty entries.
            string[] rows = m.Substring(1, m.Length - 2).Split(" {}".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Only a token's position decides its element, since its label is discarded. Tokens
            // must come in order M11 to M44, each with a colon, and fewer than sixteen throw.
            float m11 = float.Parse(rows[0].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m12 = float.Parse(rows[1].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m13 = float.Parse(rows[2].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m14 = float.Parse(rows[3].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m21 = float.Parse(rows[4].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m22 = float.Parse(rows[5].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m23 = float.Parse(rows[6].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m24 = float.Parse(rows[7].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m31 = float.Parse(rows[8].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m32 = float.Parse(rows[9].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m33 = float.Parse(rows[10].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m34 = float.Parse(rows[11].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m41 = float.Parse(rows[12].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m42 = float.Parse(rows[13].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m43 = float.Parse(rows[14].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);
            float m44 = float.Parse(rows[15].Split(':')[1], System.Globalization.CultureInfo.InvariantCulture);


            // The constructor takes the values row by row, the same order in which the tokens were
            // read.
            return new Matrix(m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44);
        }
    }
}
