/*
 * Stand-in for Managed DirectX (Microsoft.DirectX): vectors and matrices with Direct3D's
 * conventions, row vectors multiplied as v × M in a left-handed space. System.Numerics does the
 * arithmetic; its Matrix4x4 has the same layout and the same rotation conventions.
 */
using System;
using System.Numerics;

namespace Microsoft.DirectX
{
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        /// <summary>Transforms this point by the matrix and divides by the resulting w.</summary>
        public void TransformCoordinate(Matrix m)
        {
            System.Numerics.Vector4 v = System.Numerics.Vector4.Transform(new System.Numerics.Vector4(X, Y, Z, 1), m.ToNumerics());
            X = v.X / v.W; Y = v.Y / v.W; Z = v.Z / v.W;
        }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        internal Matrix4x4 ToNumerics()
        {
            return new Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }
        static Matrix From(Matrix4x4 m)
        {
            return new Matrix { M11 = m.M11, M12 = m.M12, M13 = m.M13, M14 = m.M14, M21 = m.M21, M22 = m.M22, M23 = m.M23, M24 = m.M24,
                                M31 = m.M31, M32 = m.M32, M33 = m.M33, M34 = m.M34, M41 = m.M41, M42 = m.M42, M43 = m.M43, M44 = m.M44 };
        }

        public static Matrix Identity { get { return From(Matrix4x4.Identity); } }
        public static Matrix Zero { get { return new Matrix(); } }
        public static Matrix operator *(Matrix a, Matrix b) { return From(a.ToNumerics() * b.ToNumerics()); }
        public static Matrix Translation(float x, float y, float z) { return From(Matrix4x4.CreateTranslation(x, y, z)); }
        public static Matrix Scaling(float x, float y, float z) { return From(Matrix4x4.CreateScale(x, y, z)); }
        public static Matrix RotationX(float angle) { return From(Matrix4x4.CreateRotationX(angle)); }
        public static Matrix RotationY(float angle) { return From(Matrix4x4.CreateRotationY(angle)); }
        public static Matrix RotationZ(float angle) { return From(Matrix4x4.CreateRotationZ(angle)); }

        public static Matrix Invert(Matrix m)
        {
            Matrix4x4 result;
            Matrix4x4.Invert(m.ToNumerics(), out result);
            return From(result);
        }

        public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            System.Numerics.Vector3 e = new System.Numerics.Vector3(eye.X, eye.Y, eye.Z);
            System.Numerics.Vector3 z = System.Numerics.Vector3.Normalize(new System.Numerics.Vector3(at.X, at.Y, at.Z) - e);
            System.Numerics.Vector3 x = System.Numerics.Vector3.Normalize(System.Numerics.Vector3.Cross(new System.Numerics.Vector3(up.X, up.Y, up.Z), z));
            System.Numerics.Vector3 y = System.Numerics.Vector3.Cross(z, x);
            return From(new Matrix4x4(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -System.Numerics.Vector3.Dot(x, e), -System.Numerics.Vector3.Dot(y, e), -System.Numerics.Vector3.Dot(z, e), 1));
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znear, float zfar)
        {
            float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
            return new Matrix { M11 = yScale / aspectRatio, M22 = yScale, M33 = zfar / (zfar - znear), M34 = 1, M43 = -znear * zfar / (zfar - znear) };
        }
    }

    /// <summary>Locked buffer data; what only unreached code writes goes nowhere.</summary>
    public class GraphicsStream
    {
        public long Position { get; set; }
        /// <summary>
        /// Write keeps nothing and leaves Position where it was, where the real stream writes into
        /// the locked data and advances.
        /// </summary>
        public void Write(object data) { }
    }
}
