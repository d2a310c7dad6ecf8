/*
 * Declares a hit test that reports, through out parameters, whether a point is inside and a z
 * value.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;

namespace rubik
{
    interface ISelectable
    {
        void Inside(Vector2 point, Vector2 ProjectionSpace, Matrix Projection, out bool IsInside, out float z);
    }
}
