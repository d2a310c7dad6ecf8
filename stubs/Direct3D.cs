/*
 * Stand-in for Managed DirectX's Direct3D (Microsoft.DirectX.Direct3D): the device, textures,
 * effects, fonts and states keep what is set on them and draw nothing. Font measures its text with
 * System.Drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.DirectX;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1 }
    [Flags] public enum CreateFlags { PureDevice = 0x10, SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }
    public enum Format { A8R8G8B8 = 21 }
    public enum DepthFormat { D16 = 80 }
    public enum SwapEffect { Discard = 1 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum Cull { None = 1 }
    public enum PrimitiveType { LineList = 2, TriangleList = 4 }
    public enum LightType { Point = 1 }
    public enum ColorSource { Color1 = 1 }
    public enum TextureFilter { None = 0 }
    [Flags] public enum DrawTextFormat { None = 0, Left = 0, WordBreak = 0x10 }
    [Flags] public enum LockFlags { None = 0, ReadOnly = 0x10 }
    [Flags] public enum Usage { None = 0, RenderTarget = 1 }
    public enum Pool { Default = 0, Managed = 1 }
    [Flags] public enum ShaderFlags { None = 0 }
    [Flags] public enum VertexFormats { Position = 0x2, Transformed = 0x4, Normal = 0x10, Diffuse = 0x40, Texture1 = 0x100 }

    public class InvalidCallException : Exception
    {
        public InvalidCallException(string message) : base(message) { }
    }

    public class Resource : IDisposable
    {
        public Resource(IntPtr pointer) { }
        public virtual void Dispose() { }
    }

    public class PresentParameters
    {
        public bool Windowed, EnableAutoDepthStencil;
        public int BackBufferWidth, BackBufferHeight, BackBufferCount;
        public SwapEffect SwapEffect;
        public DepthFormat AutoDepthStencilFormat;
        public Format BackBufferFormat;
    }

    public struct DeviceCaps
    {
        public bool SupportsHardwareTransformAndLight { get { return false; } }
        public bool SupportsPureDevice { get { return false; } }
    }
    public struct Caps
    {
        public DeviceCaps DeviceCaps { get { return new DeviceCaps(); } }
    }
    public static class Manager
    {
        /// <summary>
        /// Whatever the adapter, the caps report neither hardware transform and lighting nor a pure
        /// device, where the real caps describe the card.
        /// </summary>
        public static Caps GetDeviceCaps(int adapter, DeviceType deviceType) { return new Caps(); }
    }

    public class Transforms
    {
        public Matrix World, View, Projection;
    }
    public class RenderStateManager
    {
        public Cull CullMode;
        public bool SpecularEnable, Lighting;
        public ColorSource SpecularMaterialSource;
    }
    public class SamplerStateManager
    {
        public TextureFilter MipFilter;
    }
    public class Light
    {
        public LightType Type;
        public Vector3 Position;
        public Color Diffuse, Specular;
        public float Attenuation0, Range;
        public bool Enabled;
    }
    /// <summary>Indexed by stage or light number; an entry is made when first asked for.</summary>
    public class StateList<T> where T : new()
    {
        readonly Dictionary<int, T> items = new Dictionary<int, T>();
        public T this[int index]
        {
            get
            {
                if (!items.ContainsKey(index))
                    items[index] = new T();
                return items[index];
            }
        }
    }

    public struct Material
    {
        public Color Diffuse, Specular, Emissive;
        public float SpecularSharpness;
    }
    public struct ExtendedMaterial
    {
        public Material Material3D;
        public string TextureFilename;
    }

    public class Surface
    {
    }

    public class Device : IDisposable
    {
        public readonly Control RenderWindow;
        public readonly PresentParameters PresentationParameters;
        public Transforms Transform = new Transforms();
        public RenderStateManager RenderState = new RenderStateManager();
        public StateList<SamplerStateManager> SamplerState = new StateList<SamplerStateManager>();
        public StateList<Light> Lights = new StateList<Light>();
        public Material Material;
        public VertexFormats VertexFormat;
        public Texture[] Textures = new Texture[8];
        Surface renderTarget = new Surface();
        /// <summary>
        /// Nothing here raises this event; the real device raises it after a reset.
        /// </summary>
        public event EventHandler DeviceReset;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
        {
            RenderWindow = renderWindow;
            PresentationParameters = presentationParameters;
        }
        public Surface GetRenderTarget(int index) { return renderTarget; }
        public void SetRenderTarget(int index, Surface target) { renderTarget = target; }
        public void SetTexture(int stage, Texture texture) { Textures[stage] = texture; }
        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
        public void Clear(ClearFlags flags, int color, float zdepth, int stencil) { }
        public void BeginScene() { }
        public void EndScene() { }
        public void Present() { }
        public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) { }
        public void DrawIndexedUserPrimitives(PrimitiveType primitiveType, int minVertexIndex, int numVertexIndices, int primitiveCount,
            object indexData, bool sixteenBitIndices, object vertexStreamZeroData) { }
        public void Dispose() { }
    }

    public struct SurfaceDescription
    {
        public int Width, Height;
    }

    public class Texture : IDisposable
    {
        readonly int[,] texels;
        readonly Surface surface = new Surface();

        public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
        {
            texels = new int[width, height];
        }
        public Texture(Device device, Bitmap image, Usage usage, Pool pool)
        {
            texels = new int[image.Width, image.Height];
            for (int x = 0; x < image.Width; x++)
                for (int y = 0; y < image.Height; y++)
                    texels[x, y] = image.GetPixel(x, y).ToArgb();
        }
        public SurfaceDescription GetLevelDescription(int level)
        {
            return new SurfaceDescription { Width = texels.GetLength(0), Height = texels.GetLength(1) };
        }
        public Surface GetSurfaceLevel(int level) { return surface; }
        /// <summary>Hands out the texels themselves, so what is written stays in the texture.</summary>
        public Array LockRectangle(Type typeLock, int level, LockFlags flags, params int[] ranks) { return texels; }
        public void UnlockRectangle(int level) { }
        public void Dispose() { }
    }

    public static class TextureLoader
    {
        /// <summary>
        /// Only formats that System.Drawing.Bitmap opens can load here, so a .dds or .tga file
        /// throws, though the real loader reads both.
        /// </summary>
        public static Texture FromFile(Device device, string srcFile)
        {
            using (Bitmap image = new Bitmap(srcFile))
                return new Texture(device, image, Usage.None, Pool.Managed);
        }
    }

    /// <summary>Keeps the values set on it; Begin counts the passes that the source declares.</summary>
    public class Effect : IDisposable
    {
        readonly int passes;
        public readonly Dictionary<string, Matrix> Values = new Dictionary<string, Matrix>();
        Effect(string source) { passes = Regex.Matches(source, @"\bpass\b").Count; }

        public static Effect FromString(Device device, string sourceData, object includeFile, string skipConstants, ShaderFlags flags, object pool)
        {
            // Only empty source throws here; the real call compiles the effect and fails on
            // compile errors.
            if (string.IsNullOrEmpty(sourceData))
                throw new InvalidCallException("The effect has no source");
            return new Effect(sourceData);
        }
        public void SetValue(string parameter, Matrix value) { Values[parameter] = value; }
        /// <summary>
        /// Every whole word pass in the source counts, in all techniques and comments alike, where
        /// the real Begin gives the passes of the current technique.
        /// </summary>
        public int Begin(int flags) { return passes; }
        public void BeginPass(int pass) { }
        public void EndPass() { }
        public void End() { }
        public void Dispose() { }
    }

    public class Sprite
    {
    }

    public class Font : IDisposable
    {
        readonly System.Drawing.Font font;
        public Font(Device device, System.Drawing.Font font) { this.font = font; }

        /// <summary>
        /// The format is ignored and GDI+ measures with its own padding, so sizes can differ from
        /// the real font's.
        /// </summary>
        public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, int color)
        {
            using (Bitmap image = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                SizeF size = graphics.MeasureString(text, font);
                return new Rectangle(0, 0, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }
        public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, Color color)
        {
            return MeasureString(sprite, text, format, color.ToArgb());
        }
        /// <summary>
        /// Gives the rectangle's height whatever the text, where the real call gives the height of
        /// the text it drew.
        /// </summary>
        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color) { return rect.Height; }
        /// <summary>
        /// Always gives 0, where the real call gives the height of the drawn text.
        /// </summary>
        public int DrawText(Sprite sprite, string text, int x, int y, Color color) { return 0; }
        public void Dispose() { font.Dispose(); }
    }

    public static class CustomVertex
    {
        public struct PositionColored
        {
            public float X, Y, Z;
            public int Color;
            public PositionColored(float x, float y, float z, int color) { X = x; Y = y; Z = z; Color = color; }
        }
        public struct PositionNormalTextured
        {
            public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;
            public Vector3 Position { get { return new Vector3(X, Y, Z); } }
        }
        public struct TransformedTextured
        {
            public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Texture1;
            public float X, Y, Z, Rhw, Tu, Tv;
            public TransformedTextured(float x, float y, float z, float rhw, float u, float v) { X = x; Y = y; Z = z; Rhw = rhw; Tu = u; Tv = v; }
        }
        public struct TransformedColoredTextured
        {
            public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;
            public float X, Y, Z, Rhw;
            public int Color;
            public float Tu, Tv;
            public TransformedColoredTextured(float x, float y, float z, float rhw, int color, float u, float v) { X = x; Y = y; Z = z; Rhw = rhw; Color = color; Tu = u; Tv = v; }
        }
    }
}
