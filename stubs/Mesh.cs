/*
 * Stand-in for Managed DirectX's meshes (Microsoft.DirectX.Direct3D): FromStream reads DirectX .x
 * text files for real (vertices, faces with n-gons as fans, normals, texture coordinates and
 * materials with their texture file names), because picking reads the data back. Locks hand the
 * vertices out as the asked vertex struct, field by field name, and take them back on unlock.
 * Drawing draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.DirectX;

namespace Microsoft.DirectX.Direct3D
{
    public enum MeshFlags { Managed = 0x220 }
    public enum CleanType { Simplification = 2 }

    public struct IndexBufferDescription
    {
        public int Size;
        public bool Is16BitIndices;
    }
    public class IndexBuffer
    {
        public IndexBufferDescription Description;
    }
    public class MeshOptions
    {
        public MeshFlags Value;
    }

    public class Mesh : IDisposable
    {
        /// <summary>Every field that a vertex struct may ask for, by its name.</summary>
        struct Vertex
        {
            public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;
            public int Color;
        }
        Vertex[] vertices;
        short[] indices;
        Array locked;
        public Device Device { get; private set; }
        public VertexFormats VertexFormat { get; private set; }
        public MeshOptions Options { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }
        public int NumberVertices { get { return vertices.Length; } }
        public int NumberFaces { get { return indices.Length / 3; } }

        Mesh(Vertex[] vertices, short[] indices, MeshFlags options, VertexFormats format, Device device)
        {
            this.vertices = vertices;
            this.indices = indices;
            Options = new MeshOptions { Value = options };
            VertexFormat = format;
            Device = device;
            IndexBuffer = new IndexBuffer { Description = new IndexBufferDescription { Size = indices.Length * 2, Is16BitIndices = true } };
        }
        public Mesh(int numFaces, int numVertices, MeshFlags options, VertexFormats vertexFormat, Device device)
            : this(new Vertex[numVertices], new short[numFaces * 3], options, vertexFormat, device) { }

        public static Mesh FromStream(Stream stream, MeshFlags options, Device device)
        {
            GraphicsStream adjacency;
            ExtendedMaterial[] materials;
            return FromStream(stream, options, device, out adjacency, out materials);
        }

        public static Mesh FromStream(Stream stream, MeshFlags options, Device device, out GraphicsStream adjacency, out ExtendedMaterial[] materials)
        {
            string text = new StreamReader(stream).ReadToEnd();
            // Binary and compressed .x files are refused here, though the real loader reads them.
            if (!text.StartsWith("xof ") || text.Substring(8, 4) != "txt ")
                throw new InvalidCallException("Not a DirectX text file");
            Block mesh = Block.Parse(text.Substring(16)).Find("Mesh");
            if (mesh == null)
                throw new InvalidCallException("The file holds no mesh");

            int at = 0;
            Vertex[] vertices = new Vertex[(int)mesh.Numbers[at++]];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].X = mesh.Numbers[at++]; vertices[i].Y = mesh.Numbers[at++]; vertices[i].Z = mesh.Numbers[at++];
            }
            List<short> indices = new List<short>();
            List<int[]> faces = new List<int[]>();
            for (int f = (int)mesh.Numbers[at++]; f > 0; f--)
            {
                int[] corners = new int[(int)mesh.Numbers[at++]];
                for (int c = 0; c < corners.Length; c++)
                    corners[c] = (int)mesh.Numbers[at++];
                for (int c = 2; c < corners.Length; c++)
                    indices.AddRange(new short[] { (short)corners[0], (short)corners[c - 1], (short)corners[c] });
                faces.Add(corners);
            }
            VertexFormats format = VertexFormats.Position;

            Block normals = mesh.Find("MeshNormals");
            if (normals != null)
            {
                format |= VertexFormats.Normal;
                List<float> n = normals.Numbers;
                // Each face corner names its normal; the normal goes to the vertex at that corner.
                int faceAt = 2 + (int)n[0] * 3;
                foreach (int[] corners in faces)
                {
                    faceAt++;
                    foreach (int v in corners)
                    {
                        // A vertex named by corners with different normals keeps the last one,
                        // where the real loader gives each such corner a vertex of its own.
                        int normal = (int)n[faceAt++];
                        vertices[v].Nx = n[1 + normal * 3]; vertices[v].Ny = n[2 + normal * 3]; vertices[v].Nz = n[3 + normal * 3];
                    }
                }
            }
            Block coordinates = mesh.Find("MeshTextureCoords");
            if (coordinates != null)
            {
                format |= VertexFormats.Texture1;
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i].Tu = coordinates.Numbers[1 + i * 2]; vertices[i].Tv = coordinates.Numbers[2 + i * 2];
                }
            }
            List<ExtendedMaterial> found = new List<ExtendedMaterial>();
            // Only the materials are read; the list's face-to-material indices are skipped, so no
            // face is given a subset.
            Block list = mesh.Find("MeshMaterialList");
            foreach (Block material in list == null ? new List<Block>() : list.Children)
            {
                if (material.Type != "Material")
                    continue;
                List<float> m = material.Numbers;
                Block texture = material.Find("TextureFilename");
                found.Add(new ExtendedMaterial
                {
                    Material3D = new Material
                    {
                        Diffuse = ToColor(m[3], m[0], m[1], m[2]),
                        SpecularSharpness = m[4],
                        Specular = ToColor(1, m[5], m[6], m[7]),
                        Emissive = ToColor(1, m[8], m[9], m[10])
                    },
                    TextureFilename = texture == null ? null : texture.Strings[0]
                });
            }
            adjacency = new GraphicsStream();
            materials = found.ToArray();
            return new Mesh(vertices, indices.ToArray(), options, format, device);
        }

        static System.Drawing.Color ToColor(float a, float r, float g, float b)
        {
            return System.Drawing.Color.FromArgb((int)(a * 255), (int)(r * 255), (int)(g * 255), (int)(b * 255));
        }

        public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device)
        {
            return new Mesh((Vertex[])vertices.Clone(), (short[])indices.Clone(), options, vertexFormat, device);
        }

        /// <summary>The vertices as an array of the asked struct, each field filled from the field of the same name.</summary>
        public Array LockVertexBuffer(Type typeVertex, LockFlags flags, params int[] ranks)
        {
            locked = (flags & LockFlags.ReadOnly) != 0 ? null : Array.CreateInstance(typeVertex, vertices.Length);
            Array result = locked ?? Array.CreateInstance(typeVertex, vertices.Length);
            for (int i = 0; i < vertices.Length; i++)
                result.SetValue(Copy(vertices[i], Activator.CreateInstance(typeVertex)), i);
            return result;
        }
        /// <summary>
        /// The stream holds no vertex data, and what is written to it is dropped, unlike the real
        /// lock.
        /// </summary>
        public GraphicsStream LockVertexBuffer(LockFlags flags) { return new GraphicsStream(); }
        public void UnlockVertexBuffer()
        {
            if (locked != null)
                for (int i = 0; i < vertices.Length; i++)
                    vertices[i] = (Vertex)Copy(locked.GetValue(i), vertices[i]);
            locked = null;
        }
        /// <summary>
        /// Gives a copy whatever type is asked, so writes to it never reach the mesh, unlike the
        /// real lock.
        /// </summary>
        public Array LockIndexBuffer(Type typeIndex, LockFlags flags, params int[] ranks) { return (short[])indices.Clone(); }
        public GraphicsStream LockIndexBuffer(LockFlags flags) { return new GraphicsStream(); }
        public void UnlockIndexBuffer() { }

        static object Copy(object from, object to)
        {
            foreach (FieldInfo field in to.GetType().GetFields())
            {
                FieldInfo source = from.GetType().GetField(field.Name);
                if (source != null && !field.IsLiteral)
                    field.SetValue(to, source.GetValue(from));
            }
            return to;
        }

        /// <summary>Each face's neighbours across its edges from corner 0 to 1, 1 to 2 and 2 to 0, or -1
        /// for none; corners whose positions differ by no more than epsilon count as the same.</summary>
        public void GenerateAdjacency(float epsilon, int[] adjacency)
        {
            for (int f = 0; f < NumberFaces; f++)
                for (int e = 0; e < 3; e++)
                {
                    adjacency[f * 3 + e] = -1;
                    for (int g = 0; g < NumberFaces; g++)
                        for (int h = 0; h < 3; h++)
                            if (g != f && Near(indices[f * 3 + e], indices[g * 3 + (h + 1) % 3], epsilon)
                                && Near(indices[f * 3 + (e + 1) % 3], indices[g * 3 + h], epsilon))
                                adjacency[f * 3 + e] = g;
                }
        }
        bool Near(int a, int b, float epsilon)
        {
            return Math.Abs(vertices[a].X - vertices[b].X) <= epsilon && Math.Abs(vertices[a].Y - vertices[b].Y) <= epsilon
                && Math.Abs(vertices[a].Z - vertices[b].Z) <= epsilon;
        }

        /// <summary>
        /// Does nothing, so normals stay as loaded, where the real call recomputes them from the
        /// faces.
        /// </summary>
        public void ComputeNormals() { }
        public void DrawSubset(int attributeId) { }
        public void Dispose() { }

        /// <summary>
        /// Gives back the same mesh untouched, where the real call builds a cleaned one.
        /// </summary>
        public static Mesh Clean(CleanType cleanType, Mesh mesh, GraphicsStream adjacency, GraphicsStream adjacencyOut) { return mesh; }

        /// <summary>One { } block of a .x file: its numbers and strings in order, and the blocks inside it.</summary>
        class Block
        {
            public string Type;
            public List<float> Numbers = new List<float>();
            public List<string> Strings = new List<string>();
            public List<Block> Children = new List<Block>();

            public static Block Parse(string text)
            {
                text = Regex.Replace(text, "(//|#)[^\n]*", "");
                Block root = new Block();
                Stack<Block> open = new Stack<Block>();
                open.Push(root);
                string word = null;
                foreach (Match token in Regex.Matches(text, "\"[^\"]*\"|<[^>]*>|[{}]|[-+]?([0-9]+\\.?[0-9]*|\\.[0-9]+)([eE][-+]?[0-9]+)?|[A-Za-z_][A-Za-z0-9_]*"))
                {
                    string t = token.Value;
                    if (t == "{")
                    {
                        Block block = new Block { Type = word };
                        open.Peek().Children.Add(block);
                        open.Push(block);
                    }
                    else if (t == "}")
                        open.Pop();
                    else if (t[0] == '"')
                        open.Peek().Strings.Add(t.Trim('"'));
                    else if (t[0] != '<' && !char.IsLetter(t[0]) && t[0] != '_')
                        open.Peek().Numbers.Add(float.Parse(t, CultureInfo.InvariantCulture));
                    else if (t[0] != '<')
                    {
                        // The first word before a brace is the block's type; a second one is its name.
                        word = word ?? t;
                        continue;
                    }
                    word = null;
                }
                return root;
            }

            /// <summary>The first block of that type, searched depth first.</summary>
            public Block Find(string type)
            {
                foreach (Block child in Children)
                {
                    if (child.Type == type)
                        return child;
                    Block inner = child.Find(type);
                    if (inner != null)
                        return inner;
                }
                return null;
            }
        }
    }

    public class SimplificationMesh
    {
        readonly Mesh mesh;
        public SimplificationMesh(Mesh mesh, GraphicsStream adjacency) { this.mesh = mesh; }
        public MeshOptions Options { get { return mesh.Options; } }
        public VertexFormats VertexFormat { get { return mesh.VertexFormat; } }
        /// <summary>
        /// Neither reduction removes anything here, so Clone gives the full mesh.
        /// </summary>
        public void ReduceFaces(int faces) { }
        public void ReduceVertices(int vertices) { }
        public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device) { return mesh.Clone(options, vertexFormat, device); }
        public void Dispose() { }
    }
}
