/*
 * Gathers selectable meshes, each with its own matrix and a caller-chosen index. A pick tests
 * every mesh against the mouse position and returns the index of the hit with the smallest depth,
 * or -1 when nothing is hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace rubik
{
    class Selection
    {
        List<ISelectable> Meshes;
        List<Matrix> Matrixes;
        /// <summary>
        /// Meshes, Matrixes and Indexes are parallel lists kept aligned by Add.
        /// </summary>
        List<int> Indexes;
        public Selection()
        {
            Meshes = new List<ISelectable>();
            Matrixes = new List<Matrix>();
            Indexes = new List<int>();
        }
        public void Add(ISelectable mesh, Matrix matrix,int index)
        {
            Meshes.Add(mesh);
            Matrixes.Add(matrix);
            Indexes.Add(index);
        }
        public int Select(Vector2 Mouse, Vector2 ProjectionSpace)
        {
            List<Pair<float, int>> TemporaryList = new List<Pair<float, int>>();
            for (int i = 0; i < Meshes.Count; i++)
            {
                bool inside; float z;
                Meshes[i].Inside(Mouse, ProjectionSpace, Matrixes[i], out inside, out z);
                if (inside)
                {
                    TemporaryList.Add(new Pair<float, int>(z, Indexes[i]));
                }
            }
            if (TemporaryList.Count == 0) return -1;

            // Ascending z puts the nearest hit first; if hits share the same z, which one comes
            // first is not defined, because List.Sort is unstable.
            TemporaryList.Sort(SortByZ);

            return TemporaryList[0].Second;
        }
        int SortByZ(Pair<float, int> a, Pair<float, int> b)
        {
            if (a.First > b.First)
                return 1;
            else
                if (a.First == b.First)
                    return 0;
                else
                    return -1;
        }
    }
}
