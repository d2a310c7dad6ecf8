/*
 * Carries the Direct3D device to camera create, paint and reset handlers.
 */
using System;
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    class DeviceEventArgs:EventArgs
    {
        public Device device;
        public DeviceEventArgs(Device _device)
        {
            device = _device;
        }
    }
}
