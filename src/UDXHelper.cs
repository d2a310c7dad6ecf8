/*
 * Projects 3D points through a matrix into pixel coordinates for a given viewport size and
 * measures their screen-space bounding box, returned as a BoxF holding the minimum corner plus
 * extents. ProjectVector3s and GetBoundingBox both call ProjectVector3 for each point.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    /// <summary>
    /// Minimum X, Y, Z corner plus Width, Height and Length extents along those axes.
    /// </summary>
    class BoxF
    {
        public float X;
        public float Y;
        public float Z;
        public float Width;
        public float Height;
        public float Length;

        public BoxF() : this(0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f) { }
        public BoxF(float xvalue, float yvalue, float zvalue, float widthvalue, float heightvalue, float lengthvalue)
        {
            X = xvalue;
            Y = yvalue;
            Z = zvalue;
            Width = widthvalue;
            Height = heightvalue;
            Length = lengthvalue;
        }
    }
    static class UDXHelper
    {
        /// <summary>
        /// TransformCoordinate applies Projection and divides by w; x and y in -1..1 then map to
        /// 0..width and height..0, with Y flipped. Example: with a space of (800, 600), x = 0 gives
        /// 400 and y = 1 gives 0.
        /// </summary>
        public static Vector3 ProjectVector3(Vector3 Vector, Vector2 ProjectionSpace, Matrix Projection)
        {
            Vector3 v = Vector;
            v.TransformCoordinate(Projection);
            v.X = v.X * ProjectionSpace.X / 2 + ProjectionSpace.X / 2;
            v.Y = -v.Y * ProjectionSpace.Y / 2 + ProjectionSpace.Y / 2;
            return v;
        }
        public static Vector3[] ProjectVector3s(Vector3[] Vectors, Vector2 ProjectionSpace, Matrix Projection)
        {
            Vector3[] vectors = new Vector3[Vectors.Length];
            for (int i = 0; i < vectors.Length; i++)
            {
                vectors[i] = ProjectVector3(Vectors[i], ProjectionSpace, Projection);
            }
            return vectors;
        }

        /// <summary>
        /// Sorts a projected copy by X, then Y, then Z, reading the first and last element each
        /// time as the minimum and maximum, so the input array keeps its order. An empty array
        /// throws at vectors[0].
        /// </summary>
        public static void GetBoundingBox(Vector3[] Vectors, Vector2 ProjectionSpace, Matrix Projection, out BoxF BoundingBox)
        {
            Vector3[] vectors = new Vector3[Vectors.Length];
            for (int i = 0; i < Vectors.Length; i++)
            {
                vectors[i] = ProjectVector3(Vectors[i], ProjectionSpace, Projection);
            }
            //X
            Array.Sort(vectors, delegate(Vector3 a, Vector3 b)
            {
                if (a.X < b.X)
                {
                    return -1;
                }
                else if (a.X == b.X)
                {
                    return 0;
                }
                return 1;
            });

            float minx = vectors[0].X;
            float maxx = vectors[vectors.Length - 1].X;
            //Y
            Array.Sort(vectors, delegate(Vector3 a, Vector3 b)
            {
                if (a.Y < b.Y)
                {
                    return -1;
                }
                else if (a.Y == b.Y)
                {
                    return 0;
                }
                return 1;
            });

            float miny = vectors[0].Y;
            float maxy = vectors[vectors.Length - 1].Y;
            //Z
            Array.Sort(vectors, delegate(Vector3 a, Vector3 b)
            {
                if (a.Z < b.Z)
                {
                    return -1;
                }
                else if (a.Z == b.Z)
                {
                    return 0;
                }
                return 1;
            });
            float minz = vectors[0].Z;
            float maxz = vectors[vectors.Length - 1].Z;
            BoundingBox = new BoxF(minx, miny, minz, maxx - minx, maxy - miny, maxz - minz);
        }

    }
}
