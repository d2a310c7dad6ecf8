using System;
using Microsoft.DirectX;

namespace rubik
{
    static class Helper
    {
        /// <summary>
        /// True when the point lies in one of the shape's triangles, taken three points at a time.
        /// </summary>
        public static bool Inside(Vector2[] shape, Vector2 point)
        {
            for (int i = 0; i + 2 < shape.Length; i += 3)
            {
                if (point < new Triangle(shape[i], shape[i + 1], shape[i + 2]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The shape's bounds: X the top (least Y), Y the right (greatest X), Z the bottom and W
        /// the left.
        /// </summary>
        public static Vector4 Measure(Vector2[] shape)
        {
            Vector4 bounds = new Vector4(shape[0].Y, shape[0].X, shape[0].Y, shape[0].X);
            foreach (Vector2 p in shape)
            {
                bounds.X = Math.Min(bounds.X, p.Y);
                bounds.Y = Math.Max(bounds.Y, p.X);
                bounds.Z = Math.Max(bounds.Z, p.Y);
                bounds.W = Math.Min(bounds.W, p.X);
            }
            return bounds;
        }
        /// <summary>
        /// True when b lies between a and c on both axes, give or take the tolerance; the callers
        /// pass three points of one line.
        /// </summary>
        public static bool Between(Vector2 a, Vector2 b, Vector2 c, float tolerance)
        {
            return b.X >= Math.Min(a.X, c.X) - tolerance && b.X <= Math.Max(a.X, c.X) + tolerance &&
                   b.Y >= Math.Min(a.Y, c.Y) - tolerance && b.Y <= Math.Max(a.Y, c.Y) + tolerance;
        }
        public static float Max(float a, float b, float c)
        {
            return Math.Max(a, Math.Max(b, c));
        }
        /// <summary>
        /// An opaque colour packed as ARGB.
        /// </summary>
        public static int Color(int r, int g, int b)
        {
            return System.Drawing.Color.FromArgb(r, g, b).ToArgb();
        }
        /// <summary>
        /// The colour that fraction of the way from one packed colour to the other.
        /// </summary>
        public static int ColorRangle(int from, int to, float fraction)
        {
            System.Drawing.Color a = System.Drawing.Color.FromArgb(from), b = System.Drawing.Color.FromArgb(to);
            return System.Drawing.Color.FromArgb((int)(a.A + (b.A - a.A) * fraction), (int)(a.R + (b.R - a.R) * fraction),
                (int)(a.G + (b.G - a.G) * fraction), (int)(a.B + (b.B - a.B) * fraction)).ToArgb();
        }
        /// <summary>
        /// The value squared, up to the limit.
        /// </summary>
        public static float SqUp(float value, float limit)
        {
            return Math.Min(value * value, limit);
        }
    }
}
