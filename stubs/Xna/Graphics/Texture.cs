// Stand-in for XNA 3.1 (Texture, Texture2D, RenderTarget2D, ResolveTexture2D): written from the game's calls; each keeps its size and a CPU pixel array (level 0 only) that SetData/GetData copy byte for byte; nothing draws into them.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Largest side a texture or render target may have; larger ones throw, as on a device
        /// (WaterPlane falls back to a smaller reflection target on that exception).
        /// </summary>
        internal const int MaxSize = 4096;

        internal readonly byte[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            if (width < 1 || height < 1 || width > MaxSize || height > MaxSize)
                throw new ArgumentOutOfRangeException("width", "A texture side must be 1.." + MaxSize + " pixels, not " + width + "x" + height + ".");
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
            pixels = new byte[width * height * BytesPerTexel(format)];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public SurfaceFormat Format { get; private set; }

        internal static int BytesPerTexel(SurfaceFormat format)
        {
            switch (format)
            {
                case SurfaceFormat.Bgr565: return 2;
                case SurfaceFormat.Vector4: return 16;
                default: return 4;
            }
        }

        /// <summary>
        /// Copies the elements in as raw bytes when they fill the texture exactly (Color, Rg32...);
        /// Colors given to a format of another texel size are converted texel by texel.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
            if (data.Length * Marshal.SizeOf(typeof(T)) == pixels.Length)
                ElementBytes.ToBytes(data, pixels);
            else if (typeof(T) == typeof(Color) && data.Length == Width * Height)
            {
                Color[] colors = (Color[])(object)data;
                for (int i = 0; i < colors.Length; i++)
                    EncodeTexel(colors[i], i);
            }
            else
                throw new ArgumentException("The data does not match the size of a " + Width + "x" + Height + " " + Format + " texture.");
        }

        /// <summary>
        /// The inverse of SetData: raw bytes when the sizes match, else texels converted to Color
        /// (for example a Bgr565 render target read back as Color, with A = 255).
        /// </summary>
        public void GetData<T>(T[] data) where T : struct
        {
            if (data.Length * Marshal.SizeOf(typeof(T)) == pixels.Length)
                ElementBytes.FromBytes(pixels, data);
            else if (typeof(T) == typeof(Color) && data.Length == Width * Height)
            {
                Color[] colors = (Color[])(object)data;
                for (int i = 0; i < colors.Length; i++)
                    colors[i] = DecodeTexel(i);
            }
            else
                throw new ArgumentException("The data does not match the size of a " + Width + "x" + Height + " " + Format + " texture.");
        }

        private Color DecodeTexel(int i)
        {
            if (Format == SurfaceFormat.Bgr565)
            {
                int v = pixels[i * 2] | (pixels[i * 2 + 1] << 8);
                return new Color((byte)(((v >> 11) & 31) * 255 / 31), (byte)(((v >> 5) & 63) * 255 / 63), (byte)((v & 31) * 255 / 31), (byte)255);
            }
            // Vector4: four floats R, G, B, A.
            return new Color(new Vector4(BitConverter.ToSingle(pixels, i * 16), BitConverter.ToSingle(pixels, i * 16 + 4),
                                         BitConverter.ToSingle(pixels, i * 16 + 8), BitConverter.ToSingle(pixels, i * 16 + 12)));
        }

        private void EncodeTexel(Color c, int i)
        {
            if (Format == SurfaceFormat.Bgr565)
            {
                int v = ((c.R * 31 + 127) / 255 << 11) | ((c.G * 63 + 127) / 255 << 5) | ((c.B * 31 + 127) / 255);
                pixels[i * 2] = (byte)v;
                pixels[i * 2 + 1] = (byte)(v >> 8);
                return;
            }
            Vector4 v4 = c.ToVector4();
            Buffer.BlockCopy(new[] { v4.X, v4.Y, v4.Z, v4.W }, 0, pixels, i * 16, 16);
        }

        /// <summary>
        /// Only one level is kept, so there are no mip levels to make.
        /// </summary>
        public void GenerateMipMaps(TextureFilter filterType)
        {
        }

        /// <summary>
        /// Reads an image file into a Color texture.
        /// </summary>
        public static Texture2D FromFile(GraphicsDevice graphicsDevice, string filename)
        {
            using (FileStream stream = File.OpenRead(filename))
            using (Bitmap bitmap = new Bitmap(stream))
            {
                Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height, 1, TextureUsage.None, SurfaceFormat.Color);
                Color[] data = new Color[bitmap.Width * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        System.Drawing.Color p = bitmap.GetPixel(x, y);
                        data[x + y * bitmap.Width] = new Color(p.R, p.G, p.B, p.A);
                    }
                texture.SetData(data);
                return texture;
            }
        }

        /// <summary>
        /// Writes the pixels to an image file.
        /// </summary>
        public void Save(string filename, ImageFileFormat format)
        {
            Color[] data = new Color[Width * Height];
            GetData(data);
            using (Bitmap bitmap = new Bitmap(Width, Height))
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        Color c = data[x + y * Width];
                        bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
                    }
                using (FileStream stream = File.Create(filename))
                    bitmap.Save(stream, format == ImageFileFormat.Png ? ImageFormat.Png : ImageFormat.Jpeg);
            }
        }
    }

    /// <summary>
    /// Target of GraphicsDevice.ResolveBackBuffer.
    /// </summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format)
        {
        }
    }

    public abstract class RenderTarget : GraphicsResource
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public SurfaceFormat Format { get; protected set; }

        /// <summary>
        /// Never raised, so handlers are not kept: the stand-in's surfaces are never lost.
        /// </summary>
        public event EventHandler ContentLost { add { } remove { } }
    }

    /// <summary>
    /// Not a texture itself: GetTexture hands out the texture that holds its pixels, blank until
    /// something sets them.
    /// </summary>
    public class RenderTarget2D : RenderTarget
    {
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format);
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }
    }

    /// <summary>
    /// Byte-level copies between arrays of structs and byte arrays.
    /// </summary>
    internal static class ElementBytes
    {
        internal static void ToBytes<T>(T[] source, byte[] destination) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(source, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), destination, 0, source.Length * Marshal.SizeOf(typeof(T)));
            }
            finally
            {
                handle.Free();
            }
        }

        internal static void FromBytes<T>(byte[] source, T[] destination) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(destination, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(source, 0, handle.AddrOfPinnedObject(), destination.Length * Marshal.SizeOf(typeof(T)));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
