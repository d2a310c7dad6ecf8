/*
 * Tests whether a 2D point lies inside a triangle by running a line from each vertex through the
 * point and intersecting it with the opposite edge; Triangle3d applies this to projected screen
 * coordinates.
 */
using Microsoft.DirectX;

namespace rubik
{
    class Triangle
    {
        public Vector2 P0;
        public Vector2 P1;
        public Vector2 P2;
        Line L0;
        Line L1;
        Line L2;
        public Triangle(Vector2 point1, Vector2 point2, Vector2 point3)
        {
            P0 = point1;
            P1 = point2;
            P2 = point3;
            L0 = new Line(P0, P1);
            L1 = new Line(P1, P2);
            L2 = new Line(P2, P0);
        }
        /// <summary>
        /// Inside when, for any vertex, the intersection with the opposite edge passes
        /// Helper.Between against that edge's ends and the point passes Helper.Between against the
        /// vertex and the intersection, each with 0.1f.
        /// </summary>
        public static bool operator <(Vector2 point, Triangle triangle)
        {
            Line line1 = new Line(triangle.P0, point);
            Line line2 = new Line(triangle.P1, point);
            Line line3 = new Line(triangle.P2, point);
            Vector2 I1;
            Vector2 I2;
            Vector2 I3;
            I1 = (line1 == triangle.L1);
            I2 = (line2 == triangle.L2);
            I3 = (line3 == triangle.L0);

            if ((Helper.Between(triangle.P1, I1, triangle.P2, 0.1f) && Helper.Between(triangle.P0, point, I1, 0.1f)) ||
                (Helper.Between(triangle.P2, I2, triangle.P0, 0.1f) && Helper.Between(triangle.P1, point, I2, 0.1f)) ||
                (Helper.Between(triangle.P0, I3, triangle.P1, 0.1f) && Helper.Between(triangle.P2, point, I3, 0.1f)))
            {
                return true;
            }
            return false;
        }
        public static bool operator >(Vector2 point, Triangle triangle)
        {
            return !(point < triangle);
        }
    }
}
