/*
 * Drives the game through the shared window. Clicks and drags land at fixed pixel positions, and
 * results are read from the cube's history string, the picked and selected piece fields, the
 * toolbar angle and the camera list. Tests run in name order with Exit last and share one cube,
 * view and toolbar. For that reason, RollDown, the try/finally blocks and the removed handlers put
 * back the state that later tests rely on.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.DirectX;
using Xunit;

namespace rubik.Tests
{
    /// <summary>
    /// The jobs, run in the program's window through the Form's own mouse events.
    /// </summary>
    [TestCaseOrderer("rubik.Tests.ExitLast", "rubik.Tests")]
    public class WindowTests : IClassFixture<Window>
    {
        readonly Window w;
        public WindowTests(Window window) { w = window; }

        MenuCamera Menu { get { return (MenuCamera)DeviceManager.GetCamera(2); } }
        string History { get { return w.Main.rc.OrientationsHistory[0]; } }
        /// <summary>
        /// HX, HY and HZ, and below them SX, SY and SZ, are read by name from the main camera as
        /// three indexes each.
        /// </summary>
        int[] Picked { get { return new[] { "HX", "HY", "HZ" }.Select(f => Window.Field<int>(w.Main, f)).ToArray(); } }
        int[] Selected { get { return new[] { "SX", "SY", "SZ" }.Select(f => Window.Field<int>(w.Main, f)).ToArray(); } }

        void RollDown()
        {
            // An angle of 0 is treated as rolled down, the state in which the toolbar buttons at y
            // 45 are clicked; the menu button at (30, 30) toggles it.
            if (Menu.ToolBarAngle != 0)
                w.Click(30, 30);
            Window.WaitFor(() => Menu.ToolBarAngle == 0);
        }
        void Drag(int fromX, int toX, int y)
        {
            w.MoveTo(fromX, y);
            // Press, move with the left button held, and release all run in one Invoke, so nothing
            // else runs on the UI thread between them.
            w.Do(() => { w.Form.Down(fromX, y); w.Form.Hover(toX, y, MouseButtons.Left); w.Form.Up(toX, y); });
        }
        static Matrix[] Pieces(RubikCube cube)
        {
            return Enumerable.Range(0, 27).Select(n => cube.GetOrientation(n / 9, n / 3 % 3, n % 3).mat).ToArray();
        }

        [Fact]
        public void StartBuildsTheCamerasAndPaints()
        {
            Assert.IsType<MainCamera>(DeviceManager.GetCamera(0));
            Assert.IsType<TitleBar>(DeviceManager.GetCamera(1));
            Assert.IsType<MenuCamera>(DeviceManager.GetCamera(2));
            w.Do(DeviceManager.ForcePaint);
            Assert.Empty(w.Errors);

            // A device reset reaches every camera, though all were added after the device was made.
            int resets = 0;
            EventHandler<DeviceEventArgs> counter = delegate { resets++; };
            w.Do(() =>
            {
                for (int i = 0; i < 3; i++)
                    DeviceManager.GetCamera(i).OnReset += counter;
                // Raises the device's DeviceReset handler directly by reading its backing field,
                // then removes the counter in the same Invoke so that later resets are not
                // counted.
                Window.Field<EventHandler>(DeviceManager.Device, "DeviceReset")(DeviceManager.Device, EventArgs.Empty);
                for (int i = 0; i < 3; i++)
                    DeviceManager.GetCamera(i).OnReset -= counter;
            });
            Assert.Equal(3, resets);
        }

        [Fact]
        public void LeftDragTurnsTheViewAndStaysTurned()
        {
            w.MoveTo(390, 411);
            // (390, 411) hovers piece (2, 1, 1) in the starting view; a 60 pixel drag along y 600
            // turns the view so another piece is under the pointer, and the reverse drag brings
            // the first one back.
            Assert.Equal(new[] { 2, 1, 1 }, Picked);
            Drag(30, 90, 600);
            w.MoveTo(390, 411);
            Assert.NotEqual(new[] { 2, 1, 1 }, Picked);
            Drag(90, 30, 600);
            w.MoveTo(390, 411);
            Assert.Equal(new[] { 2, 1, 1 }, Picked);
        }

        [Fact]
        public void ClickOnAFaceCentreAndAnArrowTurnsThatLayer()
        {
            w.Click(300, 255);
            Assert.Equal(new[] { 1, 2, 1 }, Selected);
            string before = History;
            w.MoveTo(114, 340);
            // HA reads 0 over the arrow at (114, 340); clicking the arrow turns row 0 with
            // animation, so the wait needs both r0 appended and the animation over.
            Assert.Equal(0, Window.Field<int>(w.Main, "HA"));
            w.Click(114, 340);
            Window.WaitFor(() => History == before + "r0" && !RubikPart.IsAnimationRunning);
        }

        [Fact]
        public void ClickOnAnotherPieceSelectsTheFaceUnderThePointer()
        {
            Matrix start = Window.Field<Matrix>(w.Main, "rotation");
            // A half turn about (1, -1, 0) that shows the -Y, -X and +Z faces where +X, +Y and -Z were.
            Matrix back = new Matrix { M12 = -1, M21 = -1, M33 = -1, M44 = 1 } * start;
            var faces = new[]
            {
                new { View = start, Corner = new Vector3(11, 11, -11), Normal = new Vector3(0, 1, 0), Face = new[] { 1, 2, 1 } },
                new { View = start, Corner = new Vector3(11, 11, -11), Normal = new Vector3(1, 0, 0), Face = new[] { 2, 1, 1 } },
                new { View = start, Corner = new Vector3(11, 11, -11), Normal = new Vector3(0, 0, -1), Face = new[] { 1, 1, 0 } },
                new { View = back, Corner = new Vector3(-11, -11, 11), Normal = new Vector3(0, -1, 0), Face = new[] { 1, 0, 1 } },
                new { View = back, Corner = new Vector3(-11, -11, 11), Normal = new Vector3(-1, 0, 0), Face = new[] { 0, 1, 1 } },
                new { View = back, Corner = new Vector3(-11, -11, 11), Normal = new Vector3(0, 0, 1), Face = new[] { 1, 1, 2 } },
            };
            try
            {
                foreach (var f in faces)
                {
                    Window.SetField(w.Main, "rotation", f.View);
                    Matrix camera = f.View * Window.Field<View>(w.Main, "view").Matrix * Window.Field<Matrix>(w.Main, "Projection");
                    // Each point lies 5 units out from a corner piece along the face normal, for
                    // example (11, 16, -11) for +Y, and is projected into the 600 by 600 view.
                    Vector3 p = UDXHelper.ProjectVector3(new Vector3(f.Corner.X + f.Normal.X * 5, f.Corner.Y + f.Normal.Y * 5, f.Corner.Z + f.Normal.Z * 5),
                        new Vector2(600, 600), camera);
                    // Adding 59 turns the view's y into the window's y.
                    w.Click((int)p.X, (int)p.Y + 59);
                    Assert.Equal(f.Face, Selected);
                }
            }
            finally
            {
                // Puts the starting view back even when an assertion fails, so later tests pick
                // pieces against the original view.
                Window.SetField(w.Main, "rotation", start);
            }
        }

        [Fact]
        public void MenuButtonRollsTheToolbarDownAndUp()
        {
            // The toolbar toggles between 0 and 35.5, so two clicks return it to where it started.
            float from = Menu.ToolBarAngle, to = from == 0 ? 35.5f : 0;
            w.Click(30, 30);
            Window.WaitFor(() => Menu.ToolBarAngle == to);
            w.Click(30, 30);
            Window.WaitFor(() => Menu.ToolBarAngle == from);
        }

        [Fact]
        public void ShuffleMakesFiftyRecordedTurns()
        {
            RollDown();
            string before = History;
            w.Click(240, 45);
            // Each turn adds a letter and a digit, so 50 turns add 100 characters; the regex then
            // allows only forward codes 0 to 2.
            Window.WaitFor(() => History.Length == before.Length + 100 && !RubikPart.IsAnimationRunning, 60000);
            Assert.Matches("^([rcs][0-2]){50}$", History.Substring(before.Length));
        }

        [Fact]
        public void ResetGivesASolvedCubeWithNoHistory()
        {
            RollDown();
            w.Do(() => w.Main.rc.GetColumn(1).Rotate(50, false));
            w.Click(320, 45);
            Assert.Equal("", History);
            Assert.All(Pieces(w.Main.rc), m => Assert.Equal(Matrix.Identity, m));
        }

        [Fact]
        public void AboutOpensADraggableWindowThatItsXCloses()
        {
            RollDown();
            w.Click(400, 45);
            About about = Assert.IsType<About>(DeviceManager.GetCamera(3));
            // The field is read through typeof(DXWindow) because Window.Field searches only
            // About's own type; the handler list must hold About's painted handler alone.
            Delegate painted = (Delegate)typeof(DXWindow).GetField("painted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(about);
            Assert.Equal("about_OnPainted", painted.GetInvocationList().Single().Method.Name);
            Assert.Equal("About", about.Title);
            w.Do(DeviceManager.ForcePaint);

            Vector2 corner = about.Shape[0];
            w.MoveTo(250, 225);
            w.Do(() => { w.Form.Down(250, 225); w.Form.Hover(280, 245, MouseButtons.Left); w.Form.Up(280, 245); });
            // Dragging from (250, 225) to (280, 245) must move the shape's first corner by (30,
            // 20).
            Assert.Equal(new Vector2(corner.X + 30, corner.Y + 20), about.Shape[0]);

            // The X sits 184 across and 11 down from the moved corner; once the window is closed,
            // camera slot 3 is gone and GetCamera throws.
            w.Click((int)corner.X + 30 + 184, (int)corner.Y - 4 + 20 + 15);
            Assert.Throws<ArgumentOutOfRangeException>(() => DeviceManager.GetCamera(3));
            Assert.Empty(w.Errors);
        }

        [Fact]
        public void OptionsShowsTheOptionsWindow()
        {
            RollDown();
            w.Click(560, 45);
            OptionsForm options = null;
            // No reference to the options form is returned, so it is found in
            // Application.OpenForms, which is read on the UI thread.
            Window.WaitFor(() => (options = w.Get(() => Application.OpenForms.OfType<OptionsForm>().FirstOrDefault())) != null);
            Assert.Equal(new[] { "Save...", "Open..." }, w.Get(() => options.Controls.Cast<Control>().Select(c => c.Text).ToArray()));
            w.Do(options.Close);
        }

        [Fact]
        public void OptionsWindowPaintsWhileTheGameWindowKeepsPainting()
        {
            int optionsPaints = 0, gamePaints = 0;
            OptionsForm options = null;
            EventHandler<DeviceEventArgs> counter = delegate { gamePaints++; };
            w.Do(() =>
            {
                options = new OptionsForm(w.Form);
                options.Paint += delegate { optionsPaints++; };
                options.Show();
                w.Main.OnPaint += counter;
            });
            try
            {
                // Both counters change on the UI thread and are read there through Get; more than
                // 10 game paints show that the render loop kept running while the second form was
                // open.
                Window.WaitFor(() => w.Get(() => optionsPaints > 0 && gamePaints > 10), 5000);
            }
            finally
            {
                // Unhooks the counter and closes the form even after a timeout, so later tests
                // start without them.
                w.Do(() => { w.Main.OnPaint -= counter; options.Close(); });
            }
        }

        [Fact]
        public void SaveThenOpenGivesTheSameCubeAndHistory()
        {
            RubikCube cube = w.Main.rc;
            TitleBar bar = (TitleBar)DeviceManager.GetCamera(1);
            string file = Path.GetTempFileName();
            w.Do(() =>
            {
                cube.Reset();
                cube.GetRow(0).Rotate(50, false);
                // A backward turn of column 2 records c5, so the history becomes r0c5s1.
                cube.GetColumn(2).Rotate(-50, false);
                cube.GetSlice(1).Rotate(50, false);
            });
            string history = History;
            Matrix[] pieces = Pieces(cube);

            w.Do(() => bar.SaveGame(file));
            w.Do(() => { cube.Reset(); bar.OpenGame(file); });
            Assert.Equal("r0c5s1", History);
            Assert.Equal(pieces, Pieces(cube));
            w.Do(() => bar.SaveGame(file));
            // Saving a second time must write exactly the history string, so the file holds
            // nothing but that string.
            Assert.Equal(history, File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void ExitClosesTheWindowAndEndsItsThreads()
        {
            RollDown();
            w.Click(480, 45);
            // Exit ends Application.Run, so the UI thread must finish within 10 seconds and
            // DeviceManager.keyboard must report Stopped; Window.Dispose then skips closing.
            Assert.True(w.Ui.Join(10000));
            Window.WaitFor(() => DeviceManager.keyboard.Stopped);
        }
    }
}
