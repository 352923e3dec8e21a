/*
 * Places memorial models on the terrain and draws them with fog and three directional lights.
 * GeneratePositions picks random spots in the middle of the map and samples the terrain height
 * there, and LoadContent loads the mesh. Draw renders one copy at each position, so both of the
 * other methods must run before it.
 */
using SpeciesALRE.World.Ecosystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Artificial
{
    public class EasterEggDrawer
    {
        /// <summary>
        /// Both the size of the position array and the draw loop read this count.
        /// </summary>
        int numberOfMemorials = 1;

        #region Resources
        Model memorialMesh;
        Vector3[] MemorialPositions;
        #endregion

        internal void GeneratePositions(QuadTerrain terrain)
        {
            // Generate Memorial Positions
            MemorialPositions = new Vector3[numberOfMemorials];
            for (int i = 0; i < numberOfMemorials; i++)
            {
                // Each horizontal coordinate is a random fraction between 0.2 and 0.8 of the
                // terrain's world width, which keeps memorials off the outer fifth on every side.
                // Example: width 512 and flatScale 10 give X between 1024 and 4096.
                MemorialPositions[i] = new Vector3(
                    (((float)GameRandom.NextDouble() * 0.6f) + 0.2f) * terrain.TerrainWidth * terrain.flatScale,
                    0,
                    (((float)GameRandom.NextDouble() * 0.6f) + 0.2f) * terrain.TerrainWidth * terrain.flatScale);
                // The height is sampled only after X and Z are set, so the model rests on the
                // ground at that spot.
                MemorialPositions[i].Y = terrain.getHeight(MemorialPositions[i].X, MemorialPositions[i].Z);
            }
        }

        internal void LoadContent(ContentManager Content)
        {
            memorialMesh = Content.Load<Microsoft.Xna.Framework.Graphics.Model>(@"Terrain\memorial");
        }

        public void Draw(GameCamera cCamera, Vector3 sunlightVector, Vector3 fogColour)
        {
            for (int i = 0; i < numberOfMemorials; i++)
            {
                foreach (ModelMesh mesh in memorialMesh.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Scaling and the quarter turn about X happen before the translation, so
                        // both act around the model's own origin.
                        effect.World = Matrix.CreateScale(0.5f) * Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateTranslation(MemorialPositions[i]);
                        effect.View = cCamera.ViewMatrix;
                        effect.Projection = cCamera.ProjectionMatrix;

                        effect.FogEnabled = true;
                        effect.FogColor = fogColour;
                        // Fog begins at 62.5% of the far clip distance and is full at 90%, so
                        // memorials fade out before they are clipped.
                        effect.FogStart = cCamera.farClipPlane * 0.625f;
                        effect.FogEnd = cCamera.farClipPlane * 0.9f;

                        // Enables the default lights first so the ambient colour and the three
                        // light directions and colours set next are not replaced.
                        effect.EnableDefaultLighting();
                        effect.AmbientLightColor = Color.Black.ToVector3();
                        effect.DirectionalLight0.Direction = -sunlightVector;
                        effect.DirectionalLight1.Direction = sunlightVector;
                        effect.DirectionalLight2.Direction = Vector3.Down;
                        effect.DirectionalLight0.DiffuseColor = Color.White.ToVector3();
                        effect.DirectionalLight1.DiffuseColor = Color.LightSteelBlue.ToVector3() * 0.4f;
                        effect.DirectionalLight2.DiffuseColor = Color.Gray.ToVector3();
                    }

                    mesh.Draw();
                }
            }
        }
    }
}
