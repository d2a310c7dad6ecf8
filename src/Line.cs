/*
 * Models a 2D straight line through two points and the tests built on it: evaluating x or y on the
 * line, checking which side of it a point lies, intersecting two lines and comparing their slopes.
 * The constructor records whether the line is vertical or horizontal and stores each slope where
 * defined, SteepX as dy/dx and SteepY as dx/dy. The operators branch on those flags before using a
 * slope, and Triangle relies on the intersection operator for its point-inside test.
 */
using System;
using Microsoft.DirectX;

namespace rubik
{
    class Line
    {
        /// <summary>
        /// Both flags are true when the two construction points coincide, and then neither slope is
        /// set.
        /// </summary>
        bool Horizontal, Vertical;
        Vector2 P0;
        float SteepX, SteepY;
        public Line(Vector2 p0, Vector2 p1)
        {
            Vertical = p0.X == p1.X;
            Horizontal = p0.Y == p1.Y;
            P0 = p0;
            if (!Vertical)
            {
                SteepX = (p1.Y - p0.Y) / (p1.X - p0.X);
            }
            if (!Horizontal)
            {
                SteepY = (p1.X - p0.X) / (p1.Y - p0.Y);
            }
        }

        /// <summary>
        /// Solves x from y with the dx/dy slope; throws for a horizontal line, where SteepY was
        /// never set.
        /// </summary>
        public float GetX(float Y)
        {
            if (Horizontal)
            {
                throw new InvalidOperationException("The Line is Horizontal");
            }
            return SteepY * (Y - P0.Y) + P0.X;
        }

        /// <summary>
        /// Throws for a vertical line. Example: the line through (0,0) and (2,4) has SteepX 2, so
        /// GetY(3) = 6.
        /// </summary>
        public float GetY(float X)
        {
            if (Vertical)
            {
                throw new InvalidOperationException("The Line is Vertical");
            }
            return SteepX * (X - P0.X) + P0.Y;
        }

        /// <summary>
        /// For a non-vertical line, true when the point's Y exceeds the line's Y at the point's X;
        /// for a vertical line the point's X is compared with the line's X instead, the direction
        /// of that comparison chosen by the sign of SteepY.
        /// </summary>
        public static bool operator >(Vector2 point, Line line)
        {
            if (line.Vertical)
            {
                if (line.SteepY < 0)
                {
                    return point.X > line.GetX(point.Y);
                }
                else
                {
                    return point.X < line.GetX(point.Y);
                }
            }
            else
            {
                return point.Y > line.GetY(point.X);
            }
        }
        /// <summary>
        /// Mirror of the &gt; operator with each comparison reversed; a point exactly on the line
        /// satisfies neither.
        /// </summary>
        public static bool operator <(Vector2 point, Line line)
        {
            if (line.Vertical)
            {
                if (line.SteepY < 0)
                {
                    return point.X < line.GetX(point.Y);
                }
                else
                {
                    return point.X > line.GetX(point.Y);
                }
            }
            else
            {
                return point.Y < line.GetY(point.X);
            }
        }
        /// <summary>
        /// Returns the intersection point rather than a bool. A line built from one repeated point
        /// meets the other only if their P0 values match, otherwise (999, 999) comes back, as it
        /// also does for equal SteepX, which covers two vertical or two horizontal lines.
        /// </summary>
        public static Vector2 operator ==(Line line1, Line line2)
        {
            Vector2 inter = new Vector2();
            if ((line1.Horizontal && line1.Vertical) || (line2.Horizontal && line2.Vertical))
            {
                if (line1.P0 == line2.P0)
                {
                    inter = line1.P0;
                    return inter;
                }
                else
                {
                    inter.X = 999;
                    inter.Y = 999;
                    return inter;
                }
            }
            if (line1.Vertical && line2.Horizontal)
            {
                inter.X = line1.P0.X;
                inter.Y = line2.P0.Y;
                return inter;
            }
            if (line1.Horizontal && line2.Vertical)
            {
                inter.X = line2.P0.X;
                inter.Y = line1.P0.Y;
                return inter;
            }
            if (line1.SteepX == line2.SteepX)
            {
                inter.X = 999;
                inter.Y = 999;
                return inter;
            }
            // Reached with exactly one line vertical and the other sloped, so x is treated as a
            // function of y with the dx/dy slopes and y is solved where the two meet.
            if (line1.Vertical || line2.Vertical)
            {
                inter.Y = (line2.P0.X - line1.P0.X + line1.SteepY * line1.P0.Y - line2.SteepY * line2.P0.Y) / (line1.SteepY - line2.SteepY);
                inter.X = line1.GetX(inter.Y);
                return inter;

            }

            // Sets y1 + m1(x - x1) equal to y2 + m2(x - x2) and solves for x. Example: line1
            // through (0,0),(1,1) has m1 = 1 and line2 through (0,2),(2,0) has m2 = -1, so x = (2
            // - 0 + 0 - 0) / 2 = 1 and y = 1.
            inter.X = (line2.P0.Y - line1.P0.Y + line1.SteepX * line1.P0.X - line2.SteepX * line2.P0.X) / (line1.SteepX - line2.SteepX);
            inter.Y = line1.GetY(inter.X);
            return inter;
        }
        /// <summary>
        /// Returns (1, 1) when the two slopes match and (0, 0) otherwise; if either line is
        /// vertical the comparison uses SteepY and the Horizontal flags instead of SteepX.
        /// </summary>
        public static Vector2 operator !=(Line line1, Line line2)
        {
            Vector2 test = new Vector2();
            if (line1.Vertical || line2.Vertical)
            {
                test.X = test.Y = line1.SteepY != line2.SteepY || line1.Horizontal != line2.Horizontal ? 0 : 1;
                return test;
            }
            test.X = test.Y = line1.SteepX != line2.SteepX ? 0 : 1;
            return test;
        }
    }
}
