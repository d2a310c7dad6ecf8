/*
 * Wraps a Direct3D mesh loaded from a stream and keeps CPU copies of its vertex positions and
 * index list, so screen-point hit testing can run alongside the GPU mesh used for drawing. Loading
 * fills the mesh, its adjacency, materials and textures, then gives every vertex a
 * half-transparent white colour and sets the same alpha on every texture. Computing normals,
 * converting to pre-transformed vertices, colouring and simplifying each clone the mesh into a new
 * layout, dispose the old one and swap the field, so innerMesh always points to the latest copy.
 * Inside projects the stored positions and reports whether a point hits the mesh and at what
 * depth.
 */
using rubik;
using System;
using System.Drawing.Design;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.DirectInput;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.IO;
using System.Security.Permissions;

namespace rubik
{
    internal class TransformedFileMesh : ISelectable
    {
        protected Microsoft.DirectX.Direct3D.Mesh innerMesh;
        Microsoft.DirectX.Direct3D.Material[] meshMaterials;
        Microsoft.DirectX.Direct3D.Texture[] meshTextures;
        private ExtendedMaterial[] meshExetendedMaterials;
        /// <summary>
        /// Positions copied from the vertex buffer by LoadInsideData; Inside projects these, not
        /// the live buffer.
        /// </summary>
        private Vector3[] verts;
        /// <summary>
        /// Index triples read by LoadInsideData, three per triangle, used by Inside to rebuild
        /// triangles.
        /// </summary>
        private Int16[] Indexes;
        /// <summary>
        /// Adjacency written by LoadFromFile and passed on and renewed by Simplify; it stays null
        /// for meshes wrapped through the implicit conversion.
        /// </summary>
        private Microsoft.DirectX.GraphicsStream adj;
        private Microsoft.DirectX.Direct3D.SimplificationMesh SimplifiedMesh;
        //-----------------------------Basics----------------------------------//
        public static implicit operator Microsoft.DirectX.Direct3D.Mesh(TransformedFileMesh myMesh)
        {
            return myMesh.innerMesh;
        }
        /// <summary>
        /// Wraps an existing mesh without materials, textures or hit-test data, so Draw falls back
        /// to subset 0 with a default material, and Inside needs LoadInsideData first.
        /// </summary>
        public static implicit operator TransformedFileMesh(Microsoft.DirectX.Direct3D.Mesh mesh)
        {
            return new TransformedFileMesh() { innerMesh = mesh };
        }
        public TransformedFileMesh()
        {
        }
        //---------------------------------------------------------------------//
        //--------------------Mesh Openingg and Metadata-----------------------//
        public void LoadFromFile(Microsoft.DirectX.Direct3D.Device device, string File)//Läs in från fil
        {
            System.IO.FileStream fs = new System.IO.FileStream(File, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try
            {
                innerMesh = Microsoft.DirectX.Direct3D.Mesh.FromStream(fs, MeshFlags.Managed, device, out adj, out meshExetendedMaterials);
                // Runs before AddColorChannel so the vertex buffer still has the layout the file was
                // loaded with, which LoadInsideData reads as position, normal and texture coordinates.
                LoadInsideData();//Läs in index och meshvertiser i triangles
            }
            finally
            {
                fs.Close();
            }

            if (meshExetendedMaterials != null && meshExetendedMaterials.Length > 0)
            {
                meshMaterials = new Microsoft.DirectX.Direct3D.Material[meshExetendedMaterials.Length];
                meshTextures = new Microsoft.DirectX.Direct3D.Texture[meshExetendedMaterials.Length];

                for (int i = 0; i < meshExetendedMaterials.Length; i++)
                {
                    meshMaterials[i] = meshExetendedMaterials[i].Material3D;
                    if ((meshExetendedMaterials[i].TextureFilename != null) && meshExetendedMaterials[i].TextureFilename != string.Empty)
                    {
                        // The texture path keeps everything in File up to and including the last
                        // forward slash or backslash: "models/cube.x" with "red.png" gives
                        // "models/red.png". With no slash, LastIndexOfAny gives -1, the prefix is
                        // empty and the texture name is used alone.
                        meshTextures[i] = TextureLoader.FromFile(device, File.Substring(0, File.LastIndexOfAny(new char[] { '/', '\\' }) + 1) + meshExetendedMaterials[i].TextureFilename);
                    }
                }
            }
            // Called last, after the textures exist, so the colour's alpha also reaches every
            // loaded texture.
            AddColorChannel(Color.FromArgb(127, 255, 255, 255), device);
        }
        public void LoadInsideData()//Läs in index och meshvertiser i triangles
        {
            CustomVertex.PositionNormalTextured[] JustVericies = new CustomVertex.PositionNormalTextured[this.innerMesh.NumberVertices];
            // Index count is buffer bytes divided by bytes per index; a 16-bit buffer of 72 bytes
            // gives 36 indices, that is 12 triangles.
            Indexes = new Int16[innerMesh.IndexBuffer.Description.Size / (innerMesh.IndexBuffer.Description.Is16BitIndices ? 2 : 4)];

            // The cast needs the PositionNormalTextured layout, so the vertices are read from a clone
            // in that layout, whatever the mesh has now; the lock is read-only and is released
            // straight after copying.
            Mesh layout = this.innerMesh.Clone(innerMesh.Options.Value, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, innerMesh.Device);
            JustVericies = (CustomVertex.PositionNormalTextured[])layout.LockVertexBuffer(JustVericies[0].GetType(), LockFlags.ReadOnly, layout.NumberVertices);
            layout.UnlockVertexBuffer();
            layout.Dispose();

            verts = new Vector3[JustVericies.Length];
            for (int i = 0; i < JustVericies.Length; i++)
                verts[i] = JustVericies[i].Position;

            Indexes = (Int16[])innerMesh.LockIndexBuffer(Indexes[0].GetType(), LockFlags.ReadOnly, Indexes.Length);
            innerMesh.UnlockIndexBuffer();
        }
        //----------------------------------------------------------------------//
        //----------------------------mesh Metod-------------------------------//
        public void TransformMesh(Microsoft.DirectX.Direct3D.Device device)//Transformera till meshVertiser
        {
            // Positions and texture coordinates are read before the transformed clone is made,
            // because it has the new layout; they are read through a clone in the
            // PositionNormalTextured layout, as the mesh itself has the colour that LoadFromFile adds.
            CustomVertex.PositionNormalTextured[] Verticies = new CustomVertex.PositionNormalTextured[this.innerMesh.NumberVertices];

            Mesh layout = this.innerMesh.Clone(innerMesh.Options.Value, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, device);
            Verticies = (CustomVertex.PositionNormalTextured[])layout.LockVertexBuffer(Verticies[0].GetType(), LockFlags.ReadOnly, layout.NumberVertices);
            layout.UnlockVertexBuffer();
            layout.Dispose();

            // Transformed vertices skip the device's world, view and projection transforms, so the
            // stored X and Y act as screen coordinates; normals are dropped.
            Microsoft.DirectX.Direct3D.Mesh TransformedMesh = innerMesh.Clone(innerMesh.Options.Value, VertexFormats.Texture1 | VertexFormats.Transformed, device);

            GraphicsStream gStream = TransformedMesh.LockVertexBuffer(0);

            CustomVertex.TransformedTextured[] verts = new CustomVertex.TransformedTextured[Verticies.Length];
            for (int i = 0; i < Verticies.Length; i++)
            {
                // Each vertex keeps its X, Y, Z and texture coordinates and gets a reciprocal-W of
                // 1.
                verts[i] = new CustomVertex.TransformedTextured(
                Verticies[i].X,
                Verticies[i].Y,
                Verticies[i].Z,
                1.0f,
                Verticies[i].Tu,
                Verticies[i].Tv);
            }
            gStream.Write(verts);

            TransformedMesh.UnlockVertexBuffer();

            // The old mesh is freed and the clone becomes the mesh drawn from now on.
            innerMesh.Dispose();//Kapa den gamla meshen

            innerMesh = TransformedMesh;
        }
        public void ComputeNormals(Microsoft.DirectX.Direct3D.Device device)
        {
            if (device == null)
                device = innerMesh.Device;
            // Only meshes lacking a normal channel are cloned and recomputed; existing normals are
            // left untouched.
            if ((innerMesh.VertexFormat & Microsoft.DirectX.Direct3D.VertexFormats.Normal) == 0)
            {
                Microsoft.DirectX.Direct3D.Mesh temp = innerMesh.Clone(innerMesh.Options.Value, innerMesh.VertexFormat | Microsoft.DirectX.Direct3D.VertexFormats.Normal, device);
                this.innerMesh.Dispose();
                this.innerMesh = temp;
                innerMesh.ComputeNormals();
            }
        }
        public void Draw(Microsoft.DirectX.Direct3D.Device device)
        {
            // A null device is passed on as null, so each subset draw reads the mesh's own device.
            bool ResetDevice = device == null;
            if (device == null)
                device = innerMesh.Device;
            // The materials and textures arrays have one entry per subset; a texture entry stays
            // null where the material names no file, which unbinds stage 0 for that subset.
            if (meshMaterials != null)
                for (int i = 0; i < meshMaterials.Length; i++)
                {
                    Draw(ResetDevice ? null : device, meshMaterials[i], meshTextures[i], i);
                }
            else
                Draw(ResetDevice ? null : device, new Microsoft.DirectX.Direct3D.Material(), null, 0);
        }
        public void Draw(Microsoft.DirectX.Direct3D.Device device, Material material, Texture texture, int index)
        {
            if (device == null)
                device = innerMesh.Device;
            device.SetTexture(0, texture);
            device.Material = material;
            innerMesh.DrawSubset(index);

            // Texture and material are reset after each subset so later draws on the device do not
            // inherit them.
            device.SetTexture(0, null);
            device.Material = new Material();
        }
        public void Draw(Microsoft.DirectX.Direct3D.Device device, Microsoft.DirectX.Direct3D.Effect effect)
        {
            bool ResetDevice = device == null;
            if (device == null)
                device = innerMesh.Device;
            // Begin returns the number of passes, and every subset is drawn once per pass.
            int Pass = effect.Begin(0);
            for (int i = 0; i < Pass; i++)
            {
                effect.BeginPass(i);
                Draw(ResetDevice ? null : device);
                effect.EndPass();
            }
            effect.End();
        }
        public void Inside(Vector2 point, Vector2 ProjectionSpace, Matrix Projection, out bool IsInside, out float z)
        {
            // Positions are projected into screen space with the given size and projection before
            // testing.
            Vector3[] v = UDXHelper.ProjectVector3s(verts, ProjectionSpace, Projection);

            List<Triangle3d> Tris = new List<Triangle3d>();
            IsInside = false;
            z = 0;
            // Each triple of indices forms one triangle, and triples with a negative index are
            // skipped; comparing the point against the triangle decides whether it is hit.
            for (int x = 0; x < this.Indexes.Length / 3; x++)
                if (this.Indexes[x * 3] >= 0 && this.Indexes[x * 3 + 1] >= 0 && this.Indexes[x * 3 + 2] >= 0)
                {
                    Triangle3d t = new Triangle3d(v[this.Indexes[x * 3]], v[this.Indexes[x * 3 + 1]], v[this.Indexes[x * 3 + 2]]);
                    if (point < t)
                    {
                        Tris.Add(t);
                        IsInside = true;
                    }
                }
            if (IsInside)
            {
                // Hits are sorted ascending by their Helper.Max Z, so the reported depth belongs
                // to the first: hits with values 0.4 and 0.7 report 0.4. When nothing is hit,
                // IsInside stays false and z stays 0.
                Tris.Sort(SortByZ);
                z = Helper.Max(Tris[0].P0.Z, Tris[0].P1.Z, Tris[0].P2.Z);
            }

        }
        /// <summary>
        /// Comparer for List.Sort that orders triangles by Helper.Max of their three vertex Z
        /// values, smaller first; equal values return 0.
        /// </summary>
        private int SortByZ(Triangle3d a, Triangle3d b)
        {
            float MaxZ_A = Helper.Max(a.P0.Z, a.P1.Z, a.P2.Z);
            float MaxZ_B = Helper.Max(b.P0.Z, b.P1.Z, b.P2.Z);
            if (MaxZ_A < MaxZ_B)
                return -1;
            else if (MaxZ_A == MaxZ_B)
                return 0;
            else return 1;
        }
        public void AddColorChannel(System.Drawing.Color color, Microsoft.DirectX.Direct3D.Device device)
        {
            // Returning here also skips the texture alpha step, so a second call with another
            // colour changes nothing.
            if ((innerMesh.VertexFormat & (VertexFormats.Diffuse)) != 0)//Color channel already exist
                return;

            // The clone carries position, normal, one texture coordinate set and diffuse colour,
            // which the vertex array cast must match; every vertex gets the same ARGB value.
            Mesh ColoredMesh = innerMesh.Clone(innerMesh.Options.Value, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1 | VertexFormats.Diffuse, device);
            PosotionNormalColoredTextured[] verticies = new PosotionNormalColoredTextured[innerMesh.NumberVertices];
            verticies = (PosotionNormalColoredTextured[])ColoredMesh.LockVertexBuffer(verticies[0].GetType(), LockFlags.None, ColoredMesh.NumberVertices);
            for (int i = 0; i < verticies.Length; i++)
                verticies[i].Color = color.ToArgb();
            ColoredMesh.UnlockVertexBuffer();

            innerMesh.Dispose();
            innerMesh = ColoredMesh;

            // Textures take the alpha byte of the colour, so loading with alpha 127 makes them
            // half transparent too.
            if (meshTextures != null)
                for (int i = 0; i < meshTextures.Length; i++)
                    if (meshTextures[i] != null)
                        meshTextures[i] = AddAlphaChannel(meshTextures[i], color.A, device);
        }
        public Texture AddAlphaChannel(Texture Texture, int Alpha, Microsoft.DirectX.Direct3D.Device device)
        {
            Texture tex = Texture;
            int[,] texdata = new int[1, 1];
            // Mip level 0 is locked for writing; the texture is changed in place and the same
            // object is returned.
            texdata = (int[,])tex.LockRectangle(texdata[0, 0].GetType(), 0, LockFlags.None, tex.GetLevelDescription(0).Width, tex.GetLevelDescription(0).Height);
            for (int x = 0; x < tex.GetLevelDescription(0).Width; x++)
                for (int y = 0; y < tex.GetLevelDescription(0).Height; y++)
                {
                    // Each texel keeps its red, green and blue and only its alpha is replaced:
                    // alpha 127 turns 0xFF102030 into 0x7F102030.
                    Color NewColor = Color.FromArgb(Alpha, Color.FromArgb(texdata[x, y]));
                    texdata[x, y] = NewColor.ToArgb();
                }
            tex.UnlockRectangle(0);
            return tex;
        }
        public void Simplify(Microsoft.DirectX.Direct3D.Device device, int amount)
        {
            // Needs the adjacency filled by LoadFromFile or by an earlier Simplify; adj is passed as
            // both the input and the output adjacency of the clean step.
            Mesh cleaned = Mesh.Clean(CleanType.Simplification, innerMesh, adj, adj);
            // The previous mesh is freed unless Clean handed the same mesh back.
            if (cleaned != innerMesh)
                innerMesh.Dispose();
            innerMesh = cleaned;
            SimplifiedMesh = new SimplificationMesh(innerMesh, adj);
            // Targets are integer divisions of the current counts: amount 4 on 1000 faces asks for
            // 250 faces, and an amount of 0 throws DivideByZeroException.
            SimplifiedMesh.ReduceFaces((innerMesh.NumberFaces / amount));
            SimplifiedMesh.ReduceVertices((innerMesh.NumberVertices / amount));
            innerMesh.Dispose();
            // The simplified result is cloned back to a plain mesh with the same options and
            // layout, then LoadInsideData refreshes the hit-test copies.
            innerMesh = SimplifiedMesh.Clone(SimplifiedMesh.Options.Value, SimplifiedMesh.VertexFormat, device);
            SimplifiedMesh.Dispose();
            // The adjacency is made anew for the simplified mesh, so that a later Simplify cleans
            // it with its own faces.
            int[] adjacency = new int[innerMesh.NumberFaces * 3];
            innerMesh.GenerateAdjacency(0, adjacency);
            adj.Position = 0;
            adj.Write(adjacency);
            LoadInsideData();
        }
        //---------------------------------------------------------------------//
        //---------------------------------------------------------------------//


    }
}
