/*
 * Turns one layer of nine pieces in the shared grid, either at once or as an animation driven by a
 * thread-pool timer. Rotate picks the path: without animation it calls the finishing step
 * directly, and with animation it starts a timer whose ticks set each piece's AfterRotateMatrix to
 * a growing angle until a quarter turn is reached. The finishing step moves the Orientation
 * objects to their new cells, folds the quarter turn into each mat, clears the temporary matrix,
 * ends the animation, raises OnRotateDone and appends the move to the history. The static
 * IsAnimationRunning flag allows only one animated turn at a time across all parts, and no
 * immediate turn while it runs.
 */
using System;
using System.Threading;
using Microsoft.DirectX;

namespace rubik
{
    class RubikPart
    {
        /// <summary>
        /// Per-instance guard against overlapping timer callbacks; a tick that finds it set returns
        /// without doing anything.
        /// </summary>
        protected bool IsLocked;
        protected int PartNum;
        /// <summary>
        /// Static, so it is shared by every row, column and slice: only one animated turn at a time
        /// in the whole program.
        /// </summary>
        public static bool IsAnimationRunning = false;
        public event EventHandler OnRotateDone;
        protected bool Lock()
        {
            if (IsLocked == true)
                return false;
            // Sets the flag and returns true, the value of the assignment.
            return IsLocked = true;
        }
        protected void UnLock()
        {
            IsLocked = false;
        }
        protected static bool CheckAnimation()
        {
            return !IsAnimationRunning;
        }
        protected static void StartAnimation()
        {
            IsAnimationRunning = true;
        }
        protected static void StopAnimation()
        {
            IsAnimationRunning = false;
        }

