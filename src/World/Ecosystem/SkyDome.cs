using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Ecosystem
{
    /// <summary>
    /// The sky: a dome of vertex colours shading from the horizon colour up to the zenith colour
    /// of the chosen sky. It is drawn around the camera (the view's translation is dropped), so it
    /// never comes closer, and behind everything (no depth test or write). Its skirt reaches a
    /// little below the horizon so no gap shows under it. The water reflection draws it mirrored.
    /// </summary>
    public class SkyDome
    {
        /// <summary>
        /// Zenith and horizon colours of the skies a background setting can pick by its SkyIndex:
        /// 0 clear day, 1 dusk, 2 hazy (dust or smoke), 3 overcast.
        /// </summary>
        private static readonly Color[] zenithColours = { new Color(45, 95, 175), new Color(35, 30, 75), new Color(150, 95, 55), new Color(115, 125, 135) };
        private static readonly Color[] horizonColours = { new Color(175, 205, 235), new Color(190, 120, 110), new Color(225, 185, 130), new Color(190, 195, 200) };

        private const int rings = 8;
        private const int segments = 24;

        /// <summary>
        /// Lowest ring of the skirt, in radians below the horizon.
        /// </summary>
        private const float skirtDepth = 0.25f;

        /// <summary>
        /// Any size between the near and far clip planes works, since depth is ignored.
        /// </summary>
        private const float radius = 500f;

        private int skyIndex = 0;

        /// <summary>
        /// Which sky is shown (0 to 3, see the colour tables); setting it recolours the dome.
        /// </summary>
        public int SkyIndex
        {
            get { return skyIndex; }
            set
            {
                skyIndex = value;
                BuildDome();
            }
        }

        private VertexPositionColorTexture[] vertices;
        private BasicEffect effect;
        private VertexDeclaration vertexDeclaration;

        public SkyDome(GraphicsDevice device)
        {
            effect = new BasicEffect(device, null);
            effect.VertexColorEnabled = true;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);

            BuildDome();
        }

        /// <summary>
        /// Builds the dome as a triangle list, ring by ring from the skirt up to the top point.
        /// </summary>
        private void BuildDome()
        {
            Color zenith = zenithColours[skyIndex];
            Color horizon = horizonColours[skyIndex];

            vertices = new VertexPositionColorTexture[rings * segments * 6];
            int v = 0;

            for (int ring = 0; ring < rings; ring++)
            {
                float lowElevation = ElevationOfRing(ring);
                float highElevation = ElevationOfRing(ring + 1);

                for (int segment = 0; segment < segments; segment++)
                {
                    float leftAngle = MathHelper.TwoPi * segment / segments;
                    float rightAngle = MathHelper.TwoPi * (segment + 1) / segments;

                    VertexPositionColorTexture lowLeft = DomeVertex(lowElevation, leftAngle, zenith, horizon);
                    VertexPositionColorTexture lowRight = DomeVertex(lowElevation, rightAngle, zenith, horizon);
                    VertexPositionColorTexture highLeft = DomeVertex(highElevation, leftAngle, zenith, horizon);
                    VertexPositionColorTexture highRight = DomeVertex(highElevation, rightAngle, zenith, horizon);

                    vertices[v++] = lowLeft;
                    vertices[v++] = highLeft;
                    vertices[v++] = lowRight;

                    vertices[v++] = lowRight;
                    vertices[v++] = highLeft;
                    vertices[v++] = highRight;
                }
            }
        }

        private static float ElevationOfRing(int ring)
        {
            return -skirtDepth + (MathHelper.PiOver2 + skirtDepth) * ring / rings;
        }

        /// <summary>
        /// A point on the dome; its colour follows the sine of its elevation, so it stays the
        /// horizon colour all down the skirt and turns to the zenith colour overhead.
        /// </summary>
        private static VertexPositionColorTexture DomeVertex(float elevation, float angle, Color zenith, Color horizon)
        {
            float flat = (float)Math.Cos(elevation) * radius;
            Vector3 position = new Vector3(flat * (float)Math.Sin(angle), (float)Math.Sin(elevation) * radius, flat * (float)Math.Cos(angle));

            float height = MathHelper.Max((float)Math.Sin(elevation), 0f);

            VertexPositionColorTexture vertex = new VertexPositionColorTexture();
            vertex.Position = position;
            vertex.Color = Color.Lerp(horizon, zenith, height);
            vertex.TextureCoordinate = Vector2.Zero;
            return vertex;
        }

        /// <summary>
        /// Draws the sky behind everything else. With reflection set it is drawn upside down, as
        /// the water shows it. The sky does not change over time, so the time is not used.
        /// </summary>
        public void DrawSky(GraphicsDevice device, CameraMatrices cameraMatrices, bool reflection, float totalSimulationTime)
        {
            // Without its translation the view turns the dome with the camera but never moves it.
            Matrix view = cameraMatrices.viewMatrix;
            view.M41 = 0;
            view.M42 = 0;
            view.M43 = 0;

            effect.World = reflection ? Matrix.CreateScale(new Vector3(1, -1, 1)) : Matrix.Identity;
            effect.View = view;
            effect.Projection = cameraMatrices.projectionMatrix;

            // Mirroring flips the winding, so neither side is culled.
            device.RenderState.CullMode = CullMode.None;
            device.RenderState.DepthBufferEnable = false;
            device.RenderState.DepthBufferWriteEnable = false;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = vertexDeclaration;
                device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length / 3);
                pass.End();
            }
            effect.End();

            device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            device.RenderState.DepthBufferEnable = true;
            device.RenderState.DepthBufferWriteEnable = true;
        }
    }
}
