using System.Windows.Forms;

namespace rubik
{
    /// <summary>
    /// A mouse move with Inside telling whether the pointer is over the camera that gets it; the
    /// other cameras get the same move with Inside false.
    /// </summary>
    class MouseMoveEventArgs : MouseEventArgs
    {
        public bool Inside;
        public MouseMoveEventArgs(MouseButtons button, int clicks, int x, int y, int delta, bool inside)
            : base(button, clicks, x, y, delta)
        {
            Inside = inside;
        }
    }
}
