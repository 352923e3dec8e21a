/*
 * Builds a creature's body-covering appearance from CreatureData's imported assets. The gene
 * overload scales both hues by 360 and passes everything to the explicit overload. That overload
 * stores the two indices, looks up the matching imported assets, casts them to Texture2D and sets
 * the two colours.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
    public class StatNotInitialisedException : Exception
    {
        public StatNotInitialisedException() : base() { }
        public StatNotInitialisedException(String message) : base(message) { }
        public StatNotInitialisedException(String message, Exception inner) : base(message, inner) { }
    }

    public class BodyCovering
    {
        public int CoverType;

        Texture2D texture;
        public Texture2D Texture
        {
            get {return texture;}
            set {texture=value;}
        }
        public int ColourPattern;

        Texture2D colourTexture;
        public Texture2D ColourTexture
        {
            get { return colourTexture; }
            set { colourTexture = value; }
        }
        /// <summary>
        /// Created once and exposed read-only; InitialiseDrawables updates it in place with SetHLS,
        /// so callers holding this reference see the new values.
        /// </summary>
        HLSRGB primaryColour = new HLSRGB();
        public HLSRGB PrimaryColour
        {
            get { return primaryColour; }
        }
        HLSRGB secondaryColour = new HLSRGB();
        public HLSRGB SecondaryColour
        {
            get { return secondaryColour; }
        }

        ImportedAsset importedDetailTexture;
        public ImportedAsset ImportedDetailTexture
        {
            get { return importedDetailTexture; }
        }
        ImportedAsset importedColourTexture;
        public ImportedAsset ImportedColourTexture
        {
            get { return importedColourTexture; }
        }

        public void InitialiseDrawables(CreatureData cData, int CoverType, int ColourPattern, float PrimaryColour_Hue, float PrimaryColour_Lum, float PrimaryColour_Sat, float SecondaryColour_Hue, float SecondaryColour_Lum, float SecondaryColour_Sat)
        {
            this.CoverType = CoverType;
            this.ColourPattern = ColourPattern;
            // The indices go straight into the imported lists; an out-of-range value fails here,
            // after CoverType and ColourPattern are already overwritten.
            importedDetailTexture = cData.importedBodyCovers[CoverType];
            importedColourTexture = cData.importedColourTextures[ColourPattern];
            // The cast assumes each imported asset is a Texture2D; any other type throws
            // InvalidCastException.
            Texture = (Texture2D)importedDetailTexture.asset;
            ColourTexture = (Texture2D)importedColourTexture.asset;
            primaryColour.SetHLS(PrimaryColour_Hue, PrimaryColour_Lum, PrimaryColour_Sat);
            secondaryColour.SetHLS(SecondaryColour_Hue, SecondaryColour_Lum, SecondaryColour_Sat);
        }

        public void InitialiseDrawables(CreatureData cData, GeneticSkin gene)
        {
	        // Only hues are scaled, so a gene hue of 0.25 is passed as 90; lightness and
	        // saturation pass through unchanged.
	        InitialiseDrawables(cData,gene.BodyCovering_Type, gene.BodyCovering_ColourPattern, gene.PrimaryColour_Hue*360f, gene.PrimaryColour_Lum, gene.PrimaryColour_Sat, gene.SecondaryColour_Hue*360f, gene.SecondaryColour_Lum, gene.SecondaryColour_Sat);
        }

    }
}
