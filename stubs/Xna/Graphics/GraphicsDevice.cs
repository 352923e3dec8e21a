// Stand-in for XNA 3.1 (GraphicsDevice and its state objects): written from the game's calls; a renderer that draws nothing, keeping the back buffer size, the viewport and the states.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    /// <summary>
    /// Base of everything made on a device.
    /// </summary>
    public abstract class GraphicsResource
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }
    }

    public class GraphicsDevice
    {
        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            PresentationParameters = new PresentationParameters();
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            GraphicsDeviceCapabilities = new GraphicsDeviceCapabilities();
            Resize(backBufferWidth, backBufferHeight);
        }

        /// <summary>
        /// Sets the back buffer size; the viewport covers the whole new back buffer.
        /// </summary>
        internal void Resize(int backBufferWidth, int backBufferHeight)
        {
            PresentationParameters.BackBufferWidth = backBufferWidth;
            PresentationParameters.BackBufferHeight = backBufferHeight;
            Viewport = new Viewport(0, 0, backBufferWidth, backBufferHeight);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; private set; }
        public GraphicsDeviceCapabilities GraphicsDeviceCapabilities { get; private set; }

        public GraphicsDeviceStatus GraphicsDeviceStatus { get { return GraphicsDeviceStatus.Normal; } }

        /// <summary>
        /// Binds a target (null binds the back buffer again); the viewport follows the bound surface.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            if (renderTarget == null)
                Viewport = new Viewport(0, 0, PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight);
            else
                Viewport = new Viewport(0, 0, renderTarget.Width, renderTarget.Height);
        }

        /// <summary>
        /// Nothing is drawn, so the back buffer is blank and the copy reads back zeros.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
            Array.Clear(resolveTarget.pixels, 0, resolveTarget.pixels.Length);
        }

        // Clears and draws draw nothing: no pixel of a target changes.
        public void Clear(Color color)
        {
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void Clear(ClearOptions options, Vector4 color, float depth, int stencil)
        {
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
    }

    /// <summary>
    /// The device reports shader model 3.
    /// </summary>
    public class GraphicsDeviceCapabilities
    {
        public ShaderProfile MaxPixelShaderProfile { get { return ShaderProfile.PS_3_0; } }
        public ShaderProfile MaxVertexShaderProfile { get { return ShaderProfile.VS_3_0; } }
        public Version PixelShaderVersion { get { return new Version(3, 0); } }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend AlphaSourceBlend { get; set; }
        public Blend AlphaDestinationBlend { get; set; }
        public bool SeparateAlphaBlendEnabled { get; set; }
        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public float PointSizeMax { get; set; }
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream[] streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };

        public VertexStream this[int index] { get { return streams[index]; } }
    }

    public class VertexStream
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vertexBuffer;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public struct Viewport
    {
        public Viewport(int x, int y, int width, int height)
            : this()
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            MinDepth = 0f;
            MaxDepth = 1f;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }

        /// <summary>
        /// World-space point to screen pixels (Z is the depth between MinDepth and MaxDepth).
        /// </summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 clip = TransformCoordinate(source, world * view * projection);
            return new Vector3((clip.X + 1f) * 0.5f * Width + X,
                               (1f - clip.Y) * 0.5f * Height + Y,
                               clip.Z * (MaxDepth - MinDepth) + MinDepth);
        }

        /// <summary>
        /// Screen pixels and depth back to a world-space point; the inverse of Project.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 clip = new Vector3((source.X - X) / Width * 2f - 1f,
                                       1f - (source.Y - Y) / Height * 2f,
                                       (source.Z - MinDepth) / (MaxDepth - MinDepth));
            return TransformCoordinate(clip, Matrix.Invert(world * view * projection));
        }

        // Row vector (x, y, z, 1) times m, divided by the resulting w.
        private static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Vector3((v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41) / w,
                               (v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42) / w,
                               (v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43) / w);
        }
    }
}
