/*
 * A camera is a part of the window with a render target of its own: Paint renders the camera's
 * scene into its texture through OnPaint, and DeviceManager draws that texture on the camera's
 * Shape, a triangle list in window coordinates mapped by UVMap. The mouse events reach the camera
 * with the window's coordinates; each camera subtracts its own origin.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    class ControlledCamera
    {
        protected Vector2[] _Shape;
        public Vector2[] Shape { get { return _Shape; } }
        public Vector2[] UVMap;
        public int Width, Height;
        Texture texture;

        public event EventHandler<DeviceEventArgs> OnCreate;
        public event EventHandler<DeviceEventArgs> OnPaint;
        public event EventHandler<DeviceEventArgs> OnReset;
        public event EventHandler<MouseMoveEventArgs> OnMouseMove;
        public event EventHandler<MouseEventArgs> OnMouseDown;
        public event EventHandler<MouseEventArgs> OnMouseUp;

        public void Create(Device device)
        {
            texture = new Texture(device, Width, Height, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);
            if (OnCreate != null)
                OnCreate(this, new DeviceEventArgs(device));
        }
        public void Reset(Device device)
        {
            if (OnReset != null)
                OnReset(this, new DeviceEventArgs(device));
        }
        public Texture Paint(Device device)
        {
            Surface screen = device.GetRenderTarget(0);
            device.SetRenderTarget(0, texture.GetSurfaceLevel(0));
            device.BeginScene();
            if (OnPaint != null)
                OnPaint(this, new DeviceEventArgs(device));
            device.EndScene();
            device.SetRenderTarget(0, screen);
            return texture;
        }
        public void MouseDown(MouseEventArgs e)
        {
            if (OnMouseDown != null)
                OnMouseDown(this, e);
        }
        public void MouseUp(MouseEventArgs e)
        {
            if (OnMouseUp != null)
                OnMouseUp(this, e);
        }
        public void MouseMove(MouseMoveEventArgs e)
        {
            if (OnMouseMove != null)
                OnMouseMove(this, e);
        }
    }
}
