/*
 * Draws a small round menu button in a 60x59 area at the top-left of the screen, along with a
 * toolbar and title-bar meshes. Mouse movement highlights the button when the pointer lies within
 * a circle of radius 30 around (30,30). A click while highlighted starts the toolbar rolling down
 * or back up. UpdateMovement advances that roll from elapsed tick counts. It sets Down when the
 * roll-down finishes. Paint then shows a spinning 3x3x3 cube while the toolbar is up and a
 * spinning arrow while it is down, drawn larger while highlighted.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;

namespace rubik
{
    class MenuCamera : Camera
    {
        Font font;
        Font smallFont;
        Font underlineFont;
        Control parent;
        FileMesh Cube;
        FileMesh Arrow;
        Matrix World, View, Projection;
        bool HightLight;
        Device Device;
        bool Moving;
        bool Down;
        Effect SSpecular;
        FileMesh MenuBar;
        FileMesh ToolBarLeft;
        FileMesh MenuButton;
        FileMesh TitleBarCenter;

        /// <summary>
        /// Tick-count start times of the roll-down and roll-up animations; zero means that
        /// animation is not running.
        /// </summary>
        float StartRollingTime;
        float RollingTime;
        float StartRollingUpTime;
        int HightLightMenu=-1;
        /// <summary>
        /// 35.5 degrees is the raised toolbar angle and 0 the fully lowered one.
        /// </summary>
        public float ToolBarAngle=35.5f;
        public MenuCamera(Control window)
        {
            OnCreate += new EventHandler<DeviceEventArgs>(MenuCamera_OnCreate);
            OnPaint += new EventHandler<DeviceEventArgs>(MenuCamera_OnPaint);
            OnReset += new EventHandler<DeviceEventArgs>(MenuCamera_OnReset);
            OnMouseMove += new EventHandler<MouseMoveEventArgs>(MenuCamera_OnMouseMove);
            OnMouseDown += new EventHandler<MouseEventArgs>(MenuCamera_OnMouseDown);
            OnMouseUp += new EventHandler<MouseEventArgs>(MenuCamera_OnMouseUp);
            // The title bar camera is created and registered with DeviceManager during this
            // constructor.
            TitleBar nTitle=new TitleBar(window);
            DeviceManager.AddCamera(nTitle);

            parent = window;
            
            // Camera's setter turns this rectangle into the two-triangle shape used for drawing
            // and hit testing.
            _locationOnScreen = new System.Drawing.Rectangle(0, 0, 60, 59);

        }

        void MenuCamera_OnMouseUp(object sender, MouseEventArgs e)
        {
        }

        void MenuCamera_OnMouseDown(object sender, MouseEventArgs e)
        {
            // A highlighted click starts rolling down when the toolbar is up. When it is down, the
            // click clears Down at once and starts rolling up.
            if (HightLight && !Down)
            {
                RollingTime = StartRollingTime = Environment.TickCount;
                Moving = true;
            }
            else
                if (HightLight && Down)
                {
                    Down = false;
                    RollingTime = StartRollingUpTime = Environment.TickCount;
                    Moving = true;

                }
        }

        void MenuCamera_OnMouseMove(object sender, MouseMoveEventArgs e)
        {
            // Both branches apply the same circle test; highlighting happens only while not
            // Moving. Once the pointer moves during an animation, the highlight clears and further
            // clicks are ignored until the animation ends.
            if (e.Inside && !Moving && !Down)
            {
                // Inside a circle of radius 30 centred at (30,30): for (50,50), 400+400=800 ≤ 900,
                // so it is highlighted; for (55,55), 1250 > 900, so it is not.
                HightLight = (e.X - 30) * (e.X - 30) + (e.Y - 30) * (e.Y - 30) <= 30 * 30;
            }
            else
                if (e.Inside && !Moving && Down)
                {
                    HightLight = (e.X - 30) * (e.X - 30) + (e.Y - 30) * (e.Y - 30) <= 30 * 30;
                }
                    else
                    {
                        HightLight = false;
                    }
        }

        void MenuCamera_OnReset(object sender, DeviceEventArgs e)
        {
        }

        void MenuCamera_OnPaint(object sender, DeviceEventArgs e)
        {
            // The light is configured, but Lighting is turned off here and again below.
            e.device.Lights[0].Type = Microsoft.DirectX.Direct3D.LightType.Point;
            e.device.Lights[0].Position = new Vector3(0, 0, -20);
            e.device.Lights[0].Diffuse = System.Drawing.Color.White;
            e.device.Lights[0].Attenuation0 = 0.6f;
            e.device.Lights[0].Range = 10000;
            e.device.Lights[0].Enabled = true;
            e.device.RenderState.Lighting = false;
            e.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, System.Drawing.Color.Blue,1, 0);
            // With identity view and projection, the button, toolbar and title-bar meshes are
            // placed directly in clip-space coordinates.
            e.device.Transform.World = e.device.Transform.View = e.device.Transform.Projection = Matrix.Identity;
            e.device.Transform.World = Matrix.Translation(-0.02f,0.02f,0.8f);
            MenuButton.Draw(e.device);

            // Shifting right by 1, rotating about Z, then shifting back makes the toolbar pivot
            // about x = -1, the left screen edge, by ToolBarAngle degrees.
            e.device.Transform.World = Matrix.Translation(1f, 0, 0)*Matrix.RotationZ(ToolBarAngle * (float)Math.PI / 180)*Matrix.Translation(-1, 0, 0.9f); ;
            ToolBarLeft.Draw(e.device);

            e.device.Transform.World = Matrix.Translation(-0.02f,0,0.9f) * Matrix.Scaling(1, 0.5f, 1)*Matrix.Translation(0,0.5f,0);
            TitleBarCenter.Draw(e.device);
            
            e.device.Transform.World = Matrix.Identity;
            // A real camera at z = -2 looking at the origin, with a 4x scale in x and y, is used
            // only for the cube and arrow below.
            View = e.device.Transform.View = Matrix.LookAtLH(new Vector3(0f, 0f, -2f), new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f));
            Projection = Matrix.PerspectiveFovLH(90.0f, 1f, 1f, 10000.0f) * Matrix.Scaling(4f,4f,1f);
            e.device.Transform.Projection = Projection;
            e.device.RenderState.Lighting = false;

            if (!Down)
            {
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                        for (int k = 0; k < 3; k++)
                        {
                            // Places 27 cubies at offsets -11, 0 and 11 on each axis, tilts them
                            // 45 degrees about X and spins them about Y at tick count / 900
                            // radians. It then scales them to 0.03 when highlighted and 0.021
                            // otherwise.
                            e.device.Transform.World = World = Matrix.Translation(i * 11 - 11, j * 11 - 11, k * 11 - 11)* Matrix.RotationX((float)Math.PI / 4) * Matrix.RotationY((float)Environment.TickCount / 900) * (HightLight ? Matrix.Scaling(0.03f, 0.03f, 0.03f) : Matrix.Scaling(0.021f, 0.021f, 0.021f));
                            SSpecular.SetValue("WorldViewProjection", World * View * Projection);
                            SSpecular.SetValue("View", View);
                            SSpecular.SetValue("World", World);
                            Cube.Draw(e.device, SSpecular);
                        }
                e.device.SetTexture(0, null);
            }
            else
            {
                // The arrow is rotated a quarter turn about Z, spun about Y, lowered by 4, and
                // scaled to 0.2 when highlighted and 0.14 otherwise.
                e.device.Transform.World = World = Matrix.RotationZ((float)(Math.PI / 2)) * Matrix.RotationY((float)Environment.TickCount / 900) * Matrix.Translation(0f, -4f,0) * (HightLight ? Matrix.Scaling(0.2f, 0.2f, 0.2f) : Matrix.Scaling(0.14f,0.14f,0.14f));
                SSpecular.SetValue("WorldViewProjection", World * View * Projection);
                SSpecular.SetValue("View", View);
                SSpecular.SetValue("World", World);
                Arrow.Draw(e.device, SSpecular);
            }
            e.device.RenderState.Lighting = false;
        }

        void MenuCamera_OnCreate(object sender, DeviceEventArgs e)
        {
            Device = e.device;
            // Shares meshes and the effect from camera 0. That camera must be a MainCamera and
            // must already have been created, or the cast or these values fail.
            Cube = ((MainCamera)DeviceManager.GetCamera(0)).Cube;
            Arrow = ((MainCamera)DeviceManager.GetCamera(0)).fmArrow;
            SSpecular = ((MainCamera)DeviceManager.GetCamera(0)).SSpecular;
            MenuButton = new FileMesh();
            MenuButton.LoadFromFile(e.device, "Models/MenuButton.x");
            ToolBarLeft = new FileMesh();
            ToolBarLeft.LoadFromFile(e.device, "Models/ToolBarLeftCurve.x");
            TitleBarCenter = new FileMesh();
            TitleBarCenter.LoadFromFile(e.device, "Models/TitleBarCenter.x");
        }

        /// <summary>
        /// Nothing here runs on a timer, so this must be called repeatedly to advance the toolbar
        /// animation.
        /// </summary>
        public void UpdateMovement()
        {
            if (StartRollingTime != 0 && Moving && !Down)
            {
                // The angle falls 1 degree per 25 ms: after 500 ms it is 35.5 - 20 = 15.5, and it
                // reaches 0 after about 888 ms, which sets Down.
                ToolBarAngle = 35.5f - (Environment.TickCount - StartRollingTime ) / 25;
                if (ToolBarAngle <= 0)
                {
                    ToolBarAngle = 0;
                    Moving = false;
                    Down = true;
                    StartRollingTime = 0;
                }
            }
            if (StartRollingUpTime != 0 && Moving && !Down)
            {

                // Rolling up rises from 0 at the same rate and clamps at 35.5 after about 888 ms;
                // Down was already cleared by the click.
                ToolBarAngle = (Environment.TickCount - StartRollingUpTime) / 25;
                if (ToolBarAngle >= 35.5f)
                {
                    ToolBarAngle = 35.5f;
                    Moving = false;
                    StartRollingUpTime = 0;
                }
            }
        }
        float TransformX(float x)
        {
            // Maps pixel x to a -1..1 range: 0 gives -1, 100 gives 0 and 200 gives 1.
            return (x - 100) / 100;
        }
        float TransformY(float y)
        {
            // Maps pixel y to 1 at the top, 0 at mid-height and -1 at Height, flipping the axis.
            return ((float)Height / 2 - y) / Height * 2;
        }
    }
}
