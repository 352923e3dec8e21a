/*
 * Fills a square texture with seeded red-channel noise, each texel rand.Next(1000)/1000, from 0 to
 * 0.999, with green and blue 0; the same seed repeats the pattern.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.Drawables
{
    /*
     * Creates a square texture of seeded random noise in the red channel.
     */
    public static class StaticMap
    {
        public static Texture2D Create(GraphicsDevice GraphicsDevice, int resolution, int seed)
        {
            Random rand = new Random(seed);

            Color[] data = new Color[resolution * resolution];
            // The index is row-major by y, but x is the outer loop, so the random sequence fills
            // each column top to bottom.
            for (int x = 0; x < resolution; x++)
                for (int y = 0; y < resolution; y++)
                    data[x + y * resolution] = new Color(new Vector3(((float)rand.Next(1000) / 1000), 0, 0));

            Texture2D newTex = new Texture2D(GraphicsDevice, resolution, resolution, 1, TextureUsage.None, SurfaceFormat.Color);
            newTex.SetData(data);
            newTex.GenerateMipMaps(TextureFilter.Anisotropic);

            return newTex;
        }
    }
}
