/*
 * Draws a movable window on a Direct3D device, with a title strip, centered title text and a round
 * close button, and lets callers draw its contents through the OnPainted event. The window
 * rectangle lives in a matrix whose M11/M21 hold the origin corner and M12/M22 the far corner;
 * assigning it rebuilds the outline shape and the title gradient. The constructor hooks the device
 * and mouse events and adds the window to DeviceManager. OnCreate must run before Title is set,
 * because the title setter measures text with the font OnCreate creates. Pressing on the title
 * strip starts a drag that shifts both corners; pressing while the close circle is highlighted
 * removes and disposes the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    class DXWindow : ShapedCamera , IDisposable
    {
        private Device Device;
        private Matrix mat;
        public static Vector2 BaseSize = new Vector2(10, 36);
        /// <summary>
        /// Assigning rebuilds the outline and title gradient, so Device must be set first. The
        /// gradient starts 10/Width units (5 px) from the left and 20 px from the top and is 15 px
        /// tall. This is the same strip the mouse-down test treats as draggable.
        /// </summary>
        private Matrix Window
        {
            set
            {
                mat = value;
                CreateShape();
                title = new DXGradientRectangle(Device, DXGradientRectangle.CreateGradientMatrix(new Vector2(-1 + 5f / (Width) * 2, 1 - (15f + 5f) / Height * 2), new Vector2(2 - 10f / (Width) * 2, 15f / Height * 2), new Vector2(1f / (Width), 1f / Height), Helper.Color(231, 230, 169), Helper.Color(213, 212, 107)));
            }
            get 
            {
                return mat;
            }
        }
        private DXGradientRectangle title;
        private DXLine HorizontalLine;
        private DXLine VerticalLine;
        private DXLine Line;
        private DXLineElbow RightElbow;
        private DXLineElbow Elbow;
        private bool Moving;
        /// <summary>
        /// Cursor position relative to the window origin, refreshed on every down, up and move.
        /// During a drag it keeps the grab offset.
        /// </summary>
        private Vector2 Mouse;
        public Microsoft.DirectX.Direct3D.Font font;
        public Microsoft.DirectX.Direct3D.Font smallFont;
        private string _title;
        public string Title 
        {
            set 
            {
                _title = value;
                // Centers the text horizontally, 2 px from the top; with Width 200 and a measured
                // width of 60, X is 200/2 - 60/2 = 70.
                Rectangle R = font.MeasureString(null, _title, DrawTextFormat.None, Color.Black);
                TitlePosition = new System.Drawing.Rectangle(Width / 2 - R.Width / 2, 2, R.Width, R.Height);
            }
            get
            {
                return _title;
            }
        }
        private System.Drawing.Rectangle TitlePosition;
        /// <summary>
        /// Set on each mouse move when the cursor is within 5 px of the close button center. It is
        /// read on mouse-down to decide whether to close.
        /// </summary>
        private bool HightlightX;
        private CustomVertex.PositionColored[] XButton;
        private CustomVertex.PositionColored[] XButtonHighlight;
        public static Matrix CreateWindowMatrix(Vector2 Point, Vector2 Size)
        {
            return DXGradientRectangle.CreateGradientMatrix(Point, Size, new Vector2(0, 0), 0, 0);
        }

        /// <summary>
        /// Device must be assigned before Window, because the Window setter builds a gradient
        /// rectangle on it.
        /// </summary>
        public DXWindow(Device deivce, Matrix window)
        {
            Device = deivce;
            Window = window;
            OnCreate += new EventHandler<DeviceEventArgs>(DXWindow_OnCreate);
            OnPaint += new EventHandler<DeviceEventArgs>(DXWindow_OnPaint);
            OnReset += new EventHandler<DeviceEventArgs>(DXWindow_OnReset);
            OnMouseMove += new EventHandler<MouseMoveEventArgs>(DXWindow_OnMouseMove);
            OnMouseUp += new EventHandler<MouseEventArgs>(DXWindow_OnMouseUp);
            OnMouseDown += new EventHandler<MouseEventArgs>(DXWindow_OnMouseDown);
            DeviceManager.AddCamera(this);
        }

        void DXWindow_OnMouseDown(object sender, MouseEventArgs e)
        {
            Mouse = new Vector2(e.X - mat.M11, e.Y- mat.M21);
            // The draggable strip is x from 5 to Width-5 and y from 5 to 20, relative to the
            // origin.
            if (Mouse.X >= 5 && Mouse.X <= Width - 5 && Mouse.Y >=5 && Mouse.Y <=5+15)
                Moving = true;
            if (HightlightX)
            {
                // Removal from DeviceManager comes before Dispose, and the return skips any
                // further handling of this press.
                rubik.DeviceManager.RemoveCamera(this);
                this.Dispose();
                return;
            }
        }

        void DXWindow_OnMouseUp(object sender, MouseEventArgs e)
        {
            Mouse = new Vector2(e.X - mat.M11, e.Y - mat.M21);
            Moving = false;
        }

        void DXWindow_OnMouseMove(object sender, MouseMoveEventArgs e)
        {
            if (Moving)
            {
                Vector2 Mouse = new Vector2(e.X - mat.M11, e.Y - mat.M21);
                // Both corners move by the same delta, so the size is kept. With a grab offset of
                // (30,10) and a new relative position of (35,12), M11 and M12 gain 5, and M21 and
                // M22 gain 2.
                Matrix M = Window;
                M.M11 += Mouse.X - this.Mouse.X;
                M.M12 += Mouse.X - this.Mouse.X;
                M.M21 += Mouse.Y - this.Mouse.Y;
                M.M22 += Mouse.Y - this.Mouse.Y;
                Window = M;
            }
            // Recomputed against the moved matrix, this gives back the original grab offset, so
            // the next move measures from the same point.
            Mouse = new Vector2(e.X - mat.M11, e.Y - mat.M21);
            // The offset is measured from (Width-15, 15), and the test against 25 keeps points
            // within radius 5 of that center.
            Vector2 Temp = new Vector2(Mouse.X - Width - 3 + 18, Mouse.Y - 15);
            if (e.Inside && Temp.X * Temp.X + Temp.Y * Temp.Y <= 25)
            {
                HightlightX = true;
            }
            else
                HightlightX = false;
        }

        void DXWindow_OnReset(object sender, DeviceEventArgs e)
        {
            
        }

        void DXWindow_OnPaint(object sender, DeviceEventArgs e)
        {                        
            e.device.RenderState.Lighting = false;
            e.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, 255, 1.0f, 0);
            // The transforms are reset to identity before the projection is replaced, so no World
            // or View from a previous draw carries over.
            e.device.Transform.Projection = e.device.Transform.View = e.device.Transform.World = Matrix.Identity;
            e.device.Transform.Projection = Matrix.Scaling(1, Height - 5, 1) * Matrix.Translation(0, 100, 0);
            Line.DrawSubset();
            font.DrawText(null, Title, TitlePosition, DrawTextFormat.None, Color.Black);
            // World is left as this translation when painted fires, so subscribers draw relative
            // to it.
            e.device.Transform.World = Matrix.Translation(1 - 20f / Width * 2f, 1 - 35f / 2 / Height * 2, 0);
            if (painted != null)
                painted(this, e);
        }

        void DXWindow_OnCreate(object sender, DeviceEventArgs e)
        {
            e.device.SamplerState[0].MipFilter = TextureFilter.None;
            smallFont = new Microsoft.DirectX.Direct3D.Font(Device, new System.Drawing.Font("Arial", 10f));
            font = new Microsoft.DirectX.Direct3D.Font(Device, new System.Drawing.Font("Arial", 14f));
            List<CustomVertex.PositionColored> CX = new List<CustomVertex.PositionColored>();
            List<CustomVertex.PositionColored> CH = new List<CustomVertex.PositionColored>();
            // Collects grid points of an 11×11 square that lie within radius 5 of (5,5), which
            // gives 81 points forming a disc. Each point is scaled by 2/Width and 2/Height and
            // colored by its distance from the center. The highlighted variant fades toward
            // (0x80,0,0) instead of (0x80,0x60,0x60).
            for (float X = 0; X < 11; X ++)
                for (float Y = 0; Y < 11; Y++)
                {
                    if ((X - 5) * (X - 5) + (Y - 5) * (Y - 5) <= 25)
                    {
                        CX.Add(new CustomVertex.PositionColored(X / Width * 2, Y / Height * 2, 1, Helper.ColorRangle(Helper.Color(0xff, 0x80, 0x80), Helper.Color(0x80, 0x60, 0x60), Helper.SqUp((float)Math.Sqrt((X - 5) * (X - 5) + (Y - 5) * (Y - 5)) / 5, 1))));
                        CH.Add(new CustomVertex.PositionColored(X / Width * 2, Y / Height * 2, 1, Helper.ColorRangle(Helper.Color(0xff,0x80,0x80), Helper.Color(0x80, 0, 0), Helper.SqUp((float)Math.Sqrt((X - 5) * (X - 5) + (Y - 5) * (Y - 5)) / 5, 1))));
                    }
                }
            XButton = new CustomVertex.PositionColored[CX.Count];
            CX.CopyTo(XButton);
            XButtonHighlight = new CustomVertex.PositionColored[CH.Count];
            CH.CopyTo(XButtonHighlight);
            Line = new DXLine(Device);
            Elbow = new DXLineElbow(Device);
        }
        private float TransformX(float x)
        {
            // With Width 100, x = 250 gives (250-200)/100*2 = 1, and x = 200 gives 0.
            return (x - Width * 2) / Width * 2;
        }
        private float TransformY(float y)
        {
            // Maps y = 0 to 1 and y = Height to -1; with Height 100, y = 25 gives (50-25)/100*2 =
            // 0.5.
            return (Height / 2f - y) / Height * 2f;
        }
        /// <summary>
        /// Builds five quads, each as two triangles of six vertices, for 30 in all. The full-height
        /// middle band spans OX+3 to TX-3, and the narrower side bands get shorter toward the
        /// edges, cutting the corners in steps.
        /// </summary>
        private void CreateShape()
        {
            float OX = mat.M11;
            float OY = mat.M21;
            float TX = mat.M12;
            float TY = mat.M22;
            Shape = new Vector2[] 
            {
                new Vector2(OX, OY + 4),
                new Vector2(OX + 1, OY + 4),
                new Vector2(OX, TY - 3),
                new Vector2(OX, TY - 3),
                new Vector2(OX + 1, TY - 3),
                new Vector2(OX + 1, OY + 4),

                new Vector2(OX + 1, OY + 2),
                new Vector2(OX + 3, OY + 2),
                new Vector2(OX + 1, TY - 1),
                new Vector2(OX + 1, TY - 1),
                new Vector2(OX + 3, TY - 1),
                new Vector2(OX + 3, OY + 2),

                new Vector2(OX + 3, OY),
                new Vector2(TX - 3, OY),
                new Vector2(OX + 3, TY),
                new Vector2(OX + 3, TY),
                new Vector2(TX - 3, TY),
                new Vector2(TX - 3, OY),
                
                new Vector2(TX - 1, OY + 1),
                new Vector2(TX - 3, OY + 1),
                new Vector2(TX - 1, TY - 1),
                new Vector2(TX - 1, TY - 1),
                new Vector2(TX - 3, TY - 1),
                new Vector2(TX - 3, OY + 1),

                new Vector2(TX, OY + 3),
                new Vector2(TX - 1, OY + 3),
                new Vector2(TX, TY - 3),
                new Vector2(TX, TY - 3),
                new Vector2(TX - 1, TY - 3),
                new Vector2(TX - 1, OY + 3)
        };
        }

        #region IDisposable Members

        /// <summary>
        /// Unhooks the same handlers the constructor added and disposes both fonts created in
        /// OnCreate.
        /// </summary>
        public void Dispose()
        {
            title = null;
            HorizontalLine = null;
            VerticalLine = null;
            RightElbow = null;
            OnCreate -= new EventHandler<DeviceEventArgs>(DXWindow_OnCreate);
            OnPaint -= new EventHandler<DeviceEventArgs>(DXWindow_OnPaint);
            OnReset -= new EventHandler<DeviceEventArgs>(DXWindow_OnReset);
            OnMouseMove -= new EventHandler<MouseMoveEventArgs>(DXWindow_OnMouseMove);
            OnMouseUp -= new EventHandler<MouseEventArgs>(DXWindow_OnMouseUp);
            OnMouseDown -= new EventHandler<MouseEventArgs>(DXWindow_OnMouseDown);
            font.Dispose();
            smallFont.Dispose();
            XButton = XButtonHighlight = null;
        }

        #endregion

        private event EventHandler<DeviceEventArgs> painted;
        /// <summary>
        /// Adding and removing handlers lock on the window. OnPaint raises painted as its last
        /// step, after the frame, the line and the title text are drawn.
        /// </summary>
        public event EventHandler<DeviceEventArgs> OnPainted
        {

            add
            {
                lock (this)
                {
                    painted += value;
                }
            }
            remove
            {
                lock (this)
                {
                    painted -= value;
                }
            }
        }
    }
}
