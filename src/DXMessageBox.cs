/*
 * Shows a text box in the Direct3D window, sized to fit its message. Show measures the text with
 * an Arial 14 font, pads it by the window's base size and builds the window at the given point;
 * the painted handler then draws the message inside.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;

namespace rubik
{
    class DXMessageBox : DXWindow
    {
        string title;
        string message;
        private DXMessageBox(Device device, Matrix mat, string Title, string Message)
            : base(device, mat)
        {
            this.title = Title;
            this.message = Message;
            this.Title = title;
            // Registered in the constructor, so every box draws its text when painted.
            OnPainted += new EventHandler<DeviceEventArgs>(DXMessageBox_OnPainted);
        }
        public static void Show(Device device, float X, float Y, string Message, string Title)
        {
            System.Drawing.Font GdiFont = new System.Drawing.Font("Arial", 14);
            Microsoft.DirectX.Direct3D.Font Font = new Microsoft.DirectX.Direct3D.Font(device, GdiFont);
            Rectangle TextSize = Font.MeasureString(null, Message, DrawTextFormat.None, 0);
            // Both fonts serve only this measurement.
            Font.Dispose();
            GdiFont.Dispose();
            // The width adds BaseSize.X plus 10 for the left text offset, and the height adds
            // BaseSize.Y.
            TextSize = new Rectangle(0, 0, TextSize.Width + (int)DXWindow.BaseSize.X + 10, TextSize.Height + (int)DXWindow.BaseSize.Y);
            new DXMessageBox(device, DXWindow.CreateWindowMatrix(new Vector2(X, Y), new Vector2(TextSize.Width, TextSize.Height)), Title,Message);
        }
        void DXMessageBox_OnPainted(object sender, DeviceEventArgs e)
        {
            // The message is drawn in black at offset 10, 31 with the inherited font.
            font.DrawText(null, message, 10, 31, System.Drawing.Color.Black);
        }
    }
}
