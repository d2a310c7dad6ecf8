/*
 * Keeps the 27 pieces of the cube as a 3×3×3 grid of Orientation objects indexed [x, y, z],
 * together with a one-entry string array that holds the move history. Rows, columns and slices are
 * handed out as RubikPart objects that share both the grid and the history array, so turning them
 * changes this cube directly. Equality walks the grid entry by entry.
 */
using System;

namespace rubik
{
    class RubikCube
    {
        private Orientation[,,] Orientations;
        /// <summary>
        /// A one-element array used as a shared box: parts append to element 0 and the cube sees
        /// the new text without any copy back.
        /// </summary>
        public string[] OrientationsHistory;

        public Orientation GetOrientation(int x, int y, int z) { return Orientations[x, y, z]; }
        public RubikCube()
        {
            Orientations = new Orientation[3, 3, 3];
            OrientationsHistory = new string[1];
            OrientationsHistory[0] = "";
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // Every piece starts unrotated.
                        Orientations[i, j, k] = new Orientation(Microsoft.DirectX.Matrix.Identity);
                    }
                }
            }
        }
        public void Reset()
        {
            // Ignored while any animation runs, so a timer never finishes its turn on a grid this
            // method is about to drop.
            if (RubikPart.IsAnimationRunning == true)
                return;
            // New arrays rather than cleared ones: parts obtained before Reset keep the old grid
            // and history and no longer affect this cube.
            Orientations = new Orientation[3, 3, 3];
            OrientationsHistory = new string[1];
            OrientationsHistory[0] = "";
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        Orientations[i, j, k] = new Orientation(Microsoft.DirectX.Matrix.Identity);
                    }
                }
            }
        }
        /// <summary>
        /// Row r fixes the y index, column c fixes x and slice s fixes z; the numbers must be 0 to
        /// 2 for the grid indexing in the parts to work.
        /// </summary>
        public RubikRow GetRow(int r)
        {
            return new RubikRow(Orientations, OrientationsHistory, r);
        }
        public RubikColumn GetColumn(int c)
        {
            return new RubikColumn(Orientations, OrientationsHistory, c);
        }
        public RubikSlice GetSlice(int s)
        {
            return new RubikSlice(Orientations, OrientationsHistory, s);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RubikCube)) return false;
            RubikCube b = obj as RubikCube;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // Orientation defines no equality of its own, so this compares references:
                        // two cubes match only when they hold the very same piece objects.
                        if (Orientations[i, j, k] != b.Orientations[i, j, k])
                            return false;
                    }
                }
            }
            return true;
        }
        public static bool operator ==(RubikCube a, RubikCube b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(RubikCube a, RubikCube b)
        {
            return !a.Equals(b);
        }
        /// <summary>
        /// Compares against a bare grid; RubikPart.Is uses this to check that a part still shares
        /// this cube's current grid.
        /// </summary>
        public static bool operator ==(RubikCube a, Orientation[,,] Orientations)
        {
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        if (a.Orientations[i, j, k] != Orientations[i, j, k])
                            return false;
                    }
                }
            }
            return true;
        }
        public static bool operator !=(RubikCube a, Orientation[,,] Orientations)
        {
            return !(a == Orientations);
        }
    }
}
