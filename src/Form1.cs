/*
 * Hosts the fixed-size render window. The constructor loads resources, sets up the Direct3D device
 * through DeviceManager and registers a main camera, then a menu camera. Painting is handed to
 * DeviceManager, and the window keeps invalidating itself to redraw.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    public class Form1 : Form, IWindowClosedDelegate
    {
        private System.ComponentModel.IContainer components = null;
        Device device;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 630);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "Rubik";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        public event EventHandler Closed;

        public Form1()
        {
            rubik.Resources.ResourceReader.Init();
            InitializeComponent();
            // An empty handler means raising Closed never meets a null event.
            Closed += delegate { };
            // The form does not erase its background; the device output covers the client area.
            this.SetStyle(ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);

            bool FullScreen = false;
            

            DeviceManager.ManageDevice(device);
            // The client size is set before the device is created, so the device starts at 600 by
            // 630.
            ClientSize = new Size(600, 630);
            DeviceManager.InitilizeDevice(this, FullScreen);
            MainCamera c = new MainCamera(this, FullScreen);
            DeviceManager.AddCamera(c);

            MenuCamera m = new MenuCamera(this);
            DeviceManager.AddCamera(m);

            // A Windows Forms timer invalidates the form on each tick, which gives a continuous
            // render loop and lets other windows paint between ticks.
            System.Windows.Forms.Timer repaint = new System.Windows.Forms.Timer();
            repaint.Interval = 1;
            repaint.Tick += delegate { this.Invalidate(); };
            repaint.Start();
        }
        private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Close();
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            DeviceManager.ForcePaint();
        }
        protected override void OnClosed(System.EventArgs e)
        {
            // Listeners are told before the base close handling runs.
            Closed(this, e);
            base.OnClosed(e);
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }
    }
}
