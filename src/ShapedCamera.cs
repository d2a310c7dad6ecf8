/*
 * Replaces the base Shape property. Setting a shape derives Width and Height from its bounds and
 * computes a default UV map that spreads the texture over that bounding box.
 */
using Microsoft.DirectX;

namespace rubik
{
    class ShapedCamera : ControlledCamera
    {
        public new Vector2[] Shape
        {
            get { return _Shape; }
            set
            {
                _Shape = value;

                Microsoft.DirectX.Vector4 s = Helper.Measure(_Shape);

                // As used here, W and Y bound the horizontal extent and X and Z the vertical one;
                // one is subtracted from each span, so a 0..60 span gives a width of 59.
                float WidthEuqalizer = (s.Y - s.W) - 1;
                float HeightEuqalizer = (s.Z - s.X) - 1;
                Width = (int)WidthEuqalizer;
                Height = (int)HeightEuqalizer;
                UVMap = new Vector2[_Shape.Length];
                for (int i = 0; i < _Shape.Length; i++)
                {
                    UVMap[i] = new Vector2((_Shape[i].X-s.W) / WidthEuqalizer, (_Shape[i].Y - s.X) / HeightEuqalizer);
                }
            }
        }
    }
}
