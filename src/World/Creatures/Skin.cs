/*
 * Holds the physical properties and texture of one body covering, loaded by Initialise from
 * cData.importedBodyCovers[Type]. It follows the same pattern as Material, but with a single
 * texture and lowercase variable keys. Setters are private and values start at zero until
 * Initialise runs.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpeciesALRE.World.Creatures {
    public class Skin {
        float density; public float Density { get { return density; } private set { density = value; } }
        float thickness; public float Thickness { get { return thickness; } private set { thickness = value; } }
        float insulation; public float Insulation { get { return insulation; } private set { insulation = value; } }
        float elasticity; public float Elasticity { get { return elasticity; } private set { elasticity = value; } }
        float friction; public float Friction { get { return friction; } private set { friction = value; } }

        int type; public int Type { get { return type; } private set { type = value; } }

        Texture2D texture; public Texture2D Texture { get { return texture; } private set { texture = value; } }

        ImportedAsset importedTexture; public ImportedAsset ImportedTexture { get { return importedTexture; } }

        public void Initialise(CreatureData cData, int Type) {
            this.Type = Type;

            importedTexture = cData.importedBodyCovers[Type];

            // Unlike Material, the asset here is cast to a single Texture2D, not an array.
            texture = (Texture2D)importedTexture.asset;

            // Parsed with invariant culture so decimal points read the same in any locale. The
            // keys are lowercase, unlike Material's, and a malformed value makes float.Parse throw
            // partway through.
            this.Density = float.Parse(importedTexture.Variables["density"], CultureInfo.InvariantCulture);
            this.Thickness = float.Parse(importedTexture.Variables["thickness"], CultureInfo.InvariantCulture);
            this.Insulation = float.Parse(importedTexture.Variables["insulation"], CultureInfo.InvariantCulture);
            this.Elasticity = float.Parse(importedTexture.Variables["elasticity"], CultureInfo.InvariantCulture);
            this.Friction = float.Parse(importedTexture.Variables["friction"], CultureInfo.InvariantCulture);
        }
    }
}
