/*
 * Wraps an XNA render target so a caller can draw into it off-screen, read the result back as a
 * texture, and keep a CPU copy of the pixels. The calls run in order: Begin binds and clears the
 * target, Draw renders a full-screen quad through an effect, and Resolve unbinds it and fetches
 * the texture. A per-pixel backup array, Rg32 or Color depending on the surface format, is filled
 * by TakeBackup and written back when the device reports lost content. The quad vertices are
 * static and shared by every instance.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework;

namespace SpeciesALRE.Drawables
{
    public class FlatRenderTarget
    {
        /// <summary>
        /// Null until SetUpFullscreenVertices runs; Draw reads this and the vertex declaration
        /// below, so both must be set first.
        /// </summary>
        public static VertexPositionTexture[] fullScreenVertices;
        public static VertexDeclaration fullScreenVertexDeclaration;

        protected RenderTarget2D renderTarget;
        /// <summary>
        /// Stays null until Resolve, and both TakeBackup and RevertToBackup act on it.
        /// </summary>
        internal Texture2D texture = null;

        public Texture2D Texture { get { return texture; } }

        protected Rg32[] renderTargetBackupRg32;
        protected Color[] renderTargetBackupColor;

        protected RenderTargetBackupMode backupMode;
        /// <summary>
        /// Keeps RevertToBackup from writing an array that was never filled.
        /// </summary>
        protected bool backupHasBeenTaken = false;

        public Rg32[] BackupRg32 { get { return renderTargetBackupRg32; } }
        public Color[] BackupColor { get { return renderTargetBackupColor; } }

        public FlatRenderTarget()
        { 
        }

        /// <summary>
        /// Backup arrays hold one element per pixel, so 256 by 256 gives 65536. Only the array
        /// matching the format is created, and the content-lost handler is attached only when a
        /// backup mode is chosen.
        /// </summary>
        public FlatRenderTarget(GraphicsDevice GraphicsDevice, int width, int height, int numberOfLevels, SurfaceFormat surfaceFormat, RenderTargetBackupMode backupMode)
        {
            renderTarget = new RenderTarget2D(GraphicsDevice, width, height, numberOfLevels, surfaceFormat);
            this.backupMode = backupMode;

            if (this.backupMode != RenderTargetBackupMode.None)
            {
                if(surfaceFormat == SurfaceFormat.Rg32)
                    renderTargetBackupRg32 = new Rg32[width * height];
                else
                    renderTargetBackupColor = new Color[width * height];
                renderTarget.ContentLost += new EventHandler(renderTarget_ContentLost);
                backupHasBeenTaken = false;
            }
        }

        protected void renderTarget_ContentLost(object sender, EventArgs e)
        {
            if (backupMode != RenderTargetBackupMode.None) RevertToBackup();
        }

        /// <summary>
        /// Writes into the resolved texture, not the render target itself.
        /// </summary>
        public void RevertToBackup()
        {
            if (backupHasBeenTaken)
                if (renderTarget.Format == SurfaceFormat.Rg32)
                    texture.SetData<Rg32>(renderTargetBackupRg32);
                else
                    texture.SetData<Color>(renderTargetBackupColor);
        }

        /// <summary>
        /// Vector4 surfaces are cleared with a zero vector and all others with black; depth is
        /// reset to 1 either way.
        /// </summary>
        public void Begin(GraphicsDevice GraphicsDevice)
        {
            GraphicsDevice.SetRenderTarget(0, renderTarget);
            if (renderTarget.Format == SurfaceFormat.Vector4)
                GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Vector4(0, 0, 0, 0), 1.0f, 0);
            else
                GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
        }

        public void Draw(GraphicsDevice GraphicsDevice, Effect effect)
        {
            GraphicsDevice.VertexDeclaration = fullScreenVertexDeclaration;

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                
                // Four strip vertices give two triangles covering the screen.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, fullScreenVertices, 0, 2);

                pass.End();
            }
            
            effect.End();
        }

        public Texture2D Resolve(GraphicsDevice GraphicsDevice)
        {
            // Unbinding slot 0 first makes the back buffer current again before the texture is
            // read.
            GraphicsDevice.SetRenderTarget(0, null);
            texture = renderTarget.GetTexture();
            if (backupMode == RenderTargetBackupMode.AutomaticOnDraw)
            {
                TakeBackup();
            }
            return texture;
        }

        /// <summary>
        /// Call only after Resolve, since the texture is null before then.
        /// </summary>
        public void TakeBackup()
        {
            if (renderTarget.Format == SurfaceFormat.Rg32)
                texture.GetData<Rg32>(renderTargetBackupRg32);
            else
                texture.GetData<Color>(renderTargetBackupColor);
            backupHasBeenTaken = true;
        }

        internal static void SetUpFullscreenVertices()
        {
            // Corners run top-left, top-right, bottom-left, bottom-right in clip space, and y=1
            // gets v=1.
            fullScreenVertices = new VertexPositionTexture[4];
            fullScreenVertices[0] = new VertexPositionTexture(new Vector3(-1, 1, 0f), new Vector2(0, 1));
            fullScreenVertices[1] = new VertexPositionTexture(new Vector3(1, 1, 0f), new Vector2(1, 1));
            fullScreenVertices[2] = new VertexPositionTexture(new Vector3(-1, -1, 0f), new Vector2(0, 0));
            fullScreenVertices[3] = new VertexPositionTexture(new Vector3(1, -1, 0f), new Vector2(1, 0));
        }
    }
}
