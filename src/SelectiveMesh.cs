/*
 * Keeps a CPU copy of a mesh's vertex positions and triangle indices for mouse picking. Loading
 * reads a mesh from the resource reader, copies its positions and indices, and disposes the
 * Direct3D mesh. Inside projects every vertex with the given matrix, tests each indexed triangle
 * against the point, and reports the depth of the nearest hit triangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace rubik
{
    class SelectiveMesh: ISelectable
    {
        public Vector3[] VertexBuffer;
        public int[] IndexBuffer;
        protected SelectiveMesh(){}
        public void Inside(Vector2 point, Vector2 ProjectionSpace, Matrix Projection, out bool IsInside, out float z )
        {
            Vector3[]NewVertexArray=UDXHelper.ProjectVector3s(VertexBuffer,ProjectionSpace, Projection);
            List<Triangle3d> triangles=new List<Triangle3d>();
            IsInside = false;
            z = 0;
            for (int i = 0; i < IndexBuffer.Length / 3; i++)
            {
                // Triangles that have any negative index are skipped.
                if (IndexBuffer[i * 3] >= 0 && IndexBuffer[i * 3 + 1] >= 0 && IndexBuffer[i * 3 + 2] >= 0)
                {
                    Triangle3d triangle = new Triangle3d(NewVertexArray[IndexBuffer[i * 3]], NewVertexArray[IndexBuffer[i * 3 + 1]], NewVertexArray[IndexBuffer[i * 3 + 2]]);
                    // The < operator between the point and a Triangle3d serves as the hit test for
                    // each projected triangle.
                    if (point < triangle)
                    {
                        triangles.Add(triangle);
                        IsInside = true;
                    }
                }
            }
            if (IsInside)
            {
                triangles.Sort(SortByZ);
                // Each triangle's depth is its largest vertex z, and the hit with the smallest
                // such value wins; for example, triangles with maximum z of 0.4 and 0.7 give z =
                // 0.4.
                z = Math.Max(triangles[0].P0.Z, Math.Max(triangles[0].P1.Z, triangles[0].P2.Z));
            }
        }
        int SortByZ(Triangle3d a, Triangle3d b)
        {
            float z1, z2;
            z1 = Math.Max(a.P0.Z, Math.Max(a.P1.Z, a.P2.Z));
            z2 = Math.Max(b.P0.Z, Math.Max(b.P1.Z, b.P2.Z));
            if (z1 < z2)
                return -1;
            else
                if (z1 == z2)
                    return 0;
                else
                    return 1;
        }
        public static SelectiveMesh LoadFromFile(Microsoft.DirectX.Direct3D.Device device, string FileName)
        {
            SelectiveMesh ReturnValue=new SelectiveMesh();
            // The stream is closed right after Mesh.FromStream has read it.
            System.IO.Stream stream = (System.IO.Stream)Resources.ResourceReader.GetResource(FileName);
            Mesh TempMesh = Mesh.FromStream(stream, MeshFlags.Managed, device);
            stream.Close();
            ReturnValue.LoadInsideData(TempMesh);
            TempMesh.Dispose();
            return ReturnValue;
        }
        protected void LoadInsideData(Mesh TempMesh)
        {
            CustomVertex.PositionNormalTextured[] vertexurv = new CustomVertex.PositionNormalTextured[TempMesh.NumberVertices];
            // Vertices are read using the PositionNormalTextured layout, so the mesh's vertex
            // format must match it; a mesh with no vertices throws at vertexurv[0].
            vertexurv = (CustomVertex.PositionNormalTextured[])TempMesh.LockVertexBuffer(vertexurv[0].GetType(), LockFlags.ReadOnly, vertexurv.Length);
            TempMesh.UnlockVertexBuffer();
            VertexBuffer = new Vector3[vertexurv.Length];
            for (int i = 0; i < vertexurv.Length; i++)
            {
                VertexBuffer[i] = vertexurv[i].Position;
            }
            // The index count is the buffer size divided by the index width; a 16-bit buffer of 72
            // bytes gives 36 indices, or 12 triangles. The values are then read as 16-bit shorts
            // and widened to int.
            short[] indeces = new short[TempMesh.IndexBuffer.Description.Size / (TempMesh.IndexBuffer.Description.Is16BitIndices ? 2 : 4)];
            indeces = (short[])TempMesh.LockIndexBuffer(indeces[0].GetType(), LockFlags.ReadOnly, indeces.Length);
            TempMesh.UnlockIndexBuffer();
            IndexBuffer = new int[indeces.Length];
            for (int i = 0; i < indeces.Length; i++)
            {
                IndexBuffer[i] = indeces[i];
            }
        }
    }
}
