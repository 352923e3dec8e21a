/*
 * Holds the texture and physical values of one hard tissue type, taken from the imported body
 * cover that the type indexes in a creature data set. Initialise must run first, because until
 * then Texture and ImportedTexture are null and the numbers are zero.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
    public class HardTissue
    {
        Texture2D texture;
        public int Type { get; private set; }
        public float Density { get; private set; }
        public float Friction { get; private set; }
        public float BoneWidth { get; private set; }


        public Texture2D Texture
        {
            get { return texture; }
            private set { texture = value; }
        }

        ImportedAsset importedTexture;
        public ImportedAsset ImportedTexture { get { return importedTexture; } }

        public void Initialise(CreatureData cData, int Type)
        {
            this.Type = Type;
            // Type selects the entry in cData.importedBodyCovers, and the loaded asset is cast to
            // a texture.
            importedTexture = cData.importedBodyCovers[Type];
            texture = (Texture2D)importedTexture.asset;
            // Parsing with the invariant culture reads "1.5" the same under any system locale.
            Density = float.Parse(importedTexture.Variables["density"], CultureInfo.InvariantCulture);
            Friction = float.Parse(importedTexture.Variables["friction"], CultureInfo.InvariantCulture);
            BoneWidth = float.Parse(importedTexture.Variables["boneWidth"], CultureInfo.InvariantCulture);
        }
    }
}
