/*
 * Draws a title bar and a rolling toolbar as a Camera subclass. The constructor attaches handlers
 * to the inherited create, paint and mouse events, and OnCreate loads a font and the meshes. Each
 * paint first advances the menu camera's movement and then this bar's own roll timer before
 * drawing. Mouse moves map the pointer's x to one of five menu slots only while the menu camera's
 * toolbar angle is 0, and a mouse down acts on that slot. Save and open go through file dialogs to
 * the main camera's cube.
 */
using System;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;
using System.Drawing;
using Font = Microsoft.DirectX.Direct3D.Font;

namespace rubik
{
    internal class TitleBar : Camera
    {
        Font font;

        Rectangle RubikText, TitlePostion;

        /// <summary>
        /// -1 means no slot; otherwise 0 to 4, set by mouse moves and read by mouse down.
        /// </summary>
        int MenuItemSelected = -1;

		FileMesh TitleBarCenter;
        FileMesh ToolBarLeft;
        FileMesh ToolBarRight;
		FileMesh ToolBarCenter;
        
        /// <summary>
        /// Moving is true while the roll timer runs, and Open is set once it finishes.
        /// </summary>
        bool Open, Moving;
        float StartRollingTime, ToolBarScaling;

        SaveFileDialog sfd;
        OpenFileDialog ofd;
        Form parent;
        Font BigFont, SmallFont;
        
        /// <summary>
        /// DeviceManager.Device must already exist here, because both fonts are built in the
        /// constructor rather than in OnCreate.
        /// </summary>
        public TitleBar(Control window)
        {
            _locationOnScreen = new Rectangle(60, 0, 540, 59);
            
            this.OnCreate += new EventHandler<DeviceEventArgs>(TitleBar_OnCreate);
            this.OnPaint += new EventHandler<DeviceEventArgs>(TitleBar_OnPaint);
            this.OnReset += new EventHandler<DeviceEventArgs>(TitleBar_OnReset);
            this.OnMouseDown += new EventHandler<MouseEventArgs>(TitleBar_OnMouseDown);
            this.OnMouseMove += new EventHandler<MouseMoveEventArgs>(TitleBar_OnMouseMove);
            this.OnMouseUp +=new EventHandler<MouseEventArgs>(TitleBar_OnMouseUp);
            sfd = new SaveFileDialog();
            sfd.AddExtension = sfd.CheckPathExists = sfd.DereferenceLinks = sfd.OverwritePrompt = true;
            sfd.Filter = "DXRubik File(*.dxr)|*.dxr";

            ofd = new OpenFileDialog();
            ofd.AddExtension = ofd.CheckFileExists = ofd.CheckPathExists = true;
            ofd.Filter = "DXRubik File(*.dxr)|*.dxr";
            // The result is null when window is not a Form; mouse-down slots 3 and 4 cast it
            // further to Form1.
            parent = window as Form;

            this.BigFont = new Font(DeviceManager.Device, new System.Drawing.Font("Arial", 14));
            this.SmallFont = new Font(DeviceManager.Device, new System.Drawing.Font("Arial", 10));
            
            Rectangle a = this.BigFont.MeasureString(null, "DXRubik", DrawTextFormat.WordBreak, Color.Black);
            // Centers the title on x = 100; a measured width of 60 gives a left edge of 70.
            this.RubikText = new Rectangle(100 - a.Width / 2, 25, a.Width, a.Height);
        }

