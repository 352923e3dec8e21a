/*
 * Tracks the water level and draws the water surface. Update eases the level toward a clamped
 * target and adds a small sine tide. CalculateWaterHeight turns the result into a ratio and a
 * height for a given terrain height. DrawRenderTarget_Reflection renders the sky into an
 * off-screen target, and Draw passes that texture, the computed heights and the terrain maps to
 * the water shader. LoadContent must run before any drawing. CalculateWaterHeight and the
 * reflection pass must come before Draw, because Draw reads their results.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpeciesALRE;  // Included to give shared methods.


namespace SpeciesALRE.World.Ecosystem
{
    public class WaterPlane
    {
        /// <summary>
        /// This public field is the current level and is not clamped. Only the target below is kept
        /// in range.
        /// </summary>
        public float modifiableWaterHeight = 0.2f;
        public float ModifiableWaterHeightTarget
        {
            get { return modifiableWaterHeightTarget; }
            // The setter keeps the target within 0.044 to 1. For example, 1.3 is stored as 1 and
            // 0.01 as 0.044.
            set
            {
                modifiableWaterHeightTarget = value;
                if (modifiableWaterHeightTarget > 1) modifiableWaterHeightTarget = 1;
                if (modifiableWaterHeightTarget < 0.044f) modifiableWaterHeightTarget = 0.044f;
            }
        }
        private float modifiableWaterHeightTarget = 0.2f;
        public float waterHeight = 0;
        public float waterHeightRatio = 0;
        float tideModifier = 0;
        FlatPlanePrimitive waterPlane = new FlatPlanePrimitive();
        private Texture2D waterNormalTexture;
        public RenderTarget2D waterReflectionTarget;

        public void LoadContent(GraphicsDevice GraphicsDevice, ContentManager Content)
        {
            // -------------------------------------WATER REFLECTIVITY SETUP--------------------------------------
                waterPlane.Initialise(GraphicsDevice,
                                      Content.Load<Effect>(@"Terrain\waterShader"),
                                      Content.Load<Texture2D>(@"Terrain\waterTexture"),
                                      0);
                waterNormalTexture = Content.Load<Texture2D>(@"Terrain\waterTexture - Copy_NRM");

                try
                {
                    // The first attempt uses half the back buffer size, so 1280x720 gives 640x360.
                    waterReflectionTarget = new RenderTarget2D(GraphicsDevice,
                        GraphicsDevice.PresentationParameters.BackBufferWidth / 2,
                        GraphicsDevice.PresentationParameters.BackBufferHeight / 2, 0, SurfaceFormat.Color);
                }
                catch   // If the target is set too large, then look for the maximum allowable size and allocate that instead.
                {
                    // The fallback starts at 256x512 and doubles each side until it reaches a
                    // quarter of the back buffer. For 1280x720 the quarter is 320x180, so the
                    // width goes to 512 and the height stays 512.
                    int maxWidth = 256;
                    int maxHeight = 512;

                    while (maxWidth < GraphicsDevice.PresentationParameters.BackBufferWidth / 4)
                        maxWidth = maxWidth * 2;
                    while (maxHeight < GraphicsDevice.PresentationParameters.BackBufferHeight / 4)
                        maxHeight *= 2;

                    waterReflectionTarget = new RenderTarget2D(GraphicsDevice,
                        maxWidth,
                        maxHeight, 0, SurfaceFormat.Color);
                }
        }
        public void Update(float totalSimulationTime, float gameSpeedMultiplier)
        {
            // Each call closes 0.0005 times the game speed of the remaining gap. At speed 1, a
            // level of 0.2 with a target of 0.4 moves to 0.2001.
            modifiableWaterHeight = MathHelper.Lerp(modifiableWaterHeight, modifiableWaterHeightTarget, 0.0005f * gameSpeedMultiplier);
            // The tide swings between -0.01 and +0.01 and repeats every 2π/0.1, about 62.8 units
            // of simulation time.
            tideModifier = (float)Math.Sin(totalSimulationTime * 0.1f) * 0.01f;
        }
        public void CalculateWaterHeight(float terrainHeight, WaterType waterType)
        {
            if (waterType != WaterType.None)
            {
                // For example, a level of 0.2 and a tide of 0.005 give a ratio of 0.205. With
                // terrainHeight 1, the height is 0.205 × 255 = 52.275.
                waterHeightRatio = (modifiableWaterHeight + tideModifier);
                waterHeight = terrainHeight * waterHeightRatio * 255;
            }
            else
            {
                // Terrain with WaterType.None gets no water, so both values reset to zero.
                waterHeightRatio = 0;
                waterHeight = 0;
            }
        }
        public void DrawRenderTarget_Reflection(GraphicsDevice GraphicsDevice, SkyDome skyDome, CameraMatrices cameraMatrices, float totalSimulationTime)
        {
            // Clockwise faces are culled and depth writes are off only while the sky is drawn into
            // the reflection target. Setting target 0 back to null returns drawing to the back
            // buffer. The last two lines then restore counter-clockwise culling and depth writes
            // for the rest of the frame.
            GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            GraphicsDevice.SetRenderTarget(0, waterReflectionTarget);
                GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
                skyDome.DrawSky(GraphicsDevice, cameraMatrices, true, totalSimulationTime);
            GraphicsDevice.SetRenderTarget(0, null);
            GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        public void Draw(GraphicsDevice GraphicsDevice, Texture2D heightMap, Texture2D FertilityTemperatureMap, Texture2D iceTexture, Texture2D sulphurTexture, float absoluteTerrainWidth, GameCamera cCamera, float totalSimulationTime)
        {
            // Alpha blending is on only for the water draw and is switched off again afterwards.
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
                waterPlane.Effect.Parameters["heightTexture"].SetValue(heightMap);
                // GetTexture reads whatever the last reflection pass rendered, so an earlier
                // frame's sky is used if the pass was skipped.
                waterPlane.Effect.Parameters["reflectionTexture"].SetValue(waterReflectionTarget.GetTexture());
                waterPlane.Effect.Parameters["waterHeight"].SetValue(waterHeight);
                waterPlane.Effect.Parameters["waterHeightRatio"].SetValue(waterHeightRatio);
                waterPlane.Effect.Parameters["terrainTotalWidth"].SetValue(absoluteTerrainWidth);
                waterPlane.Effect.Parameters["cameraPosition"].SetValue(cCamera._position);
                waterPlane.Effect.Parameters["nTexture"].SetValue(waterNormalTexture);
                waterPlane.Effect.Parameters["fertTempTexture"].SetValue(FertilityTemperatureMap);
                waterPlane.Effect.Parameters["iceTexture"].SetValue(iceTexture);
                waterPlane.Effect.Parameters["sulphurTexture"].SetValue(sulphurTexture);

                // Technique2 is chosen only when the shader format is exactly "2.0". Any other
                // value uses Technique1.
                if (ProfileOptions.ShaderFormat == "2.0")
                    waterPlane.Draw(GraphicsDevice, cCamera.CameraMatrices, totalSimulationTime, "Technique2");
                else
                    waterPlane.Draw(GraphicsDevice, cCamera.CameraMatrices, totalSimulationTime, "Technique1");
              GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }
    }
}
