/*
 * Holds a transform matrix and an optional pivot that other grips can follow. Grips are chained
 * with Hook: the leader's grip, ungrip, move, rotate, save, restore and present calls reach the
 * follower as events, and the follower repeats them on itself and raises its own events further
 * down the chain. While gripped, moves and rotations change the matrix; moves always shift the
 * pivot too. Saved matrices are stored by index, and each follower maps the leader's save index to
 * its own.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace rubik
{
    class Grip : Resource
    {
        private Microsoft.DirectX.Matrix matrix = Matrix.Zero;
        public Microsoft.DirectX.Matrix pivotMatrix = Matrix.Zero, present = Matrix.Zero;
        public Microsoft.DirectX.Matrix Matrix { get { return matrix; } set { matrix = value; } }
        /// <summary>
        /// Set between MatrixGrip and MatrixUngrip; only then do moves change the matrix and
        /// rotations turn around the pivot.
        /// </summary>
        bool Locked;
        List<Microsoft.DirectX.Matrix> SavedMatrixes,SavedPivotMatrixes;
        public GripType CreationParameters;
        /// <summary>
        /// Maps the leader's save index to this grip's save index; made by the first Hook call and
        /// kept by later ones.
        /// </summary>
        System.Collections.Hashtable SaveMatrixMapping;
        public Device Device;
        //DELEGATES
        public MatrixGripDelegade MatrixGripped,MatrixUngripped;//för matris

        public event XYZDelegate Moved;
        public event XYZDelegate Rotated;
        public event SaveRestoreMatrixDelegate MatrixSaved;
        public event SaveRestoreMatrixDelegate MatrixRestored;
        public event SetPresentDelegate PresentSet;
        public event HookDelegate Hooked;
        public Grip(Device Device) : this(Device, GripType.R, 0) { }
        public Grip(Device Device, GripType GripType, Int32 Priorty) : this(Device, GripType, Priorty, Microsoft.DirectX.Matrix.Translation(0, 0, 0)) { }
        public Grip(Device Device, GripType GripType, Int32 Priorty, Microsoft.DirectX.Matrix BaseMatrix)
            : base(IntPtr.Zero)
        {
            // The R bit is required; the P bit adds a pivot, saved pivots and the Rotated event.
            if (((byte)GripType & (byte)rubik.GripType.R) == 0) throw new InvalidCallException("An empty or only rotate Grip is not allowed");
            this.Device = Device;
            this.matrix = BaseMatrix;
            if (((byte)GripType & (byte)rubik.GripType.P) != 0)
            {
                pivotMatrix = Matrix.RotationX(0F);
                SavedPivotMatrixes = new List<Matrix>();
                // Rotated gets its empty handler only here; without P, Rotate throws before
                // raising it.
                Rotated = delegate { };
               
            }
            this.CreationParameters = GripType;
            SavedMatrixes = new List<Microsoft.DirectX.Matrix>();
            MatrixGripped = delegate { };
            MatrixUngripped = delegate { };
            Moved = delegate { };
            MatrixSaved = delegate { };
            MatrixRestored = delegate { };
            PresentSet = delegate { };
        }
        public void MatrixGrip()
        {
            Locked = true;
            // Locks before raising, so followers are gripped after this grip; MatrixUngrip raises
            // first and unlocks last.
            MatrixGripped();
        }
        public void MatrixUngrip()
        {
            MatrixUngripped();
            Locked = false;

        }
        //------------------------------------Only affect pivot-----------------------------------//
        public void Move(float x, float y, float z)
        {
            // Moves the pivot as well, then forwards the same offsets to followers.
            Move(x, y, z, true);
            Moved(x, y, z);
        }
        public void Move(float x, float y, float z, bool MovePivot)
        {
            if (Locked)
            {
                // The translation is appended, so it applies after the existing transform.
                this.matrix *= Matrix.Translation(x, y, z);
            }
            if (MovePivot)
            {
                this.pivotMatrix *= Matrix.Translation(x, y, z);
            }
        }
        public void Rotate(float x, float y, float z)
        {
            if (((byte)this.CreationParameters & (byte)GripType.P) == 0)
                throw new InvalidOperationException("The Grip does not have a rotation CreationParameter");
            if (Locked)// need the one that you have rotated on...
            {
                // To turn around the pivot, the matrix is carried into pivot space with the
                // inverse, rotated about X, then Y, then Z, and carried back; row vectors apply
                // the factors left to right.
                matrix *= Matrix.Invert(this.pivotMatrix);

                matrix *= Matrix.RotationX(x);
                matrix *= Matrix.RotationY(y);
                matrix *= Matrix.RotationZ(z);

                matrix *= this.pivotMatrix;//Evt den andra vägen

            }
            else
            {
                // When unlocked, the rotation is appended directly and turns about the origin
                // after the existing transform.
                matrix *= Matrix.RotationX(x);
                matrix *= Matrix.RotationY(y);
                matrix *= Matrix.RotationZ(z);
            }
            Rotated(x, y, z);
        }
        //--------------------------------------------------------//
        public int SaveMatrix()
        {
            SavedMatrixes.Add(matrix);
            // Pivots are saved at the same index as matrices, so RestoreMatrix can read both at i.
            if (((byte)this.CreationParameters & (byte)GripType.P) != 0)
                SavedPivotMatrixes.Add(pivotMatrix);
            // Followers save their own matrix and record the index pair.
            MatrixSaved(SavedMatrixes.Count - 1);
            return SavedMatrixes.Count - 1;
        }
        public void RestoreMatrix(int i)
        {
            if (((byte)this.CreationParameters & (byte)GripType.P) != 0)
                pivotMatrix = SavedPivotMatrixes[i];
            matrix = SavedMatrixes[i];
            MatrixRestored(i);
        }
        //---------------------------Last one used is "Global"------------------//
        public void Present(Device Device)
        {
            Device.Transform.World = this.matrix;
        }
        /// <summary>
        /// PresentFirst puts present before matrix, so present is applied to vertices first.
        /// </summary>
        public void Present(Device Device, bool PresentFirst)
        {
            if (PresentFirst)
                Device.Transform.World = present * matrix;
            else Device.Transform.World = matrix * present;
        }
        public void SetPresent(Matrix Present)
        {
            present = Present;
            PresentSet(Present);
        }
        //-----------------------------------------------------------------------//
        //-----------------------------------Just Forward----------------------//
        public void Hook(Grip grip, bool GetParentHook)
        {
            // A follower without P cannot follow a leader with P, and rotations are forwarded only
            // when both have P.
            if (((byte)grip.CreationParameters & (byte)GripType.P) != 0)
                if (((byte)this.CreationParameters & (byte)GripType.P) == 0)
                    throw new InvalidOperationException("If the hooked Grip has a Rotate Creation Parameter the Grip must have a Rotate Creation");
            grip.MatrixGripped += new MatrixGripDelegade(this.MatrixGrip);
            grip.MatrixUngripped += new MatrixGripDelegade(this.MatrixUngrip);
            grip.Moved += new XYZDelegate(this.Move);
            if (((byte)this.CreationParameters & (byte)GripType.P) * ((byte)grip.CreationParameters & (byte)GripType.P) != 0)
                grip.Rotated += new XYZDelegate(this.Rotate);
            grip.MatrixSaved += new SaveRestoreMatrixDelegate(this.grip_MatrixSaved);
            grip.MatrixRestored += new SaveRestoreMatrixDelegate(this.grip_MatrixRestored);
            grip.PresentSet += new SetPresentDelegate(this.SetPresent);
            // With GetParentHook, this grip's Hook runs whenever the leader raises Hooked.
            if (GetParentHook)
                grip.Hooked += new HookDelegate(this.Hook);
            // Only the first Hook call creates the mapping, so the index pairs saved before a later
            // Hook call stay.
            if (SaveMatrixMapping == null)
                SaveMatrixMapping = new System.Collections.Hashtable();
        }
        void grip_MatrixRestored(int i)
        {
            // Restores the follower's save that was made when the leader saved index i.
            int ni = (int)SaveMatrixMapping[i];
            this.RestoreMatrix(ni);
        }
        void grip_MatrixSaved(int i)
        {
            int ni = this.SaveMatrix();//The current
            // Hashtable.Add throws if the leader index is already mapped.
            SaveMatrixMapping.Add(i, ni);
        }
        public override void Dispose()
        {
        }
    }
}