        void TitleBar_OnMouseUp(object sender, MouseEventArgs e)
        {
            
        }
        void TitleBar_OnMouseMove(object sender, MouseMoveEventArgs e)
        {
            // Only an inside pointer below Y = 30 counts, and only while the toolbar angle is
            // exactly 0.
            if (e.Inside && e.Y > 30 && (DeviceManager.GetCamera(2) as MenuCamera).ToolBarAngle == 0)
            {
                // Five 80-wide slots run from 200 to 600 with strict bounds, so X = 300 gives slot
                // 1 while X exactly 280 or 360 gives -1.
                if (e.X >  200 && e.X < 280)
                    MenuItemSelected = 0;
                else
                    if (e.X > 280 &&  e.X < 360)
                        MenuItemSelected = 1;
                    else
                        if (e.X > 360 && e.X < 440)
                            MenuItemSelected = 2;
                        else
                            if (e.X > 440 && e.X < 520)
                                MenuItemSelected = 3;
                            else
                                if (e.X > 520 && e.X < 600)
                                    MenuItemSelected = 4;
                                else
                                    MenuItemSelected = -1;
            }
            else
                MenuItemSelected = -1;
        }
        void TitleBar_OnMouseDown(object sender, MouseEventArgs e)
        {
            // Slot 0 shuffles and slot 1 resets the main camera's cube, 2 opens an About window, 3
            // closes the parent form and 4 opens the options form.
            if (MenuItemSelected >= 0)
                if (MenuItemSelected == 0)
                    (DeviceManager.GetCamera(0) as MainCamera).Shuffle();
                else
                    if (MenuItemSelected == 1)
                        (DeviceManager.GetCamera(0) as MainCamera).rc.Reset();
                    else
                        if (MenuItemSelected == 2)
                        {
                            About a = new About();
                            // This class draws the About window's text through this handler, using
                            // the fonts built in the constructor.
                            a.OnPainted += new EventHandler<DeviceEventArgs>(about_OnPainted);
                            a.Show();
                        }
                        else
                            if (MenuItemSelected == 3)
                            {
                                (parent as Form1).Close();
                            }
                            else
                                if (MenuItemSelected == 4)
                                {
                                    OptionsForm a = new OptionsForm(parent as Form1);
                                    a.Show();
                                }
        }

        void TitleBar_OnReset(object sender, DeviceEventArgs e)
        {
            
        }

        void TitleBar_OnPaint(object sender, DeviceEventArgs e)
        {
            (DeviceManager.GetCamera(2) as MenuCamera).UpdateMovement();
            // Runs after the menu camera's update above, so ToolBarAngle is current for the
            // transforms and the start check below.
            this.UpdateMovement();
            e.device.RenderState.Lighting = false;
            e.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Blue, 1.0f, 0);
            // Resets all three transforms, so only the projection set next places each mesh.
            e.device.Transform.Projection = e.device.Transform.View = e.device.Transform.World = Matrix.Identity;
            // The scale applies before the translation: y = -1 becomes -0.5 and then 0, and y = 1
            // becomes 1, so the center bar fills the upper half of the view.
            e.device.Transform.Projection = Matrix.Scaling(1.0f, 0.5f, 1.0f) * Matrix.Translation(0.0f, 0.5f, 0.0f);
            this.TitleBarCenter.Draw(e.device);
            // Shifts right by 1, rotates about Z by ToolBarAngle converted from degrees, scales x
            // to a ninth and moves left; at angle 0 a point at x = 0 ends at 1/9 - 1 - 2/9 =
            // -10/9.
            e.device.Transform.Projection = Matrix.Translation(1.0f, 0.0f, 0.0f) * Matrix.RotationZ((DeviceManager.GetCamera(2) as MenuCamera).ToolBarAngle * (float)Math.PI / 180) * Matrix.Scaling(1.0f / 9, 1.0f, 1.0f) * Matrix.Translation(-1.0f - 2 / 9.0f, 0, 0.9f);
            this.ToolBarLeft.Draw(e.device);
            // Stretches x by 80/6 first; at angle 0 a point at x = 0 goes to 6.65, then -4.35,
            // then about -0.483 after the final ninth scaling.
            e.device.Transform.Projection = Matrix.Scaling(80.0f / 6, 1.0f, 1.0f) * Matrix.Translation(6.65f, 0.0f, 0.0f) * Matrix.RotationZ((DeviceManager.GetCamera(2) as MenuCamera).ToolBarAngle * (float)Math.PI / 180) * Matrix.Translation(-11, 0, 0.9f) * Matrix.Scaling(1.0f / 9.0f, 1.0f, 1.0f);
            this.ToolBarCenter.Draw(e.device);

