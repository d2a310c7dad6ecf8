/*
 * Collects pre-transformed, colored, textured vertices and 16-bit indices through overloaded +
 * operators, then copies them into arrays in Create and draws them as an indexed triangle list.
 * Create must run after all additions and before DrawSubset, because drawing reads only those
 * arrays and the device and texture stored by Create. Additions made after Create are not drawn
 * until Create is called again.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Windows.Forms;

namespace rubik
{
    class MyMeshTransformed
    {
        List<CustomVertex.TransformedColoredTextured> verts;
        List<short> Indexes;
        CustomVertex.TransformedColoredTextured[] averts;
        short[] aindixes;
        Device device;
        Texture texture;

        public MyMeshTransformed()
        {
            verts = new List<CustomVertex.TransformedColoredTextured>();
            Indexes = new List<short>();
        }
        /// <summary>
        /// Each + overload changes and returns the same mesh, so a chain of additions builds one
        /// mesh rather than copies.
        /// </summary>
        public static MyMeshTransformed operator +(MyMeshTransformed mesh, CustomVertex.TransformedColoredTextured[] vertexes)
        {
            mesh.verts.AddRange(vertexes);
            return mesh;
        }
        public static MyMeshTransformed operator +(MyMeshTransformed mesh, CustomVertex.TransformedColoredTextured vertex)
        {
            mesh.verts.Add(vertex);
            return mesh;
        }
        public static MyMeshTransformed operator +(MyMeshTransformed mesh, short[] indexes)
        {
            mesh.Indexes.AddRange(indexes);
            return mesh;
        }
        public static MyMeshTransformed operator +(MyMeshTransformed mesh, short index)
        {
            mesh.Indexes.Add(index);
            return mesh;
        }
        public static MyMeshTransformed operator +(MyMeshTransformed mesh, Vector4 Rectangle)
        {
            // The four components hold vertex indices, and the six indices form triangles (Y,Z,X)
            // and (Y,Z,W) that share the Y–Z edge; for example (0,1,2,3) adds 1,2,0,1,2,3. Each
            // component is truncated to a short.
            return mesh + new short[] { (short)Rectangle.Y, (short)Rectangle.Z,(short)Rectangle.X, (short)Rectangle.Y, (short)Rectangle.Z, (short)Rectangle.W } ;
        }
        public void Create(Device device, Texture Texture)
        {
            averts = new CustomVertex.TransformedColoredTextured[verts.Count];
            aindixes = new short[Indexes.Count];
            verts.CopyTo(averts);
            Indexes.CopyTo(aindixes);
            this.device = device;
            this.texture = Texture;
        }
        public void DrawSubset(int attribute)
        {
            device.SetTexture(0, texture);
            device.VertexFormat = CustomVertex.TransformedColoredTextured.Format;
            // The primitive count is the index count divided by three with integer division, so 12
            // indices draw 4 triangles and leftover indices that do not fill a triangle are not
            // drawn.
            device.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, averts.Length, aindixes.Length / 3, aindixes, true, averts);
        }
    }
}
