/*
 * Holds two separate helpers: a coloured triangle mesh assembled from vertex and index lists, and
 * a DirectInput keyboard reader. MyMesh collects vertices and 16-bit indices through its +
 * operators, copies them into a Direct3D mesh in Create, and can then draw it. Inside separately
 * projects the stored vertices to screen space and reports whether a point falls in any triangle,
 * with a depth. Keyboard starts a worker thread that waits on the device's notification event and
 * the window's close, refreshing Keys and signalling KeyPressed after each keyboard change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
using System.Threading;


namespace rubik
{
    class MyMesh : ISelectable
    {
        List<CustomVertex.PositionColored> verts;
        List<short> Indexes;
        Mesh mesh;
        Random r = new Random();

        public MyMesh()
        {
            verts = new List<CustomVertex.PositionColored>();
            Indexes = new List<short>();
        }
        /// <summary>
        /// Each + operator appends to this mesh and returns the same instance, so mesh += x grows
        /// it in place.
        /// </summary>
        public static MyMesh operator +(MyMesh mesh, CustomVertex.PositionColored[] vertexes)
        {
            mesh.verts.AddRange(vertexes);
            return mesh;
        }
        public static MyMesh operator +(MyMesh mesh, CustomVertex.PositionColored vertex)
        {
            mesh.verts.Add(vertex);
            return mesh;
        }
        public static MyMesh operator +(MyMesh mesh, short[] indexes)
        {
            mesh.Indexes.AddRange(indexes);
            return mesh;
        }
        public static MyMesh operator +(MyMesh mesh, short index)
        {
            mesh.Indexes.Add(index);
            return mesh;
        }
        /// <summary>
        /// Adds two triangles sharing the Y–Z edge, (Y, Z, X) and (Y, Z, W). Example: (0, 1, 2, 3)
        /// appends 1, 2, 0, 1, 2, 3.
        /// </summary>
        public static MyMesh operator +(MyMesh mesh, Vector4 Rectangle)
        {
            return mesh + new short[] { (short)Rectangle.Y, (short)Rectangle.Z, (short)Rectangle.X, (short)Rectangle.Y, (short)Rectangle.Z, (short)Rectangle.W };
        }
        /// <summary>
        /// Projects each vertex to screen coordinates, tests the point against every full group of
        /// three indices, and among the triangles that contain it picks the one whose largest Z is
        /// smallest, reporting that largest Z. When no triangle contains the point, IsInside is
        /// false and z keeps the value from r.Next().
        /// </summary>
        public void Inside(Vector2 point, Vector2 ProjectionSpace, Matrix Projection, out bool IsInside, out float z)
        {
            Vector3[] VectVarts = new Vector3[verts.Count];
            for (int i = 0; i < VectVarts.Length; i++)
            {
                VectVarts[i] = new Vector3(verts[i].X, verts[i].Y, verts[i].Z);
            }
            Vector3[] screen = UDXHelper.ProjectVector3s(VectVarts, ProjectionSpace, Projection);
            List<Triangle3d> Tris = new List<Triangle3d>();
            IsInside = false;
            z = r.Next();



            // Integer division ignores any trailing one or two indices that do not make a full
            // triangle.
            for (int i = 0; i < (Indexes.Count / 3); i++)
            {
                Triangle3d t = new Triangle3d(screen[Indexes[i * 3]], screen[Indexes[(i * 3) + 1]], screen[Indexes[(i * 3) + 2]]);
                if (point < t)
                {
                    Tris.Add(t);
                    IsInside = true;
                }
            }
            if (IsInside)
            {
                Tris.Sort(SortByZ);
                z = Helper.Max(Tris[0].P0.Z, Tris[0].P1.Z, Tris[0].P2.Z);
            }
        }
        /// <summary>
        /// Orders triangles by ascending largest vertex Z.
        /// </summary>
        private int SortByZ(Triangle3d a, Triangle3d b)
        {
            float aV;
            float bV;
            aV = Helper.Max(a.P0.Z, a.P1.Z, a.P2.Z);
            bV = Helper.Max(b.P0.Z, b.P1.Z, b.P2.Z);
            if (aV < bV)
            {
                return -1;
            }
            else if (aV == bV)
            {
                return 0;
            }
            return 1;
        }



        /// <summary>
        /// Face count is Indexes.Count / 3, and vertices are written as PositionColored structs, so
        /// format has to describe that layout. Create must run before DrawSubset, and vertices or
        /// indices added later reach the Direct3D mesh only through another Create.
        /// </summary>
        public void Create(Microsoft.DirectX.Direct3D.Device device, VertexFormats format)
        {
            mesh = new Mesh(Indexes.Count / 3, verts.Count, MeshFlags.Managed, format, device);
            GraphicsStream gs = mesh.LockVertexBuffer(0);
            CustomVertex.PositionColored[] packverts = new CustomVertex.PositionColored[verts.Count];
            verts.CopyTo(packverts);
            gs.Write(packverts);
            mesh.UnlockVertexBuffer();
            gs = mesh.LockIndexBuffer(0);
            short[] packint = new short[Indexes.Count];
            Indexes.CopyTo(packint);
            gs.Write(packint);
            mesh.UnlockIndexBuffer();

        }
        public void DrawSubset(int attribute)
        {
            mesh.DrawSubset(attribute);
        }

    }


    /// <summary>
    /// Reads the keyboard through DirectInput without exclusive access, also while the window is in
    /// the background.
    /// </summary>
    class Keyboard
    {
        
        Microsoft.DirectX.DirectInput.Device device;
        AutoResetEvent deviceUpdated;
        public ManualResetEvent AppShutdown;
        /// <summary>
        /// Set after every keyboard update and, as a ManualResetEvent, stays set until a caller
        /// resets it.
        /// </summary>
        public ManualResetEvent KeyPressed;
        public bool Stopped;


        /// <summary>
        /// Replaced with the array from GetPressedKeys on the worker thread after each update; null
        /// until the first one.
        /// </summary>
        public Key[] Keys;


        /// <summary>
        /// window must be a Form, since it is cast to subscribe to Closed. The worker thread starts
        /// before Acquire; a notification arriving first stays signalled on the AutoResetEvent
        /// until the thread waits.
        /// </summary>
        public Keyboard(System.Windows.Forms.Control window)
        {
            device = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Keyboard);
        
            device.SetCooperativeLevel(window, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);
            
            deviceUpdated = new AutoResetEvent(false);
            AppShutdown = new ManualResetEvent(false);
            KeyPressed = new ManualResetEvent(false);
            
            ((System.Windows.Forms.Form)window).Closed += new EventHandler(Window_Closed);
            device.SetEventNotification(deviceUpdated);
            
            Thread workerThread = new Thread(new ThreadStart(ThreadFuntion));
            workerThread.Start();
         
            device.Acquire();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppShutdown.Set();
        }

        /// <summary>
        /// WaitAny returns 0 for a device update and 1 for shutdown; after shutdown the loop ends
        /// and Stopped is set.
        /// </summary>
        private void ThreadFuntion()
        {
            WaitHandle[] handles = new WaitHandle[] { deviceUpdated, AppShutdown };
            while (true)
            {
                int result = WaitHandle.WaitAny(handles);
                if (result == 0)
                {
                    UpdateInputState();
                }
                else
                {
                    break;
                }
            }
            Stopped = true;
        }


        private void UpdateInputState()
        {
            Keys = device.GetPressedKeys();
            KeyPressed.Set();
        }
    }
}
