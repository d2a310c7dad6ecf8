/*
 * Defines a camera whose screen area is an axis-aligned rectangle. Setting that rectangle rebuilds
 * the camera's on-screen shape as two triangles and maps the full texture onto them. The drawing
 * and hit testing elsewhere use that shape.
 */
namespace rubik
{
    using Microsoft.DirectX;
    using System.Drawing;

    class Camera : ShapedCamera
    {
        private Rectangle _los;
        public Rectangle _locationOnScreen
        {
            get
            {
                return _los;
            }
            set
            {
                {
                    _los = value;

                    // Six vertices form two triangles: the top-left, bottom-left and top-right
                    // corners, then the bottom-left, top-right and bottom-right corners. Assigning
                    // Shape runs ShapedCamera's setter, which sets Width and Height; for the
                    // rectangle (0,0,60,59) that gives 59 and 58.
                    Shape = new Vector2[] { new Vector2(_los.X, _los.Y),
                                            new Vector2(_los.X,_los.Y+_los.Height),
                                            new Vector2(_los.X+_los.Width, _los.Y),
                                            new Vector2(_los.X, _los.Y + _los.Height),
                                            new Vector2(_los.X + _los.Width, _los.Y),
                                            new Vector2(_los.X+_los.Width, _los.Y+_los.Height)};
                    // This replaces the UV map that the Shape setter just computed, so the corners
                    // map to the exact 0 and 1 texture edges.
                    UVMap = new Vector2[] {new Vector2(0,0),
                                            new Vector2(0,1),
                                            new Vector2(1,0),
                                            new Vector2(0,1),
                                            new Vector2(1,0),
                                            new Vector2(1,1)};
                }

            }
        }
    }
}