            // Starts the roll timer on the first paint with the toolbar at angle 0 that finds it
            // neither moving nor open.
            if (!this.Moving && !this.Open && (DeviceManager.GetCamera(2) as MenuCamera).ToolBarAngle == 0)
            {
                this.StartRollingTime = System.Environment.TickCount;
                this.Moving = true;
            }
         }


        void TitleBar_OnCreate(object sender, DeviceEventArgs e)
        {
            this.font = new Font(e.device, new System.Drawing.Font("Arial", 14));

            Rectangle a = this.font.MeasureString(null, "DXRubik", DrawTextFormat.Left, Color.Black);
            // Centers the title on x = 300 the same way RubikText is centered on 100.
            TitlePostion = new Rectangle(300 - a.Width / 2, 0, a.Width, a.Height);

            TitleBarCenter = new FileMesh();
            // The model paths are relative, so they resolve against the process's current
            // directory.
            TitleBarCenter.LoadFromFile(e.device, @"Models/TitleBarRight.x");
            ToolBarLeft = new FileMesh();
            ToolBarLeft.LoadFromFile(e.device, @"Models/ToolBarLeftCurve.x");
            ToolBarCenter = new FileMesh();
            ToolBarCenter.LoadFromFile(e.device, @"Models/ToolBarCenter.x");
        }

        private void UpdateMovement()
        {
            if (this.Moving)
                if (this.StartRollingTime != 0)
                {
                    // StartRollingTime is a float, so this is float division: 1000 ms elapsed
                    // gives 4, and the 13.27 cap is reached after about 3318 ms.
                    this.ToolBarScaling = (System.Environment.TickCount - this.StartRollingTime) / 250;
                    // Open is never cleared in this class, so once the cap is hit the paint check
                    // never restarts the roll.
                    if (this.ToolBarScaling >= 13.27f)
                    {
                        this.ToolBarScaling = 13.27f;
                        this.Moving = false;
                        this.Open = true;
                        this.StartRollingTime = 0f;
                    }
                }
        }
        private float TransformX(float x)
        {
            // Maps x = 200 to 0, 0 to -1 and 400 to 1.
            return (x - 200.0f) / 200.0f;
        }

        private float TransformY(float y)
        {
            // Maps y = 15 to 0, 0 to 1 and 30 to -1, flipping the axis.
            return (15.0f - y) / 15.0f;
        }

        /// <summary>
        /// Saves the main camera's cube history to the .dxr file chosen in the save dialog.
        /// </summary>
        public void SaveGame()
        {
            // Nothing is written unless the dialog returns OK.
            if (sfd.ShowDialog() == DialogResult.OK)
                SaveGame(sfd.FileName);
        }
        public void SaveGame(string fileName)
        {
            // The file holds only the first entry of the cube's OrientationsHistory, and any
            // existing content is replaced.
            System.IO.File.WriteAllText(fileName, (DeviceManager.GetCamera(0) as MainCamera).rc.OrientationsHistory[0]);
        }
        /// <summary>
        /// Replays the .dxr file chosen in the open dialog on the main camera's cube.
        /// </summary>
        public void OpenGame()
        {
            // Nothing is read unless the dialog returns OK.
            if (ofd.ShowDialog() == DialogResult.OK)
                OpenGame(ofd.FileName);
        }
        public void OpenGame(string fileName)
        {
            // Reads the whole file as one string and passes it, with the main camera's cube, to
            // FileRestore.RestoreFile.
            FileRestore.RestoreFile((DeviceManager.GetCamera(0) as MainCamera).rc, System.IO.File.ReadAllText(fileName));
        }

        private void about_OnPainted(object sender, DeviceEventArgs e)
        {
            this.BigFont.DrawText(null, "DXRubik", RubikText, DrawTextFormat.WordBreak, Color.Black);
            // The credits wrap inside a 190 by 170 area starting at (5, 25), and the two leading
            // line breaks push them below the title drawn just above.
            this.SmallFont.DrawText(null, "\n\nProgramming, Design: Jordan Example" +
                                          "\nLittle help with the math: Casey Example", new Rectangle(5, 25, 190, 170), DrawTextFormat.WordBreak, Color.Black);
        }
    }
}
