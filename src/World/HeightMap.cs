/*
 * Builds a terrain height map texture on the GPU by running a pixel shader over a seeded static
 * noise texture. Initialise and LoadContent must both run before any generation call, because they
 * create the render target, the impact arrays and the shader. GenerateWithNewSeed makes a new
 * static map and eight seeded impact craters and sets every shader input. GenerateWithoutSeed
 * re-renders from the stored static map, so it depends on an earlier seeded run. SetTexture can
 * replace the result with an outside texture.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpeciesALRE.Drawables;
using Microsoft.Xna.Framework.Content;

namespace SpeciesALRE.World
{
    public class HeightMap
    {
        //The pixel shader
        BackwardsCompatibleShader heightMapShader;
        /// <summary>
        /// A 513 by 513 target in Bgr565 format that every generation call renders into.
        /// </summary>
        BlurredRenderTarget heightMapRenderTarget;
        Texture2D heightStaticMap;
        Texture2D heightMap;

        //Parameters used to alter impact crater generation
        public float globalMountainMass = 0.8f;
        /// <summary>
        /// This and the mountain mass are read again on each generation call, so changes only show
        /// after the next one.
        /// </summary>
        public float nurseryHeight = 0.3f;
        /// <summary>
        /// Each impact has two Vector4 entries at the same index, eight in all, passed to the
        /// shader as arrays.
        /// </summary>
        Vector4[] impactDefinitions;
        Vector4[] impactAdditionalData;

        //Getter is used to expose the generated height map
        public Texture2D Texture { get { return heightMap; } }

        internal void Initialise(GraphicsDevice GraphicsDevice)
        {
            impactDefinitions = new Vector4[8];
            impactAdditionalData = new Vector4[8];

            heightMapRenderTarget = new BlurredRenderTarget(GraphicsDevice, 513, 513, 1, SurfaceFormat.Bgr565, RenderTargetBackupMode.AutomaticOnBlurPass);
        }

        internal void LoadContent(ContentManager Content)
        {
            //Load the pixel shader
            heightMapShader = new BackwardsCompatibleShader(Content, "Terrain\\heightMapShader");
        }

        /// <summary>
        /// Sets only the static texture, invert flag, mountain mass and nursery values. The texture
        /// scale and impact arrays stay on the effect as the last seeded call left them, so this
        /// re-renders the same craters with new settings.
        /// </summary>
        internal void GenerateWithoutSeed(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, bool invertMap, Vector2 nurseryLocation)
        {
            //Initialise the shader's parameters
            heightMapShader.Effect.Parameters["xTexture"].SetValue(heightStaticMap);
            heightMapShader.Effect.Parameters["MountainMass"].SetValue(globalMountainMass);
            heightMapShader.Effect.Parameters["invertHeightMap"].SetValue(invertMap);
            heightMapShader.Effect.Parameters["NurseryLocation"].SetValue(nurseryLocation);
            heightMapShader.Effect.Parameters["NurseryHeight"].SetValue(nurseryHeight);

            //Create the texture
            heightMap = NoiseMap.Create(GraphicsDevice, spriteBatch, heightMapRenderTarget, heightMapShader.Effect);
        }
        
        public void GenerateWithNewSeed(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, 
            float worldSize, bool invertMap, int seed, Vector2 nurseryLocation)
        {
            // Seeded apart from the static map, so the same seed always gives the same craters.
            Random random = new Random(seed);

            //Create the static map with the seed
            heightStaticMap = StaticMap.Create(GraphicsDevice, 8, seed);

            //Initialise the shader's parameters
            heightMapShader.Effect.Parameters["textureScale"].SetValue(worldSize);
            heightMapShader.Effect.Parameters["xTexture"].SetValue(heightStaticMap);
            heightMapShader.Effect.Parameters["MountainMass"].SetValue(globalMountainMass);
            heightMapShader.Effect.Parameters["invertHeightMap"].SetValue(invertMap);
            heightMapShader.Effect.Parameters["NurseryLocation"].SetValue(nurseryLocation);
            heightMapShader.Effect.Parameters["NurseryHeight"].SetValue(nurseryHeight);

            // Each pass draws eight values in a fixed order, so reordering the calls would change
            // the craters for a given seed.
            for (int i = 0; i < 8; i++)
            {
                // Location and size fall in [0, 1), and strength in [0.5, 2.0); a draw of 0.5
                // gives strength 1.25.
                impactDefinitions[i] = new Vector4((float)random.NextDouble(), (float)random.NextDouble(),                          //Location
                                                   (float)random.NextDouble(), ((float)random.NextDouble() * 1.5f + 0.5f));         //Size and strength

                // The offsets are centred on zero over [-0.5, 0.5), while the channel and seed
                // values stay in [0, 1).
                impactAdditionalData[i] = new Vector4((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f,         //Noise scale offset
                                                      (float)random.NextDouble(), (float)random.NextDouble());                      //Channel and Seed
            }

            heightMapShader.Effect.Parameters["impactDefinitions"].SetValue(impactDefinitions);
            heightMapShader.Effect.Parameters["impactAdditionalData"].SetValue(impactAdditionalData);

            heightMap = NoiseMap.Create(GraphicsDevice, spriteBatch, heightMapRenderTarget, heightMapShader.Effect);
        }

        /// <summary>
        /// Replaces the result directly without running the shader.
        /// </summary>
        internal void SetTexture(Microsoft.Xna.Framework.Graphics.Texture2D texture2D)
        {
            heightMap = texture2D;
        }
    }
}
