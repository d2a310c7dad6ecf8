/*
 * Declares the grip and movement enums and delegate signatures used across the rubik namespace.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
using System.Windows.Forms;

namespace rubik
{
    /// <summary>
    /// R and MatrixNoData both equal Move (1) and P equals Rotate (2), so these aliases compare
    /// equal.
    /// </summary>
    enum GripType : byte {Move = 1, Rotate = 2, R = Move, P = Rotate, MatrixNoData = R}
    enum Movement : byte {None = 0, Source = 1, Destination = 2}
    delegate void XYZDelegate(float x, float y, float z);
    delegate void MatrixGripDelegade();
    delegate void SaveRestoreMatrixDelegate(int i);
    delegate void SetPresentDelegate(Matrix Present);
    delegate void HookDelegate(Grip grip, bool GetParentHook);
}
