/*
 * Wraps a Device, with implicit conversions in both directions. It caches the World, View and
 * Projection matrices: each setter writes both the cache and the device transform. The getters
 * return only values set through this holder, so a holder freshly converted from a Device starts
 * with default matrices rather than the device's current ones.
 */
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    class DeviceHolder
    {
        Device Device;
        Microsoft.DirectX.Matrix world, view, projection;
        protected DeviceHolder(Device device) { Device = device; }

        /// <summary>
        /// Every conversion creates a new holder, so cached matrices are not shared between
        /// conversions.
        /// </summary>
        public static implicit operator DeviceHolder(Device device) { return new DeviceHolder(device); }
        /// <summary>
        /// Converting a null holder throws NullReferenceException.
        /// </summary>
        public static implicit operator Device(DeviceHolder deviceholder) { return deviceholder.Device; }

        public Microsoft.DirectX.Matrix World
        {
            get { return world; }
            set { Device.Transform.World = world = value; }
        }
        public Microsoft.DirectX.Matrix View
        {
            get { return view; }
            set { Device.Transform.View = view = value; }
        }
        public Microsoft.DirectX.Matrix Projection
        {
            get { return projection; }
            set { Device.Transform.Projection = projection = value; }
        }
        public RenderStateManager RenderState { get { return Device.RenderState; } }
        public void Clear(ClearFlags flags, System.Drawing.Color color, float zdepth, int stencil)
        {
            Device.Clear(flags, color, zdepth, stencil);
        }
    }
}
