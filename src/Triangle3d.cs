/*
 * Pairs three 3D points with a 2D Triangle built from their X and Y, so containment ignores Z
 * while the points keep their depth for callers such as MyMesh.Inside.
 */
using Microsoft.DirectX;

namespace rubik
{
    class Triangle3d
    {
        public Vector3 P0;
        public Vector3 P1;
        public Vector3 P2;

        private Triangle tri;
        public Triangle3d(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            P0 = point1;
            P1 = point2;
            P2 = point3;
            tri = new Triangle(new Vector2(point1.X, point1.Y), new Vector2(point2.X, point2.Y), new Vector2(point3.X, point3.Y));
        }
        public static bool operator <(Vector2 point, Triangle3d triangle)
        {
            return point < triangle.tri;
        }
        public static bool operator >(Vector2 point, Triangle3d triangle)
        {
            return point > triangle.tri;
        }
    }
}
