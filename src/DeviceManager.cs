/*
 * Holds the single Direct3D device and an ordered list of cameras. After ManageDevice sets the
 * manage flag, InitilizeDevice creates the device, creates any cameras queued before it existed,
 * resets them all and hooks the control's mouse events. Mouse input is routed from the end of the
 * list, so the last camera whose shape contains the pointer gets it. Paint asks every camera for a
 * texture, then draws each camera's shape as pre-transformed textured triangles in list order.
 * Later cameras therefore cover earlier ones, and they are the same ones that win mouse hits.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;
using System.Drawing;

namespace rubik
{
    static class DeviceManager
    {
        /// <summary>
        /// Created in InitilizeDevice from the target control; null until then.
        /// </summary>
        public static Keyboard keyboard;

        private static Device _device = null;
        public static Device Device { get { return _device; } }
        /// <summary>
        /// CheckManageStatus reads this flag; InitilizeDevice and Paint throw
        /// InvalidOperationException while it is false.
        /// </summary>
        private static bool isDeviceToManage = false;

        /// <summary>
        /// List order is draw order and reverse hit-test order.
        /// </summary>
        private static List<ControlledCamera> cameras = new List<ControlledCamera>();
        /// <summary>
        /// Holds cameras added while no device existed, so InitilizeDevice can create them later.
        /// </summary>
        private static List<ControlledCamera> cameras_to_create = new List<ControlledCamera>();
        static public Device ManageDevice(Device device)
        {
            _device = device;
            isDeviceToManage = true;
            return _device;
        }
        /// <summary>
        /// Returns the previous device without disposing it; the caller keeps ownership.
        /// </summary>
        static public Device UnManageDevice()
        {
            Device oldDevice=_device;
            _device = null;
            isDeviceToManage = false;
            return oldDevice;
        }
        /// <summary>
        /// A camera is always listed, but it is created and reset now only if a device already
        /// exists; otherwise its creation waits for InitilizeDevice.
        /// </summary>
        static public ControlledCamera AddCamera(ControlledCamera camera)
        {
            cameras.Add(camera);
            if (_device != null)
            {
                camera.Create(_device);
                camera.Reset(_device);
            }
            else
            {
                cameras_to_create.Add(camera);
            }
            return camera;
        }

        public static void RemoveCamera(ControlledCamera camera)
        {
            // RemoveAll drops every matching entry, including duplicates, while the Remove below
            // drops only the first queued match.
            cameras.RemoveAll(delegate(ControlledCamera a) { if (a == camera)return true; return false; });
            cameras_to_create.Remove(camera);

        }
        static void CheckManageStatus() {
            if (!isDeviceToManage) {
                throw new InvalidOperationException("No device to manage");
            }
        }
        /// <summary>
        /// In fullscreen the back buffer is fixed at 1024x768 with one back buffer; windowed mode
        /// leaves the size to the defaults.
        /// </summary>
        static public void InitilizeDevice(Control control,bool Fullscreen)
        {
            // Create our device
            PresentParameters presentParameters = new PresentParameters();
            if (Fullscreen == false)
            {
                // Run in windowed mode
                presentParameters.Windowed = true;
            }
            else
            {
                // Run in fullscreen mode
                presentParameters.Windowed = false;
                presentParameters.BackBufferWidth = 1024;
                presentParameters.BackBufferHeight = 768;
                presentParameters.BackBufferCount = 1;
            }

            presentParameters.SwapEffect = SwapEffect.Discard;
            // Automatically create a depth stencil buffer

            presentParameters.AutoDepthStencilFormat = DepthFormat.D16;
            presentParameters.EnableAutoDepthStencil = true;

            presentParameters.BackBufferFormat = Format.A8R8G8B8;

            // Software vertex processing is the fallback; hardware transform-and-lighting support
            // switches it to hardware processing.
            CreateFlags flags = CreateFlags.SoftwareVertexProcessing;
            Caps devCaps = Manager.GetDeviceCaps(0, DeviceType.Hardware);
            DeviceCaps caps = devCaps.DeviceCaps;
            if (caps.SupportsHardwareTransformAndLight)
            {
                flags = CreateFlags.HardwareVertexProcessing;
            }
            // The pure-device flag is added whenever the adapter reports support, independent of
            // the check above.
            if (devCaps.DeviceCaps.SupportsPureDevice)
            {
                flags |= CreateFlags.PureDevice;
            }

            // Always uses adapter 0 with a hardware device type.
            InitilizeDevice(0, DeviceType.Hardware, control, flags, presentParameters);
        }
        static public void InitilizeDevice(
                                int adapter,
                                DeviceType deviceType,
                                Control control,
                                CreateFlags createFlags,
                                PresentParameters presentParameters
            )
        {
            // Throws unless ManageDevice has been called first.
            CheckManageStatus();
            _device=new Microsoft.DirectX.Direct3D.Device(adapter, deviceType,
                control,
                createFlags, presentParameters);

            // Each queued entry is cast to Camera, so a queued camera not derived from Camera
            // throws InvalidCastException here.
            foreach (Camera cam in cameras_to_create) {
                cam.Create(_device);
                cam.Reset(_device);
            }

            _device.DeviceReset += new System.EventHandler(Reset);
            // The initial reset runs over all cameras, so the queued cameras, already reset in the
            // loop above, are reset a second time.
            Reset(null, null);

            keyboard = new Keyboard(control);
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.MouseUp += new MouseEventHandler(control_MouseUp);
            control.MouseDown += new MouseEventHandler(control_MouseDown);
        }

        static void control_MouseDown(object sender, MouseEventArgs e)
        {
            // Walks backwards so the topmost (last drawn) camera under the pointer handles the
            // press, and stops at the first hit.
            for (int i = cameras.Count - 1; i >= 0; i--)
            {
                if (Helper.Inside(cameras[i].Shape, new Vector2(e.X, e.Y)))
                {
                    cameras[i].MouseDown(e);
                    return;
                }
            }
        }

        static void control_MouseUp(object sender, MouseEventArgs e)
        {

            for (int i = cameras.Count - 1; i >= 0; i--)
            {
                if (Helper.Inside(cameras[i].Shape, new Vector2(e.X, e.Y)))
                {
                    cameras[i].MouseUp(e);
                    return;
                }
            }

        }

        static void control_MouseMove(object sender, MouseEventArgs e)
        {
            bool mousegot = false;
            // Every camera is notified of movement, but only the topmost one containing the
            // pointer gets the inside flag set to true.
            for (int i = cameras.Count - 1; i >= 0; i--)
            {
                if (mousegot == false && Helper.Inside(cameras[i].Shape, new Vector2(e.X, e.Y)))
                {
                    cameras[i].MouseMove(new MouseMoveEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, true));
                    mousegot = true;
                }
                else
                {
                    cameras[i].MouseMove(new MouseMoveEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, false));
                }
            }
        }

        public static void Reset(object sender, System.EventArgs e)
        {
            foreach (ControlledCamera cam in cameras)
            {
                cam.Reset(_device);
            }
        }
        public static void ForcePaint()
        {
            Paint();
        }

        static void Paint()
        {
            CheckManageStatus();
            // All camera textures and vertex arrays are built first; only then is a single scene
            // begun and the results drawn.
            Texture[] textures = new Texture[cameras.Count];
            CustomVertex.TransformedTextured[][] vertextures = new CustomVertex.TransformedTextured[cameras.Count][];
            for (int q = 0; q < cameras.Count; q++)
            {
                textures[q] = cameras[q].Paint(_device);
                vertextures[q] = new CustomVertex.TransformedTextured[cameras[q].Shape.Length];
                for (int i = 0; i < cameras[q].Shape.Length; i++)
                {
                    // Vertices are already in screen space with z 0 and rhw 1; UVMap is indexed in
                    // step with Shape, so it needs at least as many entries.
                    vertextures[q][i] = new CustomVertex.TransformedTextured(cameras[q].Shape[i].X,
                                                                                cameras[q].Shape[i].Y, 0, 1,
                                                                                cameras[q].UVMap[i].X, cameras[q].UVMap[i].Y);
                }
            }
            
            _device.BeginScene();
            // Red shows through wherever no camera shape covers the screen.
            _device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Red, 1, 0);

            // Culling is disabled so the winding order of a camera's shape triangles does not
            // matter.
            _device.RenderState.CullMode = Cull.None;
            for (int q = 0; q < cameras.Count; q++)
            {
                _device.SetTexture(0, textures[q]);
                _device.VertexFormat = CustomVertex.TransformedTextured.Format;
                // Integer division gives the triangle count: a rectangular camera's 6 vertices
                // yield 2 triangles, and leftover vertices beyond a multiple of 3 are not drawn.
                _device.DrawUserPrimitives(PrimitiveType.TriangleList, vertextures[q].Length / 3, vertextures[q]);
            }
            _device.EndScene();
            _device.Present();
        }
        public static ControlledCamera GetCamera(int i)
        {
            // An index outside the list throws ArgumentOutOfRangeException.
            return cameras[i];
        }

        /// <summary>
        /// Calls Create on every camera but does not Reset them.
        /// </summary>
        internal static void Recreate()
        {
            foreach (ControlledCamera cam in cameras)
            {
                cam.Create(_device);
            }
        }
    }
}