        public RubikPart(Orientation[,,] orientations,string[] orientationsHistory, int n)
        {
            PartNum = n;
            Orientations = orientations;
            // An empty handler is attached so OnRotateDone can be raised without a null check when
            // nobody has subscribed.
            OnRotateDone += delegate { };
            OrientationsHistory = orientationsHistory;
        }
        /// <summary>
        /// Positive speed means the forward turn and anything else the backward turn; the
        /// subclasses supply the behaviour.
        /// </summary>
        public virtual void Rotate(float speed, bool Animation)
        {

        }
        public override bool Equals(object obj)
        {
            if (!(obj is RubikPart)) return false;
            RubikPart b = obj as RubikPart;
            // A row, a column and a slice with the same number are different layers, so the
            // runtime types must match as well.
            if (obj.GetType() != this.GetType()) return false;
            if (PartNum != b.PartNum) return false;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // Reference comparison, as in RubikCube.Equals.
                        if (Orientations[i, j, k] != b.Orientations[i, j, k])
                            return false;
                    }
                }
            }
            return true;
        }
        public bool Is(Type type, int n, RubikCube cube)
        {
            if (this.GetType() != type) return false;
            // Fails once the cube has been Reset, because the cube then holds a new grid while
            // this part still holds the old one.
            if (cube != Orientations) return false;
            if (PartNum != n) return false;
            return true;
        }

        public void MakeOnRotateDone(object sender, EventArgs e)
        {
            OnRotateDone(sender, e);
        }
        protected Orientation[,,] Orientations;
        protected string[] OrientationsHistory;
        /// <summary>
        /// Created anew for each animated turn and disposed by the tick that finishes it.
        /// </summary>
        protected Timer timer;
        /// <summary>
        /// Tick counter of the running animation; the current angle is i / speed × π.
        /// </summary>
        protected int i;
    }
    class RubikRow : RubikPart
    {
        public RubikRow(Orientation[,,] orientations, string[] orientationsHistory, int r)
            : base(orientations,orientationsHistory, r)
        { }
        public override void Rotate(float speed, bool Animation)
        {
            // This path turns immediately, but not while an animated turn is running, as that turn
            // changes the same grid on the timer thread.
            if (Animation == false)
            {
                if (CheckAnimation() == false)
                    return;
                if (speed > 0)
                {
                    FinilizeRotate();
                }
                else
                    BFinilizeRotate();
            }
            else
            {
                // Returns without turning if another animation is running; the request is dropped,
                // not queued.
                if (CheckAnimation() == false)
                    return;
                StartAnimation();
                i = 0;
                UnLock();
                // speed travels as the timer state, and ticks start at once and repeat every 10
                // ms; |speed| is the tick count of a half turn, so a quarter turn takes |speed| /
                // 2 ticks.
                timer = new Timer(new TimerCallback(timer_Tick), speed, 0, 10);
                
            }
        }
        private void timer_Tick(object speed)
        {
            if (Lock() == false) return;
            i++;
            // Worked example: speed 50 reaches 0.5 at i = 25, about 250 ms, when the angle has
            // grown to π/2; speed -50 reaches -0.5 at the same tick and turns backward. With speed
            // 0 the first tick finishes a backward turn, as the immediate path does.
            if ((float)speed > 0 && i / (float)speed >= 0.5f)
            {
                // The lock is not released on this path, so a tick already queued before Dispose
                // takes effect returns at Lock instead of finishing the turn a second time; Rotate
                // releases it when it starts this part's next animated turn.
                timer.Dispose();
                FinilizeRotate();
                return;
            }
            if (i / (float)speed <= -0.5f || (float)speed == 0)
            {
                timer.Dispose();
                BFinilizeRotate();
                return;
            }
            // Only the temporary matrix changes while animating; mat and the grid cells stay as
            // they were until the finishing step.
            for (int k = 0; k < 3; k++) for (int l = 0; l < 3; l++) Orientations[k, PartNum, l].AfterRotateMatrix = Microsoft.DirectX.Matrix.RotationY(i / (float)speed * (float)Math.PI);
            UnLock();
        }
        private void FinilizeRotate()
        {
            // Cycles the layer so a piece at (x, z) moves to (z, 2 - x): corners
            // (0,0)→(0,2)→(2,2)→(2,0)→(0,0) and edges (1,0)→(0,1)→(1,2)→(2,1)→(1,0), while the
            // centre stays. Clones are stored, so no two cells end up sharing one object.
            Orientation o = Orientations[0, PartNum, 0].Clone();
            Orientations[0, PartNum, 0] = Orientations[2, PartNum, 0].Clone();
            Orientations[2, PartNum, 0] = Orientations[2, PartNum, 2].Clone();
            Orientations[2, PartNum, 2] = Orientations[0, PartNum, 2].Clone();
            Orientations[0, PartNum, 2] = o.Clone();
            o = Orientations[0, PartNum, 1].Clone();
            Orientations[0, PartNum, 1] = Orientations[1, PartNum, 0].Clone();
            Orientations[1, PartNum, 0] = Orientations[2, PartNum, 1].Clone();
            Orientations[2, PartNum, 1] = Orientations[1, PartNum, 2].Clone();
            Orientations[1, PartNum, 2] = o.Clone();
            // After this loop each settled mat includes the quarter turn and the animation matrix
            // is back to identity, so it no longer adds a rotation on top.
            for (int b = 0; b < 3; b++) for (int m = 0; m < 3; m++) 
                {
                    Orientations[b, PartNum, m].mat *= Microsoft.DirectX.Matrix.RotationY((float)Math.PI / 2);
                    Orientations[b, PartNum, m].AfterRotateMatrix = Microsoft.DirectX.Matrix.Identity;
                }
            // Cleared before the event is raised so a handler can start the next animated turn;
            // the history is appended only after the handlers return, so they see it without this
            // move.
            StopAnimation();
            MakeOnRotateDone(this, new EventArgs());
            OrientationsHistory[0] = OrientationsHistory[0] + "r" + PartNum.ToString();
        }
        private void BFinilizeRotate()
        {
            // Inverse of FinilizeRotate: a piece at (x, z) moves to (2 - z, x), and the quarter
            // turn goes the other way.
            Orientation o = Orientations[0, PartNum, 0].Clone();
            Orientations[0, PartNum, 0] = Orientations[0, PartNum, 2].Clone();
            Orientations[0, PartNum, 2] = Orientations[2, PartNum, 2].Clone();
            Orientations[2, PartNum, 2] = Orientations[2, PartNum, 0].Clone();
            Orientations[2, PartNum, 0] = o.Clone();
            o = Orientations[1, PartNum, 0].Clone();
            Orientations[1, PartNum, 0] = Orientations[0, PartNum, 1].Clone();
            Orientations[0, PartNum, 1] = Orientations[1, PartNum, 2].Clone();
            Orientations[1, PartNum, 2] = Orientations[2, PartNum, 1].Clone();
            Orientations[2, PartNum, 1] = o.Clone();
            for (int b = 0; b < 3; b++) for (int m = 0; m < 3; m++)
                {
                    Orientations[b, PartNum, m].mat *= Microsoft.DirectX.Matrix.RotationY((float)-Math.PI / 2);
                    Orientations[b, PartNum, m].AfterRotateMatrix = Microsoft.DirectX.Matrix.Identity;
                }
            StopAnimation();
            MakeOnRotateDone(this, new EventArgs());
            // Backward turns add 3 to the number, so codes 0 to 2 are forward and 3 to 5 backward:
            // row 1 appends "r1" forward and "r4" backward.
            OrientationsHistory[0] = OrientationsHistory[0] + "r" + (PartNum + 3).ToString();
        }
    }
    class RubikColumn : RubikPart
    {
        public RubikColumn(Orientation[,,] orientations, string[] orientationsHistory, int r)
            : base(orientations,orientationsHistory, r) { }

        /// <summary>
        /// Same flow as RubikRow.Rotate, for the layer with x = PartNum turning about the X axis.
        /// </summary>
        public override void Rotate(float speed, bool Animation)
        {
            if (Animation == false)
            {
                if (CheckAnimation() == false)
                    return;
                if (speed > 0)
                {
                    FinilizeRotate();
                }
                else
                    BFinilizeRotate();
            }
            else
            {
                if (CheckAnimation() == false)
                    return;
                StartAnimation();
                i = 0;
                UnLock();
                timer = new Timer(new TimerCallback(timer_Tick), speed, 0, 10);

            }
        }
        private void timer_Tick(object speed)
        {
            if (Lock() == false) return;
            i++;
            if ((float)speed > 0 && i / (float)speed >= 0.5f)
            {
                timer.Dispose();
                FinilizeRotate();
                return;
            }
            if (i / (float)speed <= -0.5f || (float)speed == 0)
            {
                timer.Dispose();
                BFinilizeRotate();
                return;
            }
            // Positive angle about X, matching the +π/2 that FinilizeRotate folds in, so the last
            // frame and the settled state agree.
            for (int k = 0; k < 3; k++) for (int l = 0; l < 3; l++) Orientations[PartNum, k, l].AfterRotateMatrix = Microsoft.DirectX.Matrix.RotationX(i / (float)speed * (float)Math.PI);
            UnLock();
        }
        private void FinilizeRotate()
        {
            // A piece at (y, z) moves to (z, 2 - y); BFinilizeRotate moves it to (2 - z, y).
            Orientation o = Orientations[PartNum, 0, 0].Clone();
            Orientations[PartNum, 0, 0] = Orientations[PartNum, 2, 0].Clone();
            Orientations[PartNum, 2, 0] = Orientations[PartNum, 2, 2].Clone();
            Orientations[PartNum, 2, 2] = Orientations[PartNum, 0, 2].Clone();
            Orientations[PartNum, 0, 2] = o.Clone();
            o = Orientations[PartNum, 1, 0].Clone();
            Orientations[PartNum, 1, 0] = Orientations[PartNum, 2, 1].Clone();
            Orientations[PartNum, 2, 1] = Orientations[PartNum, 1, 2].Clone();
            Orientations[PartNum, 1, 2] = Orientations[PartNum, 0, 1].Clone();
            Orientations[PartNum, 0, 1] = o.Clone();
            for (int b = 0; b < 3; b++) for (int m = 0; m < 3; m++)
                {
                    Orientations[PartNum, b, m].mat *= Microsoft.DirectX.Matrix.RotationX((float)Math.PI / 2);
                    Orientations[PartNum, b, m].AfterRotateMatrix = Microsoft.DirectX.Matrix.Identity;
                }
            StopAnimation();
            MakeOnRotateDone(this, new EventArgs());
            // Columns use "c" and slices "s" with the same numbering as rows.
            OrientationsHistory[0] = OrientationsHistory[0] + "c" + PartNum.ToString();
        }
        private void BFinilizeRotate()
        {
            Orientation o = Orientations[PartNum, 0, 0].Clone();
            Orientations[PartNum, 0, 0] = Orientations[PartNum, 0, 2].Clone();
            Orientations[PartNum, 0, 2] = Orientations[PartNum, 2, 2].Clone();
            Orientations[PartNum, 2, 2] = Orientations[PartNum, 2, 0].Clone();
            Orientations[PartNum, 2, 0] = o.Clone();
            o = Orientations[PartNum, 0, 1].Clone();
            Orientations[PartNum, 0, 1] = Orientations[PartNum, 1, 2].Clone();
            Orientations[PartNum, 1, 2] = Orientations[PartNum, 2, 1].Clone();
            Orientations[PartNum, 2, 1] = Orientations[PartNum, 1, 0].Clone();
            Orientations[PartNum, 1, 0] = o.Clone();
            for (int b = 0; b < 3; b++) for (int m = 0; m < 3; m++)
                {
                    Orientations[PartNum, b, m].mat *= Microsoft.DirectX.Matrix.RotationX((float)-Math.PI / 2);
                    Orientations[PartNum, b, m].AfterRotateMatrix = Microsoft.DirectX.Matrix.Identity;
                }
            StopAnimation();
            MakeOnRotateDone(this, new EventArgs());
            OrientationsHistory[0] = OrientationsHistory[0] + "c" + (PartNum + 3).ToString();
        }
    }
    class RubikSlice : RubikPart
    {
        public RubikSlice(Orientation[,,] orientations, string[] orientationsHistory, int r)
            : base(orientations,orientationsHistory, r) { }
        /// <summary>
        /// Same flow again, for the layer with z = PartNum turning about the Z axis.
        /// </summary>
        public override void Rotate(float speed, bool Animation)
        {
            if (Animation == false)
            {
                if (CheckAnimation() == false)
                    return;
                if (speed > 0)
                {
                    FinilizeRotate();
                }
                else
                    BFinilizeRotate();
            }
            else
            {
                if (CheckAnimation() == false)
                    return;
                StartAnimation();
                i = 0;
                UnLock();
                timer = new Timer(new TimerCallback(timer_Tick), speed, 0, 10);

            }
        }
        private void timer_Tick(object speed)
        {
            if (Lock() == false) return;
            i++;
            if ((float)speed > 0 && i / (float)speed >= 0.5f)
            {
                timer.Dispose();
                FinilizeRotate();
                return;
            }
            if (i / (float)speed <= -0.5f || (float)speed == 0)
            {
                timer.Dispose();
                BFinilizeRotate();
                return;
            }
            // Negative angle about Z, matching the -π/2 that FinilizeRotate folds in; a negative
            // speed drives the angle toward +π/2 for the backward turn.
            for (int k = 0; k < 3; k++) for (int l = 0; l < 3; l++) Orientations[k, l, PartNum].AfterRotateMatrix = Microsoft.DirectX.Matrix.RotationZ( i / (float)speed * -(float)Math.PI);
            UnLock();
        }
        private void FinilizeRotate()
        {
            // A piece at (x, y) moves to (2 - y, x), so corner (0,0)→(2,0)→(2,2)→(0,2)→(0,0);
            // BFinilizeRotate moves it to (y, 2 - x).
            Orientation o = Orientations[0, 0, PartNum].Clone();
            Orientations[0, 0, PartNum] = Orientations[0, 2, PartNum].Clone();
            Orientations[0, 2, PartNum] = Orientations[2, 2, PartNum].Clone();
            Orientations[2, 2, PartNum] = Orientations[2, 0, PartNum].Clone();
            Orientations[2, 0, PartNum] = o.Clone();
            o = Orientations[1, 0, PartNum].Clone();
            Orientations[1, 0, PartNum] = Orientations[0, 1, PartNum].Clone();
            Orientations[0, 1, PartNum] = Orientations[1, 2, PartNum].Clone();
            Orientations[1, 2, PartNum] = Orientations[2, 1, PartNum].Clone();
            Orientations[2, 1, PartNum] = o.Clone();
            for (int b = 0; b < 3; b++) for (int m = 0; m < 3; m++)
                {
                    Orientations[b, m, PartNum].mat *= Microsoft.DirectX.Matrix.RotationZ((float)-Math.PI / 2);
                    Orientations[b, m, PartNum].AfterRotateMatrix = Microsoft.DirectX.Matrix.Identity;
                }
            StopAnimation();
            MakeOnRotateDone(this, new EventArgs());
            OrientationsHistory[0] = OrientationsHistory[0] + "s" + PartNum.ToString();
        }
        private void BFinilizeRotate()
        {
            Orientation o = Orientations[0, 0, PartNum].Clone();
            Orientations[0, 0, PartNum] = Orientations[2, 0, PartNum].Clone();
            Orientations[2, 0, PartNum] = Orientations[2, 2, PartNum].Clone();
            Orientations[2, 2, PartNum] = Orientations[0, 2, PartNum].Clone();
            Orientations[0, 2, PartNum] = o.Clone();
            o = Orientations[0, 1, PartNum].Clone();
            Orientations[0, 1, PartNum] = Orientations[1, 0, PartNum].Clone();
            Orientations[1, 0, PartNum] = Orientations[2, 1, PartNum].Clone();
            Orientations[2, 1, PartNum] = Orientations[1, 2, PartNum].Clone();
            Orientations[1, 2, PartNum] = o.Clone();
            for (int b = 0; b < 3; b++) for (int m = 0; m < 3; m++)
                {
                    Orientations[b, m, PartNum].mat *= Microsoft.DirectX.Matrix.RotationZ((float)Math.PI / 2);
                    Orientations[b, m, PartNum].AfterRotateMatrix = Microsoft.DirectX.Matrix.Identity;
                }
            StopAnimation();
            MakeOnRotateDone(this, new EventArgs());
            OrientationsHistory[0] = OrientationsHistory[0] + "s" + (PartNum + 3).ToString();
        }
    }
}
