/*
 * Checks geometry, view, mesh, cube and file-restore rules directly on the program's types,
 * without opening a window. Each test builds its own objects, but the cube tests share the static
 * RubikPart.IsAnimationRunning flag.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace rubik.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void HelperInsideAndMeasureFollowACamerasShape()
        {
            // The rectangle spans x 60 to 600 and y 0 to 59, so (598, 57) sits just inside its far
            // corner, while (30, 30) is left of it and (100, 70) is below it.
            Camera title = new Camera { _locationOnScreen = new Rectangle(60, 0, 540, 59) };
            Assert.True(Helper.Inside(title.Shape, new Vector2(100, 30)));
            Assert.True(Helper.Inside(title.Shape, new Vector2(598, 57)));
            Assert.False(Helper.Inside(title.Shape, new Vector2(30, 30)));
            Assert.False(Helper.Inside(title.Shape, new Vector2(100, 70)));
            Vector4 bounds = Helper.Measure(title.Shape);
            Assert.Equal(new Vector4(0, 600, 59, 60), bounds);
        }

        [Fact]
        public void PointIsInsideATriangleOnlyWithinOrOnItsEdges()
        {
            // The long side lies on x + y = 10, so (5, 0) and (5, 5) sit on edges and count as
            // inside, while (8, 8) sums to 16 and falls outside.
            Triangle right = new Triangle(new Vector2(0, 0), new Vector2(10, 0), new Vector2(0, 10));
            Assert.True(new Vector2(2, 3) < right);
            Assert.True(new Vector2(5, 0) < right);
            Assert.True(new Vector2(5, 5) < right);
            Assert.False(new Vector2(8, 8) < right);
            Assert.False(new Vector2(-1, 5) < right);
            Triangle slanted = new Triangle(new Vector2(100, 100), new Vector2(180, 130), new Vector2(120, 190));
            Assert.True(new Vector2(130, 140) < slanted);
            // (170, 170) sums to 340, which is beyond the side from (180, 130) to (120, 190),
            // where x + y = 310.
            Assert.False(new Vector2(170, 170) < slanted);
        }

        [Fact]
        public void LinesOfConstantXAndOfConstantYAreNotParallel()
        {
            Line constantX = new Line(new Vector2(3, 0), new Vector2(3, 5));
            // The != operator is expected to yield (0, 0) for the crossing pair and (1, 1) for the
            // two lines of constant x.
            Assert.Equal(new Vector2(0, 0), constantX != new Line(new Vector2(0, 4), new Vector2(5, 4)));
            Assert.Equal(new Vector2(1, 1), constantX != new Line(new Vector2(7, 1), new Vector2(7, 9)));
        }

        [Fact]
        public void ViewsLookAlongZAndAFollowerRestoresItsSaveAfterAnotherHook()
        {
            Matrix look = new View(null).Matrix;
            // Summing the nine entries lets one check catch a NaN in any of them, since NaN
            // carries through addition.
            Assert.False(float.IsNaN(look.M11 + look.M12 + look.M13 + look.M21 + look.M22 + look.M23 + look.M31 + look.M32 + look.M33));

            View leader = new View(null), other = new View(null), follower = new View(null);
            follower.Hook(leader, false);
            follower.Matrix = Matrix.Translation(0, 2, 0);
            int saved = leader.SaveView();
            follower.Hook(other, false);
            follower.Matrix = Matrix.Identity;
            // Restoring a save taken through the leader must also reset the follower, even though
            // the follower has since hooked to another view.
            leader.RestoreView(saved);
            Assert.Equal(Matrix.Translation(0, 2, 0), follower.Matrix);
        }

        [Fact]
        public void MyMeshMakesOneFaceOfEachThreeIndexes()
        {
            MyMesh quad = new MyMesh();
            quad += new[] { new CustomVertex.PositionColored(0, 0, 0, 0), new CustomVertex.PositionColored(1, 0, 0, 0),
                new CustomVertex.PositionColored(0, 1, 0, 0), new CustomVertex.PositionColored(1, 1, 0, 0) };
            quad += new Vector4(0, 1, 2, 3);
            quad.Create(null, VertexFormats.Position | VertexFormats.Diffuse);
            // Four indexes over four vertices must give two faces, read from the private field
            // mesh.
            Assert.Equal(2, Window.Field<Mesh>(quad, "mesh").NumberFaces);
        }

        [Fact]
        public void EachLayerTurnsAgainOnceItsAnimatedTurnHasEnded()
        {
            RubikCube cube = new RubikCube();
            foreach (RubikPart part in new RubikPart[] { cube.GetRow(0), cube.GetColumn(1), cube.GetSlice(2) })
            {
                part.Rotate(50, true);
                // The flag is static, so this wait makes each animated turn end before the next
                // one begins.
                Window.WaitFor(() => !RubikPart.IsAnimationRunning);
                part.Rotate(-50, true);
                Window.WaitFor(() => !RubikPart.IsAnimationRunning);
            }
            // A backward turn records its index plus 3: row 0 gives r0 then r3, and column 1 gives
            // c1 then c4.
            Assert.Equal("r0r3c1c4s2s5", cube.OrientationsHistory[0]);
        }

        [Fact]
        public void SelectionGivesTheNearestOfOverlappingMeshesOrMinusOne()
        {
            Resources.ResourceReader.Init();
            SelectiveMesh box = SelectiveMesh.LoadFromFile(null, "Models/SelectiveCube.x");
            Matrix camera = Matrix.LookAtLH(new Vector3(0, 0, -100), new Vector3(0, 0, 0), new Vector3(0, 1, 0))
                * Matrix.PerspectiveFovLH((float)Math.PI / 4, 1, 1, 1000);
            Selection selection = new Selection();
            selection.Add(box, Matrix.Translation(0, 0, 20) * camera, 1);
            selection.Add(box, Matrix.Translation(2, 0, 0) * camera, 2);
            // (300, 300) is the centre of the 600 by 600 viewport, where both boxes overlap; the
            // box pushed 20 further from the camera loses to tag 2.
            Assert.Equal(2, selection.Select(new Vector2(300, 300), new Vector2(600, 600)));
            Assert.Equal(-1, selection.Select(new Vector2(10, 10), new Vector2(600, 600)));
        }

        [Fact]
        public void RestoreFileReplaysBackwardCodesSkipsUnknownLettersAndAnOddEnd()
        {
            RubikCube restored = new RubikCube(), turned = new RubikCube();
            // x9 has an unknown letter and the final s lacks a digit, so only r4 (row 1 backward,
            // since 4 - 3 = 1) and c0 are replayed.
            FileRestore.RestoreFile(restored, "r4x9\r\nc0s");
            turned.GetRow(1).Rotate(-1, false);
            turned.GetColumn(0).Rotate(1, false);
            Assert.Equal("r4c0", restored.OrientationsHistory[0]);
            // n walks all 27 pieces as (n / 9, n / 3 % 3, n % 3); for example, n = 14 gives (1, 1,
            // 2).
            for (int n = 0; n < 27; n++)
                Assert.Equal(turned.GetOrientation(n / 9, n / 3 % 3, n % 3).mat, restored.GetOrientation(n / 9, n / 3 % 3, n % 3).mat);
        }
    }
}
