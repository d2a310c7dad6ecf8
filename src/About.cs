using Microsoft.DirectX;

namespace rubik
{
    /// <summary>
    /// The About window: a DXWindow of 200 × 200 in the middle of the scene. TitleBar draws its
    /// text through OnPainted.
    /// </summary>
    class About : DXWindow
    {
        public About()
            : base(DeviceManager.Device, CreateWindowMatrix(new Vector2(200, 215), new Vector2(200, 200)))
        { }
        public void Show()
        {
            Title = "About";
        }
    }
}
