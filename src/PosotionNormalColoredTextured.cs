/*
 * Defines the vertex layout a mesh is converted to when a per-vertex colour is added: position,
 * normal, a packed ARGB colour and one texture coordinate pair.
 */
using System.Runtime.InteropServices;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
namespace rubik
{
    /// <summary>
    /// Sequential layout keeps the fields in the same order as the flags in Format, which is the
    /// order Direct3D uses for this vertex format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PosotionNormalColoredTextured
    {
        public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Diffuse | VertexFormats.Texture1;

        public float X, Y, Z;
        public float Nx, Ny, Nz;
        public int Color;
        public float Tu, Tv;
        public PosotionNormalColoredTextured(Vector3 pos,Vector3 nor, int c, float u, float v)
            : this(pos.X,pos.Y, pos.Z,nor.X,nor.Y,nor.Z, c, u, v)
        {
        }
        public PosotionNormalColoredTextured(float xvalue, float yvalue, float zvalue, float nxvalue, float nyvalue, float nzvalue, int c, float u, float v)
        {
            X = xvalue;
            Y = yvalue;
            Z = zvalue;
            Nx = nxvalue;
            Ny = nyvalue;
            Nz = nzvalue;
            Color = c;
            Tu = u;
            Tv = v;

        }
        public Vector3 Normal
        {
            get { return new Vector3(Nx, Ny, Nz); }
            set { Nx = value.X; Ny = value.Y; Nz = value.Z; }
        }
        public Vector3 Position
        {
            get { return new Vector3(X, Y, Z); }
            set { X = value.X; Y = value.Y; Z = value.Z; }
        }
        /// <summary>
        /// Nine 4-byte fields give 36 bytes per vertex; sizeof on a struct needs an unsafe context.
        /// </summary>
        public static unsafe int StrideSize
        {
            get { return sizeof(PosotionNormalColoredTextured); }
        }
    }
}
