/*
 * Wraps a Grip matrix as a view transform, passing movement, rotation, saving, restoring and
 * hooking straight to it. Present writes the current matrix into a device's View transform. The
 * constructors build a LookAtLH matrix; the default one looks from the origin toward negative Z.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace rubik
{
    class View:Resource
    {
        Device Device;
        protected Grip Look;
        public Matrix Matrix { get { return Look.Matrix; } set { Look.Matrix = value; } }
        public View(Device Device)
            : this(Device, false, true)
        { }
        /// <summary>
        /// With LookFrom0 the eye is at the origin and looks toward z = 1 when PositiveZ is set,
        /// otherwise toward z = -1. Without LookFrom0 the eye sits at z = -1 or z = 1 and looks at
        /// the origin.
        /// </summary>
        public View(Device Device, bool PositiveZ, bool LookFrom0)
            : this(Device,
                new Vector3(0, 0, LookFrom0 ? 0 : PositiveZ ? -1 : 1),
                new Vector3(0, 0, LookFrom0 ? PositiveZ ? 1 : -1 : 0),
                new Vector3(0f, 1f, 0))
        { }
        public View(Device Device,Vector3 LookFrom,Vector3 LookAt,Vector3 LookUp):base(new IntPtr(0))
        {
            Look = new Grip(Device,GripType.MatrixNoData, 0, Matrix.LookAtLH(LookFrom, LookAt, LookUp));
            this.Device = Device;
        }
        public void ViewGrip()
        {
            Look.MatrixGrip();
        }
        public void ViewUngrip()
        {
            Look.MatrixUngrip();
        }
        public void Move(float x, float y, float z)
        {
            Look.Move(x, y, z, false);
        }
        public void Move(float x, float y, float z,bool MovePivotMatrix)
        {
            Look.Move(x, y, z, MovePivotMatrix);
        }
        public void Rotate(float x, float y, float z)
        {
            Look.Rotate(x, y, z);
        }
        public int SaveView()
        {
            return Look.SaveMatrix();
        }
        public void RestoreView(int i)
        {
            Look.RestoreMatrix(i);
        }
        /// <summary>
        /// Uses the parameter device, not the stored one.
        /// </summary>
        public void Present(Device Device)
        {
            Device.Transform.View = Look.Matrix;
        }
        public void SetPresent(Matrix Present)
        {
            Look.SetPresent(Present);
        }
        public void Hook(View view, bool GetParentHook)
        {
            Look.Hook(view.Look, GetParentHook);
        }
        #region IDisposable Members

        /// <summary>
        /// Nothing is released here.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
