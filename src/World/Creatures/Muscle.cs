/*
 * Muscles take their properties from the imported body-cover asset for their type: the texture and
 * six physical values read from that asset's variables. Each value is parsed with the invariant
 * culture, so asset files need dot decimals. float.Parse throws FormatException on unreadable
 * text, and Initialise must run before the properties hold anything but defaults.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
    public class Muscle
    {
        Texture2D texture;
        ImportedAsset importedTexture;
        public Texture2D Texture { get { return texture; } private set { texture = value; } }
        public ImportedAsset ImportedTexture { get { return importedTexture; } }

        public int Type { get; private set; }

        public float Strength { get; private set; }
        public float Density { get; private set; }
        public float Insulation { get; private set; }
        public float Flexibility { get; private set; }
        public float OptimalTemperature { get; private set; }
        public float GeneratedTemperature { get; private set; }

        public void Initialise(CreatureData cData, int Type)
        {
            this.Type = Type;
            importedTexture = cData.importedBodyCovers[Type];
            // The asset is cast to Texture2D, so the body-cover entry for this type must hold a
            // texture.
            texture = (Texture2D)importedTexture.asset;
            Strength = float.Parse(importedTexture.Variables["strength"], System.Globalization.CultureInfo.InvariantCulture);
            Density = float.Parse(importedTexture.Variables["density"], System.Globalization.CultureInfo.InvariantCulture);
            Insulation = float.Parse(importedTexture.Variables["insulation"], System.Globalization.CultureInfo.InvariantCulture);
            Flexibility = float.Parse(importedTexture.Variables["flexibility"], System.Globalization.CultureInfo.InvariantCulture);
            OptimalTemperature = float.Parse(importedTexture.Variables["optimalTemperature"], System.Globalization.CultureInfo.InvariantCulture);
            GeneratedTemperature = float.Parse(importedTexture.Variables["generatedTemperature"], System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
