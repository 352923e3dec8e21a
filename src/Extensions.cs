/*
 * Extension methods that write typed values as XML attribute strings and read them back. Numbers
 * use the invariant culture, so saved files always use '.' as the decimal separator whatever the
 * machine's locale. Vectors are written as "{X:1.5 Y:-2}" for Vector2Parser, Vector3Parser and
 * Vector4Parser to read, colours as "R,G,B,A" bytes, and matrices through ToStringInvariant and
 * MatrixParser. The read helpers throw on malformed text.
 */
using System;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

namespace SpeciesALRE
{
    public static class Extensions
    {
        public static void WriteAttribute(this XmlWriter writer, string localName, bool att)
        {
            // Booleans come out as "True" or "False", which ValueToBool reads back.
            writer.WriteAttributeString(localName, att.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, int att)
        {
            writer.WriteAttributeString(localName, att.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, float att)
        {
            writer.WriteAttributeString(localName, att.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, Vector2 att)
        {
            // Example: Vector2(1.5, -2) becomes "{X:1.5 Y:-2}". The parser drops the first and
            // last characters, splits on spaces and takes the text after each colon.
            writer.WriteAttributeString(localName, "{X:" + att.X.ToString(CultureInfo.InvariantCulture) + " Y:" + att.Y.ToString(CultureInfo.InvariantCulture) + "}");
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, Vector3 att)
        {
            writer.WriteAttributeString(localName, "{X:" + att.X.ToString(CultureInfo.InvariantCulture) + " Y:" + att.Y.ToString(CultureInfo.InvariantCulture) + " Z:" + att.Z.ToString(CultureInfo.InvariantCulture) + "}");
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, Vector4 att)
        {
            writer.WriteAttributeString(localName, "{X:" + att.X.ToString(CultureInfo.InvariantCulture) + " Y:" + att.Y.ToString(CultureInfo.InvariantCulture) + " Z:" + att.Z.ToString(CultureInfo.InvariantCulture) + " W:" + att.W.ToString(CultureInfo.InvariantCulture) + "}");
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, Color att)
        {
            // Byte values carry no decimal separator, so the plain concatenation reads back with
            // byte.Parse; Color(255,128,0,255) becomes "255,128,0,255".
            writer.WriteAttributeString(localName, att.R + "," + att.G + "," + att.B + "," + att.A);
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, Matrix att)
        {
            writer.WriteAttributeString(localName, att.ToStringInvariant());
        }

        public static string ToStringInvariant(this Matrix att)
        {
            // Rows after the first open with "{{", and MatrixParser reads them anyway because it
            // splits on braces and drops empty entries.
            return "{ " +
            "{M11:" + att.M11.ToString(CultureInfo.InvariantCulture) +
            " M12:" + att.M12.ToString(CultureInfo.InvariantCulture) +
            " M13:" + att.M13.ToString(CultureInfo.InvariantCulture) +
            " M14:" + att.M14.ToString(CultureInfo.InvariantCulture) + "} " +
            "{{M21:" + att.M21.ToString(CultureInfo.InvariantCulture) +
            " M22:" + att.M22.ToString(CultureInfo.InvariantCulture) +
            " M23:" + att.M23.ToString(CultureInfo.InvariantCulture) +
            " M24:" + att.M24.ToString(CultureInfo.InvariantCulture) + "} " +
            "{{M31:" + att.M31.ToString(CultureInfo.InvariantCulture) +
            " M32:" + att.M32.ToString(CultureInfo.InvariantCulture) +
            " M33:" + att.M33.ToString(CultureInfo.InvariantCulture) +
            " M34:" + att.M34.ToString(CultureInfo.InvariantCulture) + "} " +
            "{{M41:" + att.M41.ToString(CultureInfo.InvariantCulture) +
            " M42:" + att.M42.ToString(CultureInfo.InvariantCulture) +
            " M43:" + att.M43.ToString(CultureInfo.InvariantCulture) +
            " M44:" + att.M44.ToString(CultureInfo.InvariantCulture) + "} }";
        }

        public static void WriteAttribute(this XmlWriter writer, string localName, string att)
        {
            writer.WriteAttributeString(localName, att);
        }

        public static bool ValueToBool(this XmlAttribute attribute)
        {
            // bool.Parse ignores case and surrounding whitespace, and throws FormatException for
            // anything other than true or false.
            return bool.Parse(attribute.Value);
        }

        public static int ValueToInt(this XmlAttribute attribute)
        {
            return int.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        public static float ValueToFloat(this XmlAttribute attribute)
        {
            return float.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        public static Vector2 ValueToVector2(this XmlAttribute attribute)
        {
            return Vector2Parser.Parse(attribute.Value);
        }

        public static Vector3 ValueToVector3(this XmlAttribute attribute)
        {
            return Vector3Parser.Parse(attribute.Value);
        }

        public static Vector4 ValueToVector4(this XmlAttribute attribute)
        {
            return Vector4Parser.Parse(attribute.Value);
        }

        public static Color ValueToColor(this XmlAttribute attribute)
        {
            // At least four comma-separated parts are needed, each from 0 to 255, or indexing or
            // byte.Parse throws.
            string[] value = attribute.Value.Split(',');
            return new Color(byte.Parse(value[0], CultureInfo.InvariantCulture), byte.Parse(value[1], CultureInfo.InvariantCulture), byte.Parse(value[2], CultureInfo.InvariantCulture), byte.Parse(value[3], CultureInfo.InvariantCulture));
        }

        public static Matrix ValueToMatrix(this XmlAttribute attribute)
        {
           return MatrixParser.Parse(attribute.Value);
        }
    }
}
