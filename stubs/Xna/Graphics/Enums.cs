// Stand-in for XNA 3.1 (Graphics enumerations): written from the game's calls; only the values the game names, plus those the stand-in's own vertex types need.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum GraphicsDeviceStatus { Normal, Lost, NotReset }

    public enum Blend { Zero, One, SourceColor, SourceAlpha, InverseSourceAlpha, DestinationColor }

    public enum BlendFunction { Add }

    public enum CompareFunction { Greater }

    public enum BufferUsage { None, WriteOnly, Points }

    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }

    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }

    /// <summary>
    /// Line types are left out, so TriangleList and TriangleStrip have other underlying numbers
    /// than XNA's; int casts differ.
    /// </summary>
    public enum PrimitiveType { PointList, TriangleList, TriangleStrip }

    public enum SurfaceFormat { Color, Bgr565, Rg32, Vector4 }

    public enum TextureUsage { None }

    public enum TextureFilter { Anisotropic }

    public enum ImageFileFormat { Jpg, Png }

    public enum ShaderProfile { PS_3_0, VS_3_0 }

    public enum SpriteBlendMode { None, AlphaBlend }

    public enum SpriteSortMode { Immediate }

    public enum SaveStateMode { None }

    public enum SpriteEffects { None }

    public enum VertexElementFormat { Vector2, Vector3, Vector4, Color }

    public enum VertexElementMethod { Default }

    public enum VertexElementUsage { Position, Normal, TextureCoordinate, Color }
}
