using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.Drawables
{
    /*
     * Renders a noise effect (for example the height map shader fed a StaticMap) into a blurred
     * render target and returns the smoothed result.
     */
    public static class NoiseMap
    {
        /// <summary>
        /// The effect's parameters must be set beforehand. BlurredRenderTarget.blurEffect must be
        /// loaded, and the full-screen quad set up, before the first call.
        /// </summary>
        public static Texture2D Create(GraphicsDevice GraphicsDevice, SpriteBatch spriteBatch, BlurredRenderTarget renderTarget, Effect effect)
        {
            renderTarget.Begin(GraphicsDevice);
            renderTarget.Draw(GraphicsDevice, effect);
            renderTarget.Resolve(GraphicsDevice);

            // One blur pass smooths the texel steps of the noise into slopes; the target backs
            // itself up when it was created with AutomaticOnBlurPass.
            return renderTarget.PerformBlurPass(GraphicsDevice, spriteBatch);
        }
    }
}
