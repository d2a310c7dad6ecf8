/*
 * Draws a vertical colour gradient as a stack of horizontal coloured lines, with all its
 * parameters packed into one matrix. CreateGradientMatrix fills that matrix, and assigning it to
 * Gradient rebuilds the vertex list that DrawSubset draws as a line list.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using CustomVertex = Microsoft.DirectX.Direct3D.CustomVertex;

namespace rubik
{
    class DXGradientRectangle : DXControl
    {
        Matrix mat;//User can interpret this matrix, M11-M12 is x Range, M21-M22 is Y Range, Color for color Range
        CustomVertex.PositionColored[] lines;
        /// <summary>
        /// Layout: M11 and M12 are the left and right X, M21 and M22 the top and bottom Y, M13 and
        /// M23 the step, M14 and M24 the start and end colours, M31 the width and M41 the height.
        /// </summary>
        public static Matrix CreateGradientMatrix(Vector2 Point, Vector2 Size, Vector2 Pixel, int Color1, int Color2)
        {
            return new Matrix()
            {
                M11 = Point.X,
                M21 = Point.Y,
                M12 = Point.X + Size.X,
                M22 = Point.Y + Size.Y,
                M13 = Pixel.X,
                M23 = Pixel.Y,
                M14 = Color1,
                M24 = Color2,
                M31 = Size.X,
                M41 = Size.Y
            };
        }
        public Matrix Gradient
        {
            get
            {
                return mat;
            }
            set
            {
                mat = value;
                List<CustomVertex.PositionColored> l = new List<CustomVertex.PositionColored>();
                // Draws one line per M23 step from the top, up to but not including the bottom, so
                // M23 must be positive. Example: top 0, height 50 and step 2 give 25 lines with
                // colour fractions from 0 to 0.96.
                for (float y = mat.M21; y < mat.M22; y += mat.M23)
                {
                    int Color = Helper.ColorRangle((int)mat.M14,(int)mat.M24, (y - mat.M21) / mat.M41);
                    l.Add(new CustomVertex.PositionColored(mat.M11, y, 1.0f, Color));
                    l.Add(new CustomVertex.PositionColored(mat.M12, y, 1.0f, Color));
                }
                lines = new CustomVertex.PositionColored[l.Count];
                l.CopyTo(lines);
            }
        }
        public DXGradientRectangle(Device device, Matrix gradient)
            : base(device)
        {
            Gradient = gradient;
        }

        public override void DrawSubset()
        {
            Device.VertexFormat = VertexFormats.Diffuse | VertexFormats.Position;
            // Each pair of vertices is one line at depth 1.
            Device.DrawUserPrimitives(PrimitiveType.LineList, lines.Length / 2, lines);
        }
    }
}
