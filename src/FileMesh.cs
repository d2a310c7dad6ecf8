/*
 * Wraps a Direct3D mesh loaded from an embedded .x resource, together with its materials and
 * textures, and keeps a CPU copy of vertex positions and triangle indices for mouse picking.
 * LoadFromFile reads the mesh, fills the picking arrays, builds materials and textures, then
 * converts the mesh to a vertex format with a per-vertex colour and rewrites the alpha of its
 * textures. The Draw overloads render subset by subset, Inside tests a screen point against the
 * projected triangles, and Simplify reduces the mesh and then refreshes the picking arrays so both
 * stay in step.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Collections.Generic;

namespace rubik
{
    class FileMesh : ISelectable
    {
        protected Microsoft.DirectX.Direct3D.Mesh innerMesh;
        /// <summary>
        /// Both conversions share the Mesh object; wrapping a Mesh leaves materials, textures and
        /// the picking arrays unset until LoadInsideData or LoadFromFile fills them.
        /// </summary>
        public static implicit operator Microsoft.DirectX.Direct3D.Mesh(FileMesh myMesh)
        {
            return myMesh.innerMesh;
        }
        public static implicit operator FileMesh(Microsoft.DirectX.Direct3D.Mesh mesh)
        {
            FileMesh tmp = new FileMesh();
            tmp.innerMesh = mesh;
            return tmp;
        }

        public Microsoft.DirectX.Direct3D.Material[] meshMaterials;
        public Microsoft.DirectX.Direct3D.Texture[] meshTextures;

        private Microsoft.DirectX.Direct3D.ExtendedMaterial[] meshExetendedMaterials;

        private Vector3[] verts;
        private short[] Indexes;

        /// <summary>
        /// Adjacency returned by the loader, used by Simplify for cleaning and simplification and
        /// made anew by it for the simplified mesh.
        /// </summary>
        private GraphicsStream adj;

        private SimplificationMesh SimplifiedMesh;

        public FileMesh()
        {

        }
        /// <summary>
        /// Loads .x file from resources
        /// </summary>
        /// <param name="device">Device used to Load File</param>
        /// <param name="File">Name of the resource</param>
        public void LoadFromFile(Microsoft.DirectX.Direct3D.Device device, string File)
        {
            // The name is looked up in the program's resources, and texture file names stored in
            // the .x file are looked up the same way below.
            System.IO.Stream stream = (System.IO.Stream)Resources.ResourceReader.GetResource(File);

            innerMesh = Microsoft.DirectX.Direct3D.Mesh.FromStream(
                stream,
                MeshFlags.Managed,
                device,
                out adj,
                out meshExetendedMaterials);

            // Runs before the colour conversion, so the picking arrays hold the mesh as loaded.
            LoadInsideData();
            stream.Close();

            //Instantiate materials and textures

            if ((meshExetendedMaterials != null) && (meshExetendedMaterials.Length > 0))
            {
                meshMaterials = new Material[meshExetendedMaterials.Length];
                meshTextures = new Texture[meshExetendedMaterials.Length];

                for (int ctr = 0; ctr < meshExetendedMaterials.Length; ctr++)
                {
                    meshMaterials[ctr] = meshExetendedMaterials[ctr].Material3D;
                    // A material without a texture name leaves a null entry, which Draw passes on
                    // to mean no texture.
                    if ((meshExetendedMaterials[ctr].TextureFilename != null) &&
                        (meshExetendedMaterials[ctr].TextureFilename != string.Empty))
                    {
                        meshTextures[ctr] = new Texture(device, (System.Drawing.Bitmap)Resources.ResourceReader.GetResource(meshExetendedMaterials[ctr].TextureFilename), Usage.None, Pool.Managed);
                    }
                }
            }
            // Half-transparent white: every vertex gets this colour and every texel gets alpha
            // 127.
            AddColorChannel(System.Drawing.Color.FromArgb(127, 255, 255, 255), device);
        }

        public void LoadInsideData()
        {
            Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalTextured[] verticis =
           new Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalTextured[innerMesh.NumberVertices];
            // Index count from the buffer size: 7200 bytes of 16-bit indices give 3600 indices,
            // which Inside reads as 1200 triangles.
            Indexes = new short[innerMesh.IndexBuffer.Description.Size / (innerMesh.IndexBuffer.Description.Is16BitIndices ? 2 : 4)];

            // Locked read-only just long enough to copy the positions out, from a clone in the
            // position, normal and texture layout, so the stride fits also once AddColorChannel
            // has added the colour.
            Microsoft.DirectX.Direct3D.Mesh layout = innerMesh.Clone(innerMesh.Options.Value, VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1, innerMesh.Device);
            verticis = (Microsoft.DirectX.Direct3D.CustomVertex.PositionNormalTextured[])layout.LockVertexBuffer(
                verticis[0].GetType(), Microsoft.DirectX.Direct3D.LockFlags.ReadOnly, layout.NumberVertices);
            layout.UnlockVertexBuffer();
            layout.Dispose();
            verts = new Vector3[verticis.Length];
            for (int i = 0; i < verticis.Length; i++)
            {
                verts[i] = verticis[i].Position;
            }

            Indexes = (short[])innerMesh.LockIndexBuffer(Indexes[0].GetType(), Microsoft.DirectX.Direct3D.LockFlags.ReadOnly, Indexes.Length);
            innerMesh.UnlockIndexBuffer();
        }
        /// <summary>
        /// Computes normals of the mesh
        /// </summary>
        /// <param name="device">Device to use</param>
        public void ComputeNormals(Microsoft.DirectX.Direct3D.Device device)
        {
            if (device == null)
                device = innerMesh.Device;
            // Normals are added only when the format lacks them; the mesh is replaced by a clone
            // with the extra field and the old one is disposed.
            if ((innerMesh.VertexFormat & Microsoft.DirectX.Direct3D.VertexFormats.Normal) == 0)
            {
                Microsoft.DirectX.Direct3D.Mesh copy = innerMesh.Clone(innerMesh.Options.Value, innerMesh.VertexFormat | Microsoft.DirectX.Direct3D.VertexFormats.Normal, device);
                innerMesh.Dispose();
                innerMesh = copy;
                innerMesh.ComputeNormals();
            }
        }
        /// <summary>
        /// Draws file
        /// </summary>
        /// <param name="device">Device to use, if device = null default device will be used</param>
        public void Draw(Microsoft.DirectX.Direct3D.Device device)
        {
            // The flag is kept so that null, meaning the mesh's own device, is passed down and
            // resolved again by the single-subset overload.
            bool IsUsingDefaultDevice = device == null;
            if (device == null)
                device = innerMesh.Device;
            if (meshMaterials != null)
            {
                for (int i = 0; i < meshMaterials.Length; i++)
                {
                    // Both arrays come from the same loop in LoadFromFile, so they have equal
                    // length and index i is subset i.
                    Draw(IsUsingDefaultDevice? null: device, meshMaterials[i], meshTextures[i], i);
                }
            }
            else
            {
                // Without materials only subset 0 is drawn, with a default material and no
                // texture.
                Draw(IsUsingDefaultDevice? null: device, new Microsoft.DirectX.Direct3D.Material(), null, 0);
            }
        }
        /// <summary>
        /// Draws single material of Mesh
        /// </summary>
        /// <param name="device">Device to use, if device = null default device will be used</param>
        /// <param name="material">Material to use</param>
        /// <param name="texture">Texture to use</param>
        /// <param name="index">Mesh.DrawSubsed(index)</param>
        public void Draw(Microsoft.DirectX.Direct3D.Device device,Microsoft.DirectX.Direct3D.Material material, Microsoft.DirectX.Direct3D.Texture texture, int index)
        {
            if (device == null)
                device = innerMesh.Device;
            device.SetTexture(0, texture);
            device.Material = material;
            innerMesh.DrawSubset(index);
            // Resets texture stage 0 and the material so later draws on the device do not inherit
            // this subset's state.
            device.SetTexture(0, null);
            device.Material = new Microsoft.DirectX.Direct3D.Material();
        }
        /// <summary>
        /// Draws Mesh with shader, running every pass of the effect
        /// </summary>
        /// <param name="device">Device to use, if device = null default device will be used</param>
        public void Draw(Microsoft.DirectX.Direct3D.Device device, Microsoft.DirectX.Direct3D.Effect effect)
        {
            bool DefaultDevice = device == null;
            if (device == null)
                device = innerMesh.Device;
            // Begin returns the pass count; every pass draws all subsets once.
            int passes = effect.Begin(0);
            for (int i = 0; i < passes; i++)
            {
                effect.BeginPass(i);
                Draw(DefaultDevice? null: device);
                effect.EndPass();
            }
            effect.End();
        }

        public void Inside(Vector2 point, Vector2 ProjectionSpace, Matrix Projection, out bool IsInside, out float z)
        {
            // Positions are projected on each call, so picking follows the current Projection;
            // verts and Indexes must describe the same mesh, which LoadInsideData keeps true.
            Vector3[] ProjectedPoints = UDXHelper.ProjectVector3s(verts, ProjectionSpace, Projection);
            List<Triangle3d> t = new List<Triangle3d>();
            IsInside = false;
            z = 0;

            for (int i = 0; i < Indexes.Length / 3; i++)
            {
                // Triangles with any negative index are skipped.
                if (Indexes[i * 3] >= 0 && Indexes[i * 3 + 1] >= 0 && Indexes[i * 3 + 2] >= 0)
                {
                    Triangle3d tria = new Triangle3d(
                        ProjectedPoints[Indexes[i * 3]],
                        ProjectedPoints[Indexes[i * 3 + 1]],
                        ProjectedPoints[Indexes[i * 3 + 2]]
                        );
                    // Every triangle for which point < tria holds is collected, and IsInside
                    // becomes true on the first.
                    if (point < tria) { t.Add(tria); IsInside = true; }
                }
            }
            if (IsInside)
            {
                // Sorts ascending by each triangle's Helper.Max of its three Z values, so z is the
                // smallest such key: keys 0.7 and 0.3 give z = 0.3.
                t.Sort(new Comparison<Triangle3d>(SortByZ));
                z = Helper.Max(t[0].P0.Z, t[0].P1.Z, t[0].P2.Z);
            }
        }
        private int SortByZ(Triangle3d a, Triangle3d b)
        {
            float MaxZ1 = Helper.Max(a.P0.Z, a.P1.Z, a.P2.Z);
            float MaxZ2 = Helper.Max(b.P0.Z, b.P1.Z, b.P2.Z);
            if (MaxZ1 < MaxZ2) return -1;
            if (MaxZ1 == MaxZ2) return 0;
            return 1;
        }
        public void AddColorChannel(System.Drawing.Color color, Microsoft.DirectX.Direct3D.Device device)
        {
            // Returns at once when the mesh already has a diffuse colour, so a second call changes
            // neither the vertices nor the textures.
            if ((innerMesh.VertexFormat & VertexFormats.Diffuse) != 0)
            {
                return;
            }
            // Cloning to the custom format keeps the existing vertex data and adds the colour
            // field, which the loop then fills.
            Microsoft.DirectX.Direct3D.Mesh mesh = innerMesh.Clone(innerMesh.Options.Value, PosotionNormalColoredTextured.Format, device);
            PosotionNormalColoredTextured[] verts = new PosotionNormalColoredTextured[innerMesh.NumberVertices];
            verts = (PosotionNormalColoredTextured[])mesh.LockVertexBuffer(verts[0].GetType(), 0, mesh.NumberVertices);
            for (int i = 0; i < verts.Length; i++)
            {
                verts[i].Color = color.ToArgb();
            }
            mesh.UnlockVertexBuffer();
            // The old mesh is disposed only after its replacement is filled.
            innerMesh.Dispose();
            innerMesh = mesh;
            if (meshTextures == null)
                return;
            for (int i = 0; i < meshTextures.Length; i++)
            {
                if (meshTextures[i] != null)
                    meshTextures[i] = AddAlphaChannel(meshTextures[i], color.A, device);
            }

        }

        public Microsoft.DirectX.Direct3D.Texture AddAlphaChannel(Microsoft.DirectX.Direct3D.Texture Texture, int Alpha, Microsoft.DirectX.Direct3D.Device device)
        {
            Microsoft.DirectX.Direct3D.Texture tex = Texture;
            int[,] texdata = new int[1, 1];
            // Locks level 0 as a width × height grid of 32-bit values; the loop keeps each texel's
            // RGB and replaces only its alpha.
            texdata = (int[,])tex.LockRectangle(texdata[0, 0].GetType(), 0, Microsoft.DirectX.Direct3D.LockFlags.None, tex.GetLevelDescription(0).Width, tex.GetLevelDescription(0).Height);
            for (int x = 0; x < tex.GetLevelDescription(0).Width; x++)
            {
                for (int y = 0; y < tex.GetLevelDescription(0).Height; y++)
                {
                    System.Drawing.Color color1 = System.Drawing.Color.FromArgb(Alpha, System.Drawing.Color.FromArgb(texdata[x, y]));
                    texdata[x, y] = color1.ToArgb();

                }
            }
            tex.UnlockRectangle(0);
            // The same texture object is changed in place and returned.
            return tex;
        }

        public void Simplify(Microsoft.DirectX.Direct3D.Device device, int amount)
        {
            // Cleaning for simplification comes first, with adj as both input and output, because
            // SimplificationMesh is built from the cleaned mesh and that adjacency.
            Microsoft.DirectX.Direct3D.Mesh TempMesh = Microsoft.DirectX.Direct3D.Mesh.Clean(CleanType.Simplification, innerMesh, adj, adj);
            // The loaded mesh is freed unless Clean handed the same mesh back.
            if (TempMesh != innerMesh)
                innerMesh.Dispose();
            innerMesh = TempMesh;
            SimplifiedMesh = new SimplificationMesh(innerMesh, adj);
            // The targets are a 1/amount share: 1200 faces with amount 4 give 300, and amount 0
            // throws DivideByZeroException from the integer division.
            SimplifiedMesh.ReduceFaces(innerMesh.NumberFaces / amount);
            SimplifiedMesh.ReduceVertices(innerMesh.NumberVertices / amount);
            innerMesh.Dispose();
            // The simplified result is cloned back into an ordinary mesh on the device, and the
            // picking arrays are then refreshed from it.
            innerMesh = SimplifiedMesh.Clone(SimplifiedMesh.Options.Value, SimplifiedMesh.VertexFormat, device);
            SimplifiedMesh.Dispose();
            // The adjacency is made anew for the simplified mesh, so that a later Simplify cleans
            // it with its own faces.
            int[] adjacency = new int[innerMesh.NumberFaces * 3];
            innerMesh.GenerateAdjacency(0, adjacency);
            adj.Position = 0;
            adj.Write(adjacency);
            LoadInsideData();
            return;
        }
    }
}
