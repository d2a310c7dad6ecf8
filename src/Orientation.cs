/*
 * Holds a piece's settled rotation in mat and the in-progress animated turn in AfterRotateMatrix;
 * Clone carries over only mat.
 */
using Microsoft.DirectX;

namespace rubik
{
    class Orientation
    {
        public Microsoft.DirectX.Matrix mat;
        public Microsoft.DirectX.Matrix AfterRotateMatrix;
        public Orientation(Microsoft.DirectX.Matrix Mat)
        {
            mat = Mat;
            AfterRotateMatrix = Mat;
        }
        public Orientation Clone()
        {
            return new Orientation(mat * Microsoft.DirectX.Matrix.Identity);
        }
    }
}
