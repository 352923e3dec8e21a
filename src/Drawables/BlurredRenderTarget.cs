using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.Drawables
{
    public class BlurredRenderTarget : FlatRenderTarget
    {
        protected RenderTarget2D blurredRenderTarget;

        public static Effect blurEffect;

        public BlurredRenderTarget(GraphicsDevice GraphicsDevice, int width, int height, int numberOfLevels, SurfaceFormat surfaceFormat, RenderTargetBackupMode backupMode)
        {
            renderTarget = new RenderTarget2D(GraphicsDevice, width, height, numberOfLevels, surfaceFormat);
            blurredRenderTarget = new RenderTarget2D(GraphicsDevice, width, height, numberOfLevels, surfaceFormat);

            this.backupMode = backupMode;

            // The CPU copy holds one Color per pixel and is allocated only when backups are
            // enabled.
            if (backupMode != RenderTargetBackupMode.None)
            {
                renderTargetBackupColor = new Color[width * height];
                renderTarget.ContentLost += new EventHandler(renderTarget_ContentLost);
                backupHasBeenTaken = false;
            }
        }

        /// <summary>
        /// Separable Gaussian blur: a horizontal pass into the second target, then a vertical pass
        /// back into the first, so two passes of N taps replace one of N×N.
        /// </summary>
        public Texture2D PerformBlurPass(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch)
        {
            // Horizontal Pass
            SetBlurEffectParameters(1.0f / (float)renderTarget.Width, 0);
            GraphicsDevice.SetRenderTarget(0, blurredRenderTarget);
            DrawFullscreenQuad(spriteBatch, texture, texture.Width, texture.Height, blurEffect);
            // The target is unbound before its contents are read as a texture in the next pass.
            GraphicsDevice.SetRenderTarget(0, null);

            // Vertical Pass
            SetBlurEffectParameters(0, 1.0f / (float)renderTarget.Height);
            GraphicsDevice.SetRenderTarget(0, renderTarget);
            DrawFullscreenQuad(spriteBatch, blurredRenderTarget.GetTexture(), texture.Width, texture.Height, blurEffect);
            GraphicsDevice.SetRenderTarget(0, null);

            // Save back to texture
            texture = renderTarget.GetTexture();

            if (backupMode == RenderTargetBackupMode.AutomaticOnBlurPass)
            {
                TakeBackup();
            }

            // Return
            return texture;
        }

        /// <summary>
        /// Writes weights and offsets for one blur direction; exactly one of dx and dy should be
        /// non-zero, as one texel in UV units.
        /// </summary>
        private static void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = blurEffect.Parameters["SampleWeights"];
            offsetsParameter = blurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 deltaDimensions = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = deltaDimensions;
                sampleOffsets[i * 2 + 2] = -deltaDimensions;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        private static float ComputeGaussian(float n)
        {
            // Fixed sigma of 2. Because the weights are normalised later, only the curve's shape
            // matters, not its leading factor.
            float theta = 2f;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }

        static void DrawFullscreenQuad(SpriteBatch spriteBatch, Texture2D texture, int width, int height, Effect effect)
        {
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

    }
}
