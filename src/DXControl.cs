/*
 * Wraps Direct3D drawing objects that share one Device: a base class with an empty DrawSubset, two
 * border pieces and a screen-space textured rectangle. DXLine.CreateLineMatrix packs a start
 * point, a signed length chosen by direction and two pixel steps into an otherwise zero Matrix.
 * DXLineElbow.CreateElbowMatrix reuses it with length 1, and the Elbow setter unpacks the same
 * cells to lay out coloured vertices. Each subclass loads its models or textures in its
 * constructor, so the Device must be usable before construction; DrawSubset then only issues draw
 * calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace rubik
{
    /// <summary>
    /// Base for the drawable pieces; DrawSubset is virtual and empty here, so a plain DXControl
    /// draws nothing.
    /// </summary>
    class DXControl
    {
        public Device Device;
        public DXControl(Device device)
        {
            Device = device;
        }
        public virtual void DrawSubset()
        { }
    }
    class DXLineElbow : DXControl
    {
        /// <summary>
        /// Holds the matrix last assigned through Elbow, in the cell layout written by
        /// DXLine.CreateLineMatrix.
        /// </summary>
        Matrix mat;
        public Matrix Elbow
        {
            get
            {
                return mat;
            }
            set
            {
                // Reads back the CreateLineMatrix cells: M11 and M22 are the start point, M13 and
                // M31 the pixel steps, and M12 or M21 the signed length. Example:
                // CreateElbowMatrix((10, 20), 0, 2, 3) gives X = 10, Y = 20, dX = 2, dY = 3, d = 1
                // and b = 0.
                mat = value;
                List<CustomVertex.PositionColored> alist = new List<CustomVertex.PositionColored>();
                float dX = mat.M13 * 1f;
                float dY = mat.M31 * 1f;
                float X = mat.M11;
                float Y = mat.M22;
                float d = mat.M12;
                float b = mat.M21;
                // Three shades taken at 0, 0.5 and 1 along Helper.ColorRangle's range between the
                // same two colours; the vertices below use them to shade the pattern in three
                // steps.
                int color = Helper.ColorRangle(Helper.Color(231, 230, 169), Helper.Color(155, 154, 45), 0.0f);
                int color2 = Helper.ColorRangle(Helper.Color(231, 230, 169), Helper.Color(155, 154, 45), 0.5f);
                int color3 = Helper.ColorRangle(Helper.Color(231, 230, 169), Helper.Color(155, 154, 45), 1f);
                // Directions 0 and 2 set M12, so d is nonzero and this branch runs; directions 1
                // and 3 set M21 and fall to the else branch with b. If neither cell was set, as
                // for a negative direction, b is 0 too and every vertex collapses onto (X, Y).
                if (d != 0)
                {
                    
                    // Twenty vertices on a grid of offsets from -2 to 2 steps of dX and dY, scaled
                    // by d, with the Y offsets subtracted. With the example above the first vertex
                    // is (10 + 2*2*1, 20 - 3*2*1) = (14, 14).
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * d, Y - dY * 2 * d, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * d, Y - dY * 1 * d, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * d, Y - dY * 2 * d, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * d, Y, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * d, Y, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * d, Y - dY * 1 * d, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X, Y - dY * 1 * d, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X, Y - dY * 2 * d, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * d, Y - dY * -1 * d, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * d, Y - dY * -1 * d, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X, Y, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * d, Y - dY * 1 * d, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * d, Y - dY * 2 * d, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * d, Y - dY * -2 * d, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * d, Y - dY * -2 * d, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X, Y - dY * -1 * d, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * d, Y - dY * -1 * d, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * d, Y, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -2 * d, Y - dY * 1 * d, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -2 * d, Y - dY * 2 * d, 1, color3));
                }
                else
                {
                    
                    // Same twenty offsets as the other branch, scaled by b instead of d and with
                    // the Y offsets added rather than subtracted, so the pattern is turned for
                    // directions 1 and 3.
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * b, Y + dY * 2 * b, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * b, Y + dY * 1 * b, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * b, Y + dY * 2 * b, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * b, Y, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * b, Y, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * b, Y + dY * 1 * b, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X, Y + dY * 1 * b, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X, Y + dY * 2 * b, 1, color));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * b, Y + dY * -1 * b, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * b, Y + dY * -1 * b, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X, Y, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * b, Y + dY * 1 * b, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * b, Y + dY * 2 * b, 1, color2));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 2 * b, Y + dY * -2 * b, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * 1 * b, Y + dY * -2 * b, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X, Y + dY * -1 * b, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * b, Y + dY * -1 * b, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -1 * b, Y, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -2 * b, Y + dY * 1 * b, 1, color3));
                    alist.Add(new CustomVertex.PositionColored(X + dX * -2 * b, Y + dY * 2 * b, 1, color3));
                }
                // The list is copied into a fresh array each time Elbow is set, replacing the
                // previous points.
                points = new CustomVertex.PositionColored[alist.Count];
                alist.CopyTo(points);
            }
        }
        private CustomVertex.PositionColored[] points;
        /// <summary>
        /// Passes a length of 1, so the elbow's size comes only from PixelX and PixelY.
        /// </summary>
        public static Matrix CreateElbowMatrix(Vector2 P0, int direction, float PixelX, float PixelY)
        {
            return DXLine.CreateLineMatrix(P0, 1f, direction, PixelX, PixelY);
        }

        FileMesh FMElbow;
        public DXLineElbow(Device device)
            : base(device)
        {
            // The elbow mesh is read from Models/BorderElbow.x at construction; DrawSubset draws
            // this file mesh with the base Device.
            FMElbow = new FileMesh();
            FMElbow.LoadFromFile(device, "Models/BorderElbow.x");
        }
        public override void DrawSubset()
        {
            FMElbow.Draw(Device);
        }

    }



    class DXLine : DXControl
    {
        Matrix mat;
        public Matrix Line
        {
            get
            {
                return mat;
            }
            set
            {
                mat = value;
            }
        }
        CustomVertex.PositionColored[] lines;
        /// <summary>
        /// Packs a line into a zero Matrix: M11 and M22 hold P0, M13 and M31 the pixel steps, and
        /// the length goes into M12 for directions 0 (positive) and 2 (negative), or into M21 for 1
        /// (negative) and 3 (positive). Direction is taken modulo 4, so 5 acts as 1; C#'s remainder
        /// keeps the sign, so a negative direction matches no case and both length cells stay 0.
        /// </summary>
        public static Matrix CreateLineMatrix(Vector2 P0, float Length, int direction, float pixelX, float pixelY)
        {
            Matrix matrix = new Matrix();
            matrix.M11 = P0.X;
            matrix.M22 = P0.Y;
            direction %= 4;
            switch (direction)
            {
                case 0:
                    matrix.M12 = Length;
                    break;
                case 1:
                    matrix.M21 = -Length;
                    break;
                case 2:
                    matrix.M12 = -Length;
                    break;
                case 3:
                    matrix.M21 = Length;
                    break;
            }
            matrix.M13 = pixelX;
            matrix.M31 = pixelY;

            return matrix;
        }
        FileMesh FMLine;
        MyMeshTransformed mmt;
        public DXLine(Device device)
            : base(device)
        {
            FMLine = new FileMesh();
            FMLine.LoadFromFile(device, "Models/Border.x");
            mmt = new MyMeshTransformed();
            // A 10-by-10 pixel quad centred on the screen origin, built from pre-transformed
            // vertices with colour 0xffffff and texture coordinates running 0 to 1 across it, then
            // indexed with the Vector4 that follows.
            mmt += new CustomVertex.TransformedColoredTextured[] { new CustomVertex.TransformedColoredTextured(-5f, -5f, 1f, 1f, 0xffffff, 0f, 0), new CustomVertex.TransformedColoredTextured(5f, -5f, 1f, 1f, 0xffffff, 1, 0), new CustomVertex.TransformedColoredTextured(-5f, 5, 1f, 1f, 0xffffff, 0, 1), new CustomVertex.TransformedColoredTextured(5f, 5f, 1f, 1f, 0xffffff, 1, 1) };
            mmt += new Vector4(0, 1, 2, 3);
            // Create receives the texture loaded from models/border.bmp, so that file has to exist
            // when a DXLine is constructed.
            mmt.Create(device, TextureLoader.FromFile(device, "models/border.bmp"));
        }
        /// <summary>
        /// Draws subset 0 of the textured quad held in mmt.
        /// </summary>
        public override void DrawSubset()
        {
            mmt.DrawSubset(0);
        }
    }

    /// <summary>
    /// A textured rectangle given in screen pixels; the private constructor means instances come
    /// only from Create.
    /// </summary>
    class Rectangle2D
    {
        CustomVertex.TransformedTextured[] verts;
        Texture tex;
        Device Device;
        Rectangle2D() { }
        /// <summary>
        /// Builds the vertices first, then loads Image as a texture on device and keeps the device
        /// for later drawing.
        /// </summary>
        public static Rectangle2D Create(float X, float Y, float Width, float Height, string Image, Device device)
        {
            Rectangle2D rect = new Rectangle2D();
            rect.ReLocate(X, Y, Width, Height);
            rect.tex = TextureLoader.FromFile(device, Image);
            rect.Device = device;
            return rect;
        }
        /// <summary>
        /// Binds the texture to stage 0, declares the pre-transformed textured format and draws
        /// verts.Length / 3 triangles, which is 2 for the six vertices ReLocate builds.
        /// </summary>
        public void DrawSubset()
        {
            Device.SetTexture(0, tex);
            Device.VertexFormat = CustomVertex.TransformedTextured.Format;
            Device.DrawUserPrimitives(PrimitiveType.TriangleList, (verts.Length / 3), verts);

        }
        /// <summary>
        /// Rebuilds two triangles covering the rectangle, with texture coordinates mapping the
        /// whole image onto it; they share the diagonal from (X + Width, Y) to (X, Y + Height).
        /// Example: (10, 20, 100, 50) gives corners (10,20), (110,20), (10,70) and (110,70). Every
        /// vertex has z 0 and rhw 1, so positions are used as screen pixels.
        /// </summary>
        public void ReLocate(float X, float Y, float Width, float Height)
        {
            verts = new CustomVertex.TransformedTextured[]
                {
                    new CustomVertex.TransformedTextured(X, Y, 0f, 1f, 0, 0),
					new CustomVertex.TransformedTextured( X + Width, Y, 0f, 1f, 1, 0),
					new CustomVertex.TransformedTextured(X, Y+ Height, 0f, 1f, 0, 1),

					new CustomVertex.TransformedTextured(X + Width, Y, 0f, 1f, 1, 0),
					new CustomVertex.TransformedTextured(X, Y+ Height, 0f, 1f, 0, 1),
					new CustomVertex.TransformedTextured(X + Width, Y + Height, 0f, 1f, 1, 1)
				};
        }

    }
}
