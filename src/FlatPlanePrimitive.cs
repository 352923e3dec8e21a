/*
 * Builds a flat, textured horizontal plane as one vertex buffer and draws it through a shader
 * effect, either as a two-stage ground render or with a technique the caller names. Initialise
 * must run before either draw method, because it creates the vertex buffer and declaration and
 * stores the effect and texture that both of them read. It fills a 24-vertex triangle list
 * covering four quads that meet at the origin, all at the height planeYLocation. DrawGround draws
 * the buffer once opaque and once with a colour-multiplying blend, then resets render states; Draw
 * applies worldMatrix, the stored texture and a time value instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpeciesALRE
{
    class FlatPlanePrimitive
    {
        /// <summary>
        /// The draw methods derive the vertex count from this buffer's byte size, so assigning a
        /// buffer of another length changes how many triangles are drawn.
        /// </summary>
        public VertexBuffer vertexBuffer;
        VertexDeclaration vertexDeclaration;

        Effect effect;
        /// <summary>
        /// Initialise overwrites this with its argument, so the default 12000 only matters if it is
        /// read before Initialise runs.
        /// </summary>
        public float planeYLocation = 12000;
        public Effect Effect { get { return effect; } set { effect = value; } }
        /// <summary>
        /// Half-extent along X: the plane runs from -planeWidth to +planeWidth, 200000 units by
        /// default. It is read only in Initialise, so changing it later does not resize the plane.
        /// </summary>
        public float planeWidth = 100000;
        /// <summary>
        /// Half-extent along Z, running from -planeLength to +planeLength; like planeWidth it only
        /// takes effect at the next Initialise.
        /// </summary>
        public float planeLength = 100000;
        Texture2D staticTexture;

        /// <summary>
        /// Only Draw uses this matrix; DrawGround always draws with the identity world matrix.
        /// </summary>
        public Matrix worldMatrix = Matrix.Identity;

        public void Initialise(GraphicsDevice device, Effect effect, Texture2D staticTexture, float planeYLocation)
        {
            this.planeYLocation = planeYLocation;
            // 24 vertices = 4 quads x 2 triangles x 3 vertices, drawn as a triangle list.
            VertexPositionTexture[] vertexPositionTexture = new VertexPositionTexture[24];

            //Level colour plane
            vertexPositionTexture[0] = new VertexPositionTexture(new Vector3(0, planeYLocation, 0), new Vector2(0, 0));
            // Index 2 is written before index 1, so in buffer order the first triangle runs (0,0)
            // -> (0,-L) -> (w,-L). The buffer order, not the order of these lines, sets the
            // winding that back-face culling sees.
            vertexPositionTexture[2] = new VertexPositionTexture(new Vector3(planeWidth, planeYLocation, -planeLength), new Vector2(1, -1));
            vertexPositionTexture[1] = new VertexPositionTexture(new Vector3(0, planeYLocation, -planeLength), new Vector2(0, -1));
            vertexPositionTexture[3] = new VertexPositionTexture(new Vector3(0, planeYLocation, 0), new Vector2(0, 0));
            vertexPositionTexture[5] = new VertexPositionTexture(new Vector3(planeWidth, planeYLocation, 0), new Vector2(1, 0));
            vertexPositionTexture[4] = new VertexPositionTexture(new Vector3(planeWidth, planeYLocation, -planeLength), new Vector2(1, -1));
            vertexPositionTexture[6] = new VertexPositionTexture(new Vector3(0, planeYLocation, planeLength), new Vector2(0, 1));
            vertexPositionTexture[8] = new VertexPositionTexture(new Vector3(planeWidth, planeYLocation, 0), new Vector2(1, 0));
            vertexPositionTexture[7] = new VertexPositionTexture(new Vector3(0, planeYLocation, 0), new Vector2(0, 0));
            vertexPositionTexture[9] = new VertexPositionTexture(new Vector3(0, planeYLocation, planeLength), new Vector2(0, 1));
            vertexPositionTexture[11] = new VertexPositionTexture(new Vector3(planeWidth, planeYLocation, planeLength), new Vector2(1, 1));
            vertexPositionTexture[10] = new VertexPositionTexture(new Vector3(planeWidth, planeYLocation, 0), new Vector2(1, 0));

            // Vertices 12-23 mirror the first twelve to negative X. Each texture coordinate equals
            // the position divided by the half-extent (for example x = -planeWidth gives U = -1),
            // so coordinates run from -1 to 1 across the whole plane.
            vertexPositionTexture[12] = new VertexPositionTexture(new Vector3(-planeWidth, planeYLocation, 0), new Vector2(-1, 0));
            vertexPositionTexture[14] = new VertexPositionTexture(new Vector3(0, planeYLocation, -planeLength), new Vector2(0, -1));
            vertexPositionTexture[13] = new VertexPositionTexture(new Vector3(-planeWidth, planeYLocation, -planeLength), new Vector2(-1, -1));
            vertexPositionTexture[15] = new VertexPositionTexture(new Vector3(-planeWidth, planeYLocation, 0), new Vector2(-1, 0));
            vertexPositionTexture[17] = new VertexPositionTexture(new Vector3(0, planeYLocation, 0), new Vector2(0, 0));
            vertexPositionTexture[16] = new VertexPositionTexture(new Vector3(0, planeYLocation, -planeLength), new Vector2(0, -1));
            vertexPositionTexture[18] = new VertexPositionTexture(new Vector3(-planeWidth, planeYLocation, planeLength), new Vector2(-1, 1));
            vertexPositionTexture[20] = new VertexPositionTexture(new Vector3(0, planeYLocation, 0), new Vector2(0, 0));
            vertexPositionTexture[19] = new VertexPositionTexture(new Vector3(-planeWidth, planeYLocation, 0), new Vector2(-1, 0));
            vertexPositionTexture[21] = new VertexPositionTexture(new Vector3(-planeWidth, planeYLocation, planeLength), new Vector2(-1, 1));
            vertexPositionTexture[23] = new VertexPositionTexture(new Vector3(0, planeYLocation, planeLength), new Vector2(0, 1));
            vertexPositionTexture[22] = new VertexPositionTexture(new Vector3(0, planeYLocation, 0), new Vector2(0, 0));

            // 24 vertices x 20 bytes per VertexPositionTexture = 480 bytes. The buffer is
            // WriteOnly, so changing the plane means rebuilding it with Initialise.
            vertexBuffer = new VertexBuffer(device, vertexPositionTexture.Length * VertexPositionTexture.SizeInBytes, BufferUsage.WriteOnly);
            vertexBuffer.SetData(vertexPositionTexture);

            vertexDeclaration = new VertexDeclaration(device, VertexPositionTexture.VertexElements);

            // Only Draw binds this texture; DrawGround sets no xTexture.
            this.staticTexture = staticTexture;
            this.effect = effect;
        }

        /// <summary>
        /// Draws the plane twice with the effect's FirstDrawTechnique and LastDrawTechnique. It
        /// sets no xTexture or xTime, so those passes see whatever values the effect already holds.
        /// </summary>
        public void DrawGround(GraphicsDevice device, CameraMatrices camera)
        {
            // The first pass writes the plane opaquely, giving the second pass a destination
            // colour to blend against.
            device.RenderState.AlphaBlendEnable = false;
            effect.CurrentTechnique = effect.Techniques["FirstDrawTechnique"];


            effect.Parameters["World"].SetValue(Matrix.Identity);
            effect.Parameters["View"].SetValue(camera.viewMatrix);
            effect.Parameters["Projection"].SetValue(camera.projectionMatrix);
            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionTexture.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;
                // vertexCount is 24 here; a triangle list of 24
                // vertices gives 24 / 3 = 8 primitives.
                int vertexCount = vertexBuffer.SizeInBytes / VertexPositionTexture.SizeInBytes;
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, vertexCount / 3);
                pass.End();
            }
            effect.End();

            // With DestinationColor and SourceColor factors and Add, the result is src*dst +
            // dst*src = 2*src*dst. For example, a source of 0.5 over a destination of 0.6 gives
            // 0.6, so mid-grey leaves the first pass unchanged, brighter values lighten it and
            // darker values darken it.
            device.RenderState.AlphaBlendEnable = true;

            device.RenderState.SourceBlend = Blend.DestinationColor;
            device.RenderState.DestinationBlend = Blend.SourceColor;
            device.RenderState.BlendFunction = BlendFunction.Add;

            // Alpha is blended separately as srcA*srcA + dstA*(1-srcA), so the colour rule above
            // does not apply to alpha.
            device.RenderState.AlphaSourceBlend = Blend.SourceAlpha;
            device.RenderState.AlphaDestinationBlend = Blend.InverseSourceAlpha;
            device.RenderState.SeparateAlphaBlendEnabled = true;

            // World, View and Projection are not set again; this technique reuses the values set
            // before the first pass, since effect parameters keep their values.
            effect.CurrentTechnique = effect.Techniques["LastDrawTechnique"];

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionTexture.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;
                int vertexCount = vertexBuffer.SizeInBytes / VertexPositionTexture.SizeInBytes;
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, vertexCount / 3);
                pass.End();
            }
            effect.End();

            // Leaves depth test and depth writes on for the draws that follow, whatever state this
            // method was entered with.
            device.RenderState.DepthBufferEnable = true;
            device.RenderState.DepthBufferWriteEnable = true;

            // Turns blending back off so later draws are not multiplied into the ground.
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.SeparateAlphaBlendEnabled = false;
            device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.Zero;
            device.RenderState.BlendFunction = BlendFunction.Add;

            // These factors are what a later draw gets if it re-enables alpha blending without
            // setting its own.
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
        }

        /// <summary>
        /// The technique name must exist in the effect, and the effect must define World, View,
        /// Projection, xTexture and xTime. Unlike DrawGround, it changes no render states, so the
        /// caller's blend and depth settings apply.
        /// </summary>
        public void Draw(GraphicsDevice device, CameraMatrices camera, float time, string technique)
        {
            effect.CurrentTechnique = effect.Techniques[technique];

            effect.Parameters["World"].SetValue(worldMatrix);
            effect.Parameters["View"].SetValue(camera.viewMatrix);
            effect.Parameters["Projection"].SetValue(camera.projectionMatrix);
            effect.Parameters["xTexture"].SetValue(staticTexture);

            effect.Parameters["xTime"].SetValue(time);

            effect.Begin();

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // The buffer and declaration are bound inside each pass, before DrawPrimitives
                // reads them.
                device.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionTexture.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;
                int vertexCount = vertexBuffer.SizeInBytes / VertexPositionTexture.SizeInBytes;
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, vertexCount / 3);
                pass.End();
            }
            effect.End();
        }
    }
}
