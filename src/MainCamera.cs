/*
 * Draws a 3×3×3 cube of 27 cubie meshes with Direct3D and turns mouse input into view rotation,
 * face selection and layer turns. Each paint sets up lights and projection, then UpdateHighlight
 * works out what lies under the pointer. DrawCube then draws every cubie and, around the selected
 * face center, the arrows. While drawing them, DrawArrows records which layer and direction a
 * click would turn. A button press reads that state: it stores a face selection or starts
 * partToRotate turning, and dragging changes angles that the Rotation property folds into the
 * view. Shuffle and EndlessShuffle chain random layer turns through rotation-done events.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;
using Font = Microsoft.DirectX.Direct3D.Font;



namespace rubik
{
	/// <summary>
	/// Camera used in the project
	/// </summary>
	class MainCamera:Camera
	{
		/// <summary>
		/// Equals π/2, a quarter turn; every 90° rotation of arrows, orbits and side pick meshes
		/// uses it.
		/// </summary>
		private const float HalfRadian=(float)(System.Math.PI/2);

        /// <summary>
        /// Loaded in MainCamera_OnCreate: Cube is drawn 27 times per frame, fmArrow fourteen times
        /// and fmArrowJunc once around a selected face, and fmOrbit marks the hovered arrow or
        /// junction.
        /// </summary>
        public FileMesh Cube,fmArrow,fmArrowJunc,fmOrbit;
		/// <summary>
		/// Used only as pick candidates in UpdateHighlight and UpdateSideSelection, never drawn
		/// here.
		/// </summary>
		private SelectiveMesh SelectiveCube,SelectiveCubeSide;
		/// <summary>
		/// Receives WorldViewProjection, View and World for each cubie in DrawCube.
		/// </summary>
		public Effect SSpecular;
		/// <summary>
		/// Copied from each paint's device projection so shader matrices and picking in the same
		/// frame agree with what is drawn.
		/// </summary>
		private Matrix Projection;
        /// <summary>
        /// Committed orientation times the angles of a drag in progress; RotX feeds the Y-axis
        /// rotation and RotY the X-axis one, so horizontal drags spin about Y and vertical drags
        /// about X. Mouse-up multiplies the same three factors into rotation and zeroes the angles,
        /// so the value does not jump on release.
        /// </summary>
        private Matrix Rotation { get { return rotation *	Matrix.RotationZ(RotZ) * Matrix.RotationY(RotX) *	Matrix.RotationX(RotY);}}
		/// <summary>
		/// Built by SetupArrowMatrixes; UpdateHighlight and DrawArrows index it, so it must exist
		/// before the first paint.
		/// </summary>
		private Matrix[][] ArrowsMatrixesStart;
		/// <summary>
		/// Eye placed at (0,0,-100) looking along +Z; its Matrix is used both for drawing and for
		/// picking.
		/// </summary>
		private View view;

        /// <summary>
        /// Pointer position relative to the viewport's top-left corner, refreshed on every move.
        /// </summary>
        private Point Mouse=new Point();
        /// <summary>
        /// Anchor for drag deltas; (-1,-1) after release.
        /// </summary>
        private Point MouseStartMoving=new Point(-1,-1);

        /// <summary>
        /// Created in MainCamera_OnCreate, so Shuffle and EndlessShuffle need the device creation
        /// event to have run first.
        /// </summary>
        public RubikCube rc;
        /// <summary>
        /// True between press and release; only then do pointer moves change the drag angles.
        /// </summary>
        private bool Moving=false;
        /// <summary>
        /// Layer a click would turn; DrawArrows sets it from the hovered arrow and clears it when
        /// no arrow 0–13 is hovered.
        /// </summary>
        private RubikPart partToRotate;

        /// <summary>
        /// Drag angles in radians, folded into rotation and reset to zero on release.
        /// </summary>
        private float RotX=0,RotY=0,RotZ=0;
        /// <summary>
        /// Grid coordinates 0–2, with -1 in all three meaning none. UpdateHighlight writes the H
        /// triple from the picked cubie. Mouse-down or UpdateSideSelection write the S triple,
        /// which is either a face-center cubie such as (1,1,2) or all -1.
        /// </summary>
        private int HX=-1,HY=-1,HZ=-1,SX=-1,SY=-1,SZ=-1;
        /// <summary>
        /// Shared by rp_OnRotateDone and rp_OnRotateDone2 for follow-up moves; EndlessShuffle
        /// reseeds it, Shuffle uses its own local generator for the first move.
        /// </summary>
        private Random rand=new Random(Environment.TickCount);
        /// <summary>
        /// Completed-turn count for the Shuffle chain; Shuffle resets it to 0.
        /// </summary>
        private int i;
        /// <summary>
        /// +50 or -50 as chosen in DrawArrows; passed to Rotate on the next press.
        /// </summary>
        private float RotationDirection;
        /// <summary>
        /// Hovered arrow id from UpdateHighlight: 0–13 an arrow, 14 the junction, -1 when a cubie
        /// is hovered or the pointer is outside.
        /// </summary>
        private int HA=-1;
        /// <summary>
        /// Copied from each move event; false makes UpdateHighlight clear all hover state.
        /// </summary>
        private bool MouseInside=false;
        private Matrix rotation=Matrix.Identity;
        private CustomVertex.PositionColored[] SelectedBoxLines;
        private int[] SelectionBoxIndexes;
        /// <summary>
        /// Even index of the arrow set last chosen in ArrowsMatrixesStart (0, 2, 4, 6, 8 or 10);
        /// the next index holds that set's junction and orbit matrices. -1 until DrawArrows first
        /// picks a set.
        /// </summary>
        private int ArrowsMatrixesSelect=-1;

        private Control Window;
        private bool Fullscreen=false;
        /// <summary>
        /// Assigned in MainCamera_OnCreate; painting uses it, so creation must come first.
        /// </summary>
        private DeviceHolder Device;

		/// <summary>
		/// Only wires event handlers and sizes the viewport; device-dependent setup waits for the
		/// creation event.
		/// </summary>
		public MainCamera(System.Windows.Forms.Control window, bool fullscreen)
		{
			OnCreate+=new EventHandler<DeviceEventArgs>(MainCamera_OnCreate);
			OnPaint+=new EventHandler<DeviceEventArgs>(MainCamera_OnPaint);
			OnReset+=new EventHandler<DeviceEventArgs>(MainCamera_OnReset);

			// Viewport starts 59 pixels down and is 30 pixels shorter than the client area;
			// pointer coordinates are taken relative to its origin and its size sets the aspect
			// ratio.
			_locationOnScreen = new Rectangle(0,59,window.ClientSize.Width,window.ClientSize.Height-30);
		
			OnMouseMove+=new EventHandler<MouseMoveEventArgs>(MainCamera_OnMouseMove);
			OnMouseDown+=new EventHandler<MouseEventArgs>(MainCamera_OnMouseDown);
			OnMouseUp+=new EventHandler<MouseEventArgs>(MainCamera_OnMouseUp);
		
			Window=window;
			Fullscreen=fullscreen;
			
			
		}
		/// <summary>
		/// Mouse has been moved
		/// </summary>
		private void MainCamera_OnMouseMove(object sender, MouseMoveEventArgs e)
		{
			// Shifts into viewport space so picking and drag deltas share one origin.
			Mouse = new Point(e.X-_locationOnScreen.X,e.Y-_locationOnScreen.Y);
			MouseInside=e.Inside;
			if(Moving==true)
			{
				if(e.Button==MouseButtons.Left)
				{
					// Delta is negated and divided by 100: dragging from x=200 to x=250 adds
					// (−250+200)/100 = −0.5 radian.
					RotX+=(-Mouse.X+MouseStartMoving.X)/100f;
					RotY+=(-Mouse.Y+MouseStartMoving.Y)/100f;
					// Moving the anchor makes each event add only the change since the previous
					// one.
					MouseStartMoving=Mouse;
				}
				else if(e.Button==MouseButtons.Right)
				{
					// Right-button drags use only horizontal movement and roll the view about Z.
					RotZ+=(-Mouse.X+MouseStartMoving.X)/100f;
					MouseStartMoving=Mouse;
				}
			}
		}
		/// <summary>
		/// Mouse button has been pressed
		/// </summary>
		private void MainCamera_OnMouseDown(object sender, MouseEventArgs e)
		{
			// Every press starts a drag, even one that also selects a face or starts a turn.
			MouseStartMoving = new Point(e.X-_locationOnScreen.X, e.Y-_locationOnScreen.Y);
			Moving = true;


			// Exactly two coordinates equal to 1 means a face-center cubie, e.g. (1,1,2), which
			// becomes the selection directly. UpdateHighlight sets all three H values or none, so
			// the third is 0 or 2 here.
			if( (HX==1 && HY==1 &&HZ!=1) ||
				(HX==1 && HY!=1 && HZ==1) ||
				(HX!=1 && HY==1 && HZ==1))
			{
				SX=HX;
				SY=HY;
				SZ=HZ;
			}
			else if(HX!=-1 && HY!=-1 && HZ!=-1)
			{
				// Any other hovered cubie (corner, edge or core) asks which of its six sides is
				// under the pointer and selects the center of that face instead.
				UpdateSideSelection();
			}

			// DrawArrows in the previous paint set partToRotate when an arrow 0–13 was hovered, so
			// a press on such an arrow starts the turn.
			if(partToRotate != null)
				partToRotate.Rotate(RotationDirection,true);

		}
		/// <summary>
		/// Mouse button has been released
		/// </summary>
		private void MainCamera_OnMouseUp(object sender, MouseEventArgs e)
		{
			// Marks that no drag anchor is active.
			MouseStartMoving = new Point(-1, -1);

			if(Moving==true)
			{
				// Bakes the drag into rotation with the same factor order the Rotation property
				// uses, so the view stays where the drag left it.
				rotation *=	Matrix.RotationZ(RotZ) * Matrix.RotationY(RotX) *	Matrix.RotationX(RotY);
				RotX=0;
				RotY=0;
				RotZ=0;

			}
			Moving=false;
		}
		/// <summary>
		/// Caled when the device is reset
		/// </summary>
		private void MainCamera_OnReset(object sender, DeviceEventArgs e)
		{

		}
		/// <summary>
		/// Caled when the device paints the scene
		/// </summary>
		private void MainCamera_OnPaint(object sender, DeviceEventArgs e)
		{

			
			// Order matters: the projection set here is read by UpdateHighlight, and
			// UpdateHighlight's hover state is read by DrawCube and DrawArrows in the same frame.
			// UpdateHighlight picks among the arrows of the set left by the previous DrawArrows
			// call.
			SetupLights(Device);
			SetupViewProjection(Device);
			UpdateHighlight();
			// Clears color to blue and depth to 1.0 before any cubie is drawn.
			Device.Clear(ClearFlags.ZBuffer|ClearFlags.Target, System.Drawing.Color.Blue, 1.0f, 0);

			DrawCube(Device);
			
		}
		/// <summary>
		/// Called when the device is created
		/// </summary>
		private void MainCamera_OnCreate(object sender, DeviceEventArgs e)
		{
			// Stored first; every load below and all later paints use it.
			Device = e.device;
			
			// Eye at z=-100 looking toward +Z with +Y up, so the cube at the origin is 100 units
			// away.
			view = new View(Device, new Vector3(0f, 0f, -100f), new Vector3(0f, 0f, 1f), new Vector3(0f, 1f, 0f));
			
			rc=new RubikCube();

			RotX=0;
			RotY=0;
			// Starting view orientation; RotX and RotY are zeroed just above, so Rotation equals
			// this matrix while RotZ is also 0.
			rotation=Matrix.RotationZ(((float)Math.PI/4))*Matrix.RotationX(-0.95532346f)*Matrix.RotationZ(-(float)Math.PI/3.0f); 

			// Drawn meshes load through FileMesh, pick meshes through SelectiveMesh's own loader,
			// all from files under Models/.
			Cube = new FileMesh();
			Cube.LoadFromFile(Device, "Models/Cube.x");
            fmArrow=new FileMesh();
            fmArrow.LoadFromFile(Device, "Models/Arrow.x");
            fmArrowJunc=new FileMesh();
            fmArrowJunc.LoadFromFile(Device, "Models/ArrowJunc.x");
            fmOrbit=new FileMesh();
            fmOrbit.LoadFromFile(Device, "Models/Orbit.x");
            
			SelectiveCube=SelectiveMesh.LoadFromFile(Device, "Models/SelectiveCube.x");
			SelectiveCubeSide=SelectiveMesh.LoadFromFile(Device, "Models/SelectiveCubeSide.x");

			// Shader compiled from the text the resource reader returns for SSpecular.fx.
			SSpecular = Microsoft.DirectX.Direct3D.Effect.FromString(Device,
				(string)Resources.ResourceReader.GetResource("SSpecular.fx"), null, null, 0, null);

			// Must run before the first paint, because UpdateHighlight and DrawArrows index the
			// table it builds.
			SetupArrowMatrixes();
		}	
		/// <summary>
		/// Draws the rubik cube and arrows
		/// </summary>
		private void DrawCube(Microsoft.DirectX.Direct3D.Device device)
		{
            Matrix rot0,rot;

			// Loops over grid index (i,j,k); the orientation lookup uses 2-j, so j=0, drawn at
			// y=-11, reads the model's row index 2.
			for(int i=0;i<3;++i)
				for(int j=0;j<3;++j)
					for(int k=0;k<3;++k)
					{
						// World is the cubie's own orientation, then its grid offset (i*11-11
						// gives -11, 0 or 11), then the part's AfterRotateMatrix, then the view
						// rotation. In the row-vector order DirectX uses, the leftmost factor
						// applies first.
						rot0=rc.GetOrientation(i, 2-j, k).mat;
						rot=Rotation;
						rot0=device.Transform.World =rot0 *  Matrix.Translation(i*11-11, j*11-11, k*11-11)
							* rc.GetOrientation(i, 2-j, k).AfterRotateMatrix * rot;

						// hb marks the cubie under the pointer, sb the selected face-center cubie.
						bool hb=(HX==i && HY==j && HZ==k),
							sb=(SX==i && SY==j && SZ==k);
						// Marks every cubie in the selected face's layer: only the non-1
						// coordinate of S is compared, so for S=(1,1,2) all nine cubies with k=2
						// match.
						bool nhb=((SX==i && SX!=1) || (SY==j && SY!=1) || (SZ==k && SZ!=1));
						if(!hb && !sb && !nhb)
						{
							SSpecular.SetValue("WorldViewProjection", rot0 * view.Matrix * Projection);
							SSpecular.SetValue("View", view.Matrix);
							SSpecular.SetValue("World", rot0);		
							Cube.Draw(device,SSpecular);
						}
						else
						{
							// Scaling after the world transform works about the world origin, so
							// the cubie both grows and moves outward by 10%: a point at x=11 ends
							// at x=12.1.
							rot0=device.Transform.World = rot0 * Matrix.Scaling(1.1f, 1.1f, 1.1f);
							SSpecular.SetValue("WorldViewProjection", rot0 * view.Matrix * Projection);
							SSpecular.SetValue("View", view.Matrix);
							SSpecular.SetValue("World", rot0);		
							Cube.Draw(device,SSpecular);
							// Arrows are drawn once per frame, from the pass over the selected
							// cubie.
							if(sb)
								DrawArrows(device);
						}
							
					}
			
			// Unbinds texture stage 0 after all cubies are drawn.
			device.SetTexture(0,null);
		}
		/// <summary>
		/// Sets lights up
		/// </summary>
		private void SetupLights(Microsoft.DirectX.Direct3D.Device device)
		{
			// One point light at z=-50, between the eye at z=-100 and the cube; all light state is
			// set again on each paint.
			device.Lights[0].Type = LightType.Point;
			device.Lights[0].Position = new Vector3(0f,0f,-50f);
			device.Lights[0].Diffuse = Color.Gray;
			device.Lights[0].Attenuation0 = 0.6f;
			device.Lights[0].Range = 10000f;
			device.Lights[0].Specular = Color.Gray;
			device.Lights[0].Enabled = true;

			device.RenderState.SpecularEnable=true;
			// Specular color comes from vertex color 1, the diffuse vertex color.
			device.RenderState.SpecularMaterialSource=ColorSource.Color1;
			device.RenderState.Lighting=true;
		}
		/// <summary>
		/// Sets views and projection up
		/// </summary>
		private void SetupViewProjection(Microsoft.DirectX.Direct3D.Device device)
		{
			// 45° field of view with aspect taken from the viewport: 800×570 gives about 1.40.
			// Near 1 and far 10000 enclose the cube 100 units away. The result is also kept in
			// Projection for shaders and picking.
			Projection = device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI/4, (float)_locationOnScreen.Width / _locationOnScreen.Height, 1f, 10000f);
			view.Present(device);
		}
		/// <summary>
		/// Everything dealing with highlighting
		/// </summary>
		private void UpdateHighlight()
		{
			
				// Outside the viewport nothing is hovered, so HA and the H triple are cleared and
				// picking is skipped.
				if(MouseInside==false)
				{
					HA=HX=HY=HZ=-1;
					return;
				}

            // Candidates get ids 0–26 for cubies, 27 onward for arrows, then the junction.
            Selection sel=new Selection();

            Matrix rot=Rotation;

            for(int i=0;i<3;i++)
                for(int j=0;j<3;j++)
                    for(int k=0;k<3;k++)
                    {
                        // Places the pick cube like DrawCube places a cubie, but without the
                        // cubie's own orientation matrix. Its id i*9+j*3+k is decoded below.
                        Matrix world = Matrix.Translation(i * 11 - 11, j * 11 - 11, k * 11 - 11)
							* rc.GetOrientation(i, 2 - j, k).AfterRotateMatrix * rot;
                        sel.Add(SelectiveCube,
                            world * view.Matrix  * Projection,
                            i*9+j*3+k);
                    }
            
            // Arrows are pickable only after DrawArrows has chosen a set. The fourteen arrows get
            // ids 27–40 and the junction 41, so HA later ranges 0–14.
            if(ArrowsMatrixesSelect>=0)
            {
                for(int i=0;i<ArrowsMatrixesStart[ArrowsMatrixesSelect].Length;i++)
                    sel.Add(fmArrow,ArrowsMatrixesStart[ArrowsMatrixesSelect][i]*rot*view.Matrix*Projection,i+27);
                sel.Add(fmArrowJunc,
                    ArrowsMatrixesStart[ArrowsMatrixesSelect+1][0]*rot*view.Matrix*Projection,
                    ArrowsMatrixesStart[ArrowsMatrixesSelect].Length+27);
            }

            // The Selection chooses the candidate under the pointer from the pointer position and
            // viewport size.
            int ret=sel.Select(new Vector2(Mouse.X,Mouse.Y),
                new Vector2(_locationOnScreen.Width,_locationOnScreen.Height));

            // Decodes base 3: ret=14 gives HZ=14%3=2, then 4 gives HY=1, then 1 gives HX=1, i.e.
            // cubie (1,1,2).
            if(ret<27)
			{				
                HA=-1;
                HZ=ret%3;
				ret=ret/3;
				HY=ret%3;
				ret=ret/3;
				HX=ret%3;
			}
			else
			{
				// An arrow or the junction is hovered: HA is its offset from 27 and the cubie
				// hover is cleared.
				HA=ret-27;
				HX=HY=HZ=-1;
			}
		}
		/// <summary>
		/// Called on a press over a cubie that is not a face center. Places the side pick mesh six
		/// ways around that cubie and turns the picked side into the center cubie of the matching
		/// face of the whole cube.
		/// </summary>
		private void UpdateSideSelection()
		{
			// Nothing to test when no cubie is hovered.
			if(HX<0 || HY<0 || HZ<0)
				return;	

            Selection sel=new Selection();

            // Same world placement as the hovered cubie gets in UpdateHighlight.
            Matrix world = Matrix.Translation(HX * 11 - 11, HY * 11 - 11, HZ * 11 - 11)
                * rc.GetOrientation(HX, 2 - HY, HZ).AfterRotateMatrix * Rotation;
            // Ids pair opposite sides: 0/1 differ by a mirror in Y, 2/3 are quarter turns about X
            // with 3 mirrored in Z, 4/5 quarter turns about Z with 5 mirrored in X.
            sel.Add(SelectiveCubeSide, world * view.Matrix * Projection, 0);
            sel.Add(SelectiveCubeSide, Matrix.Scaling(1, -1, 1) * world * view.Matrix * Projection, 1);
            sel.Add(SelectiveCubeSide, Matrix.RotationX(HalfRadian) * world * view.Matrix * Projection, 2);
            sel.Add(SelectiveCubeSide, Matrix.RotationX(HalfRadian) * Matrix.Scaling(1, 1, -1) * world * view.Matrix * Projection, 3);
            sel.Add(SelectiveCubeSide, Matrix.RotationZ(HalfRadian) * world * view.Matrix * Projection, 4);
            sel.Add(SelectiveCubeSide, Matrix.RotationZ(HalfRadian) * Matrix.Scaling(-1, 1, 1) * world * view.Matrix * Projection, 5);

            int ret=sel.Select(new Vector2(Mouse.X, Mouse.Y),
                new Vector2(_locationOnScreen.Width, _locationOnScreen.Height));
			// Each side id maps to the face center that shares it, e.g. side 1 selects (1,0,1).
			switch(ret)
			{
				case 0:
					SX=1;
					SY=2;
					SZ=1;		
					break;
				case 1:
					SX=1;
					SY=0;
					SZ=1;		
					break;
				case 2:
					SX=1;
					SY=1;
					SZ=2;		
					break;
				case 3:
					SX=1;
					SY=1;
					SZ=0;		
					break;
				case 4:
					SX=0;
					SY=1;
					SZ=1;		
					break;
				case 5:
					SX=2;
					SY=1;
					SZ=1;		
					break;
				// A pick outside 0–5 clears the selection.
				default:
					SX=SY=SZ=-1;		
					break;
			}
		}
		/// <summary>
		/// Draws the arrows
		/// </summary>
		private void DrawArrows(Microsoft.DirectX.Direct3D.Device device)
		{
			// Arrows use only the view rotation, not a cubie's transforms, so they stay at fixed
			// places around the cube as layers turn.
			Matrix mat=Rotation;
			
			// r, c and s hold the selected face's own layer as a row, column or slice index.
			// Arrows 2, 3 and 6–9 use fmr, fmn or fmt to choose row, column or slice. Arrows 4, 5
			// and 10–13 use fml, fmc or fmb the same way.
			int r=-1,c=-1,s=-1;
			bool fmr=false,fml=false,fmn=false,fmc=false,fmt=false,fmb=false;
			// Fourteen orbit matrices per face, one per arrow id, rebuilt each frame from
			// Environment.TickCount/500, so they spin one radian every 500 ms; paired entries turn
			// in opposite senses.
			Matrix[] orbits=new Matrix[0];
			
            // Reset, then set by whichever switch below matches. S is a face center, so exactly
            // one of the three switches does.
            ArrowsMatrixesSelect=-1;
			
			// Selected face at z layer 0 or 2: arrows 0/1 turn slice s, fmr routes arrows 2, 3 and
			// 6–9 to rows, and fmc routes 4, 5 and 10–13 to columns.
			switch(SZ)
			{
				case 0:
					s=0;
                    orbits=new Matrix[] { Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, -11),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, -11), 
                        Matrix.RotationZ(-Environment.TickCount / 500f)*Matrix.RotationX(-HalfRadian), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian), 
                        Matrix.RotationZ(-Environment.TickCount / 500f)*Matrix.RotationY(-HalfRadian), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0),
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0) };
                    this.ArrowsMatrixesSelect = 0;

					fmr=fmc=true;
					break;
				case 2:
					s=2;
                    orbits = new Matrix[] { Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, 11),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, 11), 
                        Matrix.RotationZ(-Environment.TickCount / 500f)*Matrix.RotationX(-HalfRadian), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian), 
                        Matrix.RotationZ(-Environment.TickCount / 500f)*Matrix.RotationY(-HalfRadian), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0),
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0) };
                    this.ArrowsMatrixesSelect = 2;

					fmr=fmc=true;
					break;
			}
			// SY=0, drawn at y=-11, maps to row 2 because DrawCube flips j. fmt routes arrows 2, 3
			// and 6–9 to slices, and fmc routes 4, 5 and 10–13 to columns.
			switch(SY)
			{
				case 0:
					r=2;
                    orbits = new Matrix[] { Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -11, 0), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -11, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f), 
                        Matrix.RotationZ(-Environment.TickCount / 500f), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian), Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0) };
                    this.ArrowsMatrixesSelect = 4;

					fmc=fmt=true;
					break;
				case 2:
					r=0;
                    orbits = new Matrix[] { Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 11, 0), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 11, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f), 
                        Matrix.RotationZ(-Environment.TickCount / 500f), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian),
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian), Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12), 
                        Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(12, 0, 0), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0), 
                        Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-12, 0, 0) };
                    this.ArrowsMatrixesSelect = 6;

					fmc=fmt=true;
					break;
			}			
			// SX picks column c directly; fmr routes arrows 2, 3 and 6–9 to rows and fmb routes 4,
			// 5 and 10–13 to slices.
			switch(SX)
			{
				case 0:
					c=0;
					orbits=new Matrix[]{Matrix.RotationZ(-Environment.TickCount/500f)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(-11,0,0), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(-11, 0, 0), 
                    Matrix.RotationZ(-Environment.TickCount / 500f)*Matrix.RotationX(-HalfRadian), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian), Matrix.RotationZ(-Environment.TickCount / 500f),
                    Matrix.RotationZ(Environment.TickCount / 500f), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12)};
                    this.ArrowsMatrixesSelect = 8;

					fmr=fmb=true;
					
					break;
				case 2:
					c=2;
                    orbits = new Matrix[] { Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(11, 0, 0), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationY(-HalfRadian) * Matrix.Translation(11, 0, 0), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian), Matrix.RotationZ(-Environment.TickCount / 500f),
                    Matrix.RotationZ(Environment.TickCount / 500f), Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, 12, 0), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.RotationX(-HalfRadian) * Matrix.Translation(0, -12, 0), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, 12), 
                    Matrix.RotationZ(-Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12), 
                    Matrix.RotationZ(Environment.TickCount / 500f) * Matrix.Translation(0, 0, -12) };
                    this.ArrowsMatrixesSelect = 10;

					fmr=fmb=true;
					break;
			}
			
			// Arrow 0 of the set; when hovered it arms a +50 turn of the selected face's own
			// layer, whichever of r, c or s is set.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][0]*mat;
			if(HA==0)
			{
				fmArrow.Draw(device);
				RotationDirection=50;
				if(r!=-1)
					partToRotate=rc.GetRow(r);
				if(c!=-1)
					partToRotate=rc.GetColumn(c);
				if(s!=-1)
					partToRotate=rc.GetSlice(s);
			}
			else
				fmArrow.Draw(device);

			// Arrow 1 arms the opposite direction, -50, on the same layer.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][1]*mat;
			if(HA==1)
			{
				fmArrow.Draw(device);
				RotationDirection=-50;
				if(r!=-1)
					partToRotate=rc.GetRow(r);
				if(c!=-1)
					partToRotate=rc.GetColumn(c);
				if(s!=-1)
					partToRotate=rc.GetSlice(s);
			}
			else
				fmArrow.Draw(device);

			// Arrows 2 and 3 arm -50 and +50 turns of middle layer 1 of the family chosen by
			// fmr/fmn/fmt.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][2]*mat;
			if(HA==2)
			{
				fmArrow.Draw(device);
				RotationDirection=-50;
				if(fmr)
					partToRotate=rc.GetRow(1);
				if(fmn)
					partToRotate=rc.GetColumn(1);
				if(fmt)
					partToRotate=rc.GetSlice(1);
			}
			else
				fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][3]*mat;
			if(HA==3)
			{
				fmArrow.Draw(device);
				RotationDirection=50;
				if(fmr)
					partToRotate=rc.GetRow(1);
				if(fmn)
					partToRotate=rc.GetColumn(1);
				if(fmt)
					partToRotate=rc.GetSlice(1);
			}
			else
				fmArrow.Draw(device);

			// Arrows 4 and 5 arm +50 and -50 turns of middle layer 1 of the family chosen by
			// fml/fmc/fmb.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][4]*mat;
			if(HA==4)
			{
				fmArrow.Draw(device);
				RotationDirection=50;
				if(fml)
					partToRotate=rc.GetRow(1);
				if(fmc)
					partToRotate=rc.GetColumn(1);
				if(fmb)
					partToRotate=rc.GetSlice(1);
			}
			else
				fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][5]*mat;
			if(HA==5)
			{
				fmArrow.Draw(device);
				RotationDirection=-50;
				if(fml)
					partToRotate=rc.GetRow(1);
				if(fmc)
					partToRotate=rc.GetColumn(1);
				if(fmb)
					partToRotate=rc.GetSlice(1);
			}
			else
				fmArrow.Draw(device);

			// Arrows 6–9 turn outer layers of the fmr/fmn/fmt family: 6/7 take row or column 0 or
			// slice 2, and 8/9 take row or column 2 or slice 0.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][6]*mat;
			if(HA==6)
			{
                fmArrow.Draw(device);
				RotationDirection=-50;
				if(fmr)
					partToRotate=rc.GetRow(0);
				if(fmn)
					partToRotate=rc.GetColumn(0);
				if(fmt)
					partToRotate=rc.GetSlice(2);
			}
			else
                fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][7]*mat;
			if(HA==7)
			{
                fmArrow.Draw(device);
				RotationDirection=50;
				if(fmr)
					partToRotate=rc.GetRow(0);
				if(fmn)
					partToRotate=rc.GetColumn(0);
				if(fmt)
					partToRotate=rc.GetSlice(2);
			}
			else
                fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][8]*mat;
			if(HA==8)
			{
                fmArrow.Draw(device);
				RotationDirection=-50;
				if(fmr)
					partToRotate=rc.GetRow(2);
				if(fmn)
					partToRotate=rc.GetColumn(2);
				if(fmt)
					partToRotate=rc.GetSlice(0);
			}
			else
                fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][9]*mat;
			if(HA==9)
			{
                fmArrow.Draw(device);
				RotationDirection=50;
				if(fmr)
					partToRotate=rc.GetRow(2);
				if(fmn)
					partToRotate=rc.GetColumn(2);
				if(fmt)
					partToRotate=rc.GetSlice(0);
			}
			else
                fmArrow.Draw(device);

			// Arrows 10–13 use the fml/fmc/fmb family with the same index for all three: 10/11
			// take index 2 and 12/13 index 0.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][10]*mat;
			if(HA==10)
			{
                fmArrow.Draw(device);
				RotationDirection=50;
				if(fml)
					partToRotate=rc.GetRow(2);
				if(fmc)
					partToRotate=rc.GetColumn(2);
				if(fmb)
					partToRotate=rc.GetSlice(2);
			}
			else
                fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][11]*mat;
			if(HA==11)
			{
                fmArrow.Draw(device);
				RotationDirection=-50;
				if(fml)
					partToRotate=rc.GetRow(2);
				if(fmc)
					partToRotate=rc.GetColumn(2);
				if(fmb)
					partToRotate=rc.GetSlice(2);
			}
			else
                fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][12]*mat;
			if(HA==12)
			{
                fmArrow.Draw(device);
				RotationDirection=50;
				if(fml)
					partToRotate=rc.GetRow(0);
				if(fmc)
					partToRotate=rc.GetColumn(0);
				if(fmb)
					partToRotate=rc.GetSlice(0);
			}
			else
                fmArrow.Draw(device);

			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect][13]*mat;
			if(HA==13)
			{
                fmArrow.Draw(device);
				RotationDirection=-50;
				if(fml)
					partToRotate=rc.GetRow(0);
				if(fmc)
					partToRotate=rc.GetColumn(0);
				if(fmb)
					partToRotate=rc.GetSlice(0);
			}
			else
                fmArrow.Draw(device);
			
			// The junction placement is the first matrix of the set's following entry, and the
			// junction is drawn every time the arrows are.
			device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect+1][0]*mat;
            fmArrowJunc.Draw(device);

			// A hovered arrow gets its spinning orbit; hovering the junction (HA=14) shows two
			// fixed orbits from the following entry.
			if(HA>=0 && HA<14)
			{
				device.Transform.World=orbits[HA]*mat;
                fmOrbit.Draw(device);
			}
			else if(HA==14)
			{
				device.Transform.World=ArrowsMatrixesStart[ArrowsMatrixesSelect+1][1]*mat;
                fmOrbit.Draw(device);
                device.Transform.World = ArrowsMatrixesStart[ArrowsMatrixesSelect + 1][2] * mat;
                fmOrbit.Draw(device);
            }
                
			// Nothing is armed unless an arrow 0–13 is hovered, so a press on the junction or
			// elsewhere starts no turn.
			if(HA<0 || HA>13)
				if(partToRotate!=null)
					partToRotate=null;
		}
		/// <summary>
		/// Sets arrows start positions
		/// </summary>
		private void SetupArrowMatrixes()
		{
			// Twelve entries in six pairs, one pair per face. Even entries hold the 14 arrow
			// placements for ids 0–13. Odd entries hold the junction placement plus the two orbit
			// placements shown for HA=14. Pairs 0/1 and 2/3 serve z layers 0 and 2, 4/5 and 6/7 y
			// layers 0 and 2, and 8/9 and 10/11 x layers 0 and 2, matching the indices DrawArrows
			// sets.
			ArrowsMatrixesStart=new Matrix[][]
			{
				new Matrix[]{Matrix.Translation(-0.2f,23.33f,-11f), Matrix.Scaling(-1,1,1)*Matrix.Translation(0.2f,23.33f,-11f),
					Matrix.RotationX(-HalfRadian)*Matrix.Translation(0.8f,0,-23.33f), Matrix.Scaling(-1,1,1)*Matrix.RotationX(-HalfRadian)*Matrix.Translation(-0.8f,0,-23.33f),
					Matrix.RotationZ(HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(0,0.8f,-23.33f), Matrix.RotationZ(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(0,-0.8f,-23.33f),
					Matrix.RotationX(-HalfRadian)*Matrix.Translation(-0.2f,12f,-23.33f), Matrix.Scaling(-1,1,1)*Matrix.RotationX(-HalfRadian)*Matrix.Translation(0.2f,12f,-23.33f),
					Matrix.RotationX(-HalfRadian)*Matrix.Translation(-0.2f,-12f,-23.33f), Matrix.Scaling(-1,1,1)*Matrix.RotationX(-HalfRadian)*Matrix.Translation(0.2f,-12f,-23.33f),
					Matrix.RotationZ(HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(12,-0.2f,-23.33f), Matrix.RotationZ(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(12,0.2f,-23.33f),
					Matrix.RotationZ(HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(-12,-0.2f,-23.33f), Matrix.RotationZ(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-12,0.2f,-23.33f)},
				new Matrix[]{Matrix.RotationY(HalfRadian)*Matrix.Translation(0,0,-23.33f), Matrix.RotationX(HalfRadian),Matrix.RotationY(HalfRadian)},
					new Matrix[]{Matrix.Translation(-0.2f,23.33f,11), Matrix.Scaling(-1,1,1)*Matrix.Translation(0.2f,23.33f,11),
					Matrix.Scaling(-1,1,1)*Matrix.RotationX(HalfRadian)*Matrix.Translation(-0.8f,0,23.33f), Matrix.RotationX(HalfRadian)*Matrix.Translation(0.8f,0,23.33f),
					Matrix.RotationZ(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(0,-0.8f,23.33f), Matrix.RotationZ(HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(0,0.8f,23.33f),
					Matrix.Scaling(-1,1,1)*Matrix.RotationX(HalfRadian)*Matrix.Translation(0.2f,12f,23.33f), Matrix.RotationX(HalfRadian)*Matrix.Translation(-0.2f,12f,23.33f),
					Matrix.Scaling(-1,1,1)*Matrix.RotationX(HalfRadian)*Matrix.Translation(0.2f,-12f,23.33f), Matrix.RotationX(HalfRadian)*Matrix.Translation(-0.2f,-12f,23.33f),
					Matrix.RotationZ(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(12,0.2f,23.33f), Matrix.RotationZ(HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(12,-0.2f,23.33f),
					Matrix.RotationZ(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(-12,0.2f,23.33f), Matrix.RotationZ(HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-12,-0.2f,23.33f)},
				new Matrix[]{Matrix.RotationY(HalfRadian)*Matrix.Translation(0,0,23.33f), Matrix.RotationX(HalfRadian),Matrix.RotationY(HalfRadian)},
					new Matrix[]{Matrix.Scaling(-1,1,1)*Matrix.RotationX(-HalfRadian)*Matrix.Translation(0.2f,-11f,-23.33f), 	Matrix.RotationX(-HalfRadian)*Matrix.Translation(-0.2f,-11f,-23.33f), 
					Matrix.RotationX((float)Math.PI)*Matrix.Translation(0.8f,-23.33f,0),Matrix.Scaling(-1,1,1)*Matrix.RotationX((float)Math.PI)*Matrix.Translation(-0.8f,-23.33f,0),
					Matrix.RotationY(HalfRadian)*Matrix.RotationZ((float)Math.PI)*Matrix.Translation(0,-23.33f,-0.8f), Matrix.RotationZ((float)Math.PI)*Matrix.RotationY(HalfRadian)*Matrix.Translation(0,-23.33f,0.8f),
					Matrix.RotationX((float)Math.PI)*Matrix.Translation(-0.2f,-23.33f,12), Matrix.Scaling(-1,1,1)*Matrix.RotationX((float)Math.PI)*Matrix.Translation(0.2f,-23.33f,12),
					Matrix.RotationX((float)Math.PI)*Matrix.Translation(-0.2f,-23.33f,-12), Matrix.Scaling(-1,1,1)*Matrix.RotationX((float)Math.PI)*Matrix.Translation(0.2f,-23.33f,-12),
					Matrix.RotationY(HalfRadian)*Matrix.RotationZ((float)Math.PI)*Matrix.Translation(12,-23.33f,0.2f), Matrix.RotationZ((float)Math.PI)*Matrix.RotationY(HalfRadian)*Matrix.Translation(12,-23.33f,-0.2f),
					Matrix.RotationY(HalfRadian)*Matrix.RotationZ((float)Math.PI)*Matrix.Translation(-12,-23.33f,0.2f), Matrix.RotationZ((float)Math.PI)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-12,-23.33f,-0.2f) },
				new Matrix[]{Matrix.RotationX(HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(0,-23.33f,0),Matrix.RotationZ(HalfRadian),Matrix.RotationY(HalfRadian)},
					new Matrix[]{Matrix.Scaling(-1,1,1)*Matrix.RotationX(-HalfRadian)*Matrix.Translation(0.2f, 11,-23.33f),Matrix.RotationX(-HalfRadian)*Matrix.Translation(-0.2f,11,-23.33f),
					Matrix.Scaling(-1,1,1)*Matrix.Translation(-0.8f, 23.33f,0),Matrix.Translation(0.8f,23.33f,0),
					Matrix.RotationY(-HalfRadian)*Matrix.Translation(0,23.33f,0.8f),Matrix.RotationY(HalfRadian)*Matrix.Translation(0,23.33f,-0.8f),
					Matrix.Scaling(-1,1,1)*Matrix.Translation(0.2f,23.33f,12),Matrix.Translation(-0.2f,23.33f,12),
					Matrix.Scaling(-1,1,1)*Matrix.Translation(0.2f,23.33f,-12), Matrix.Translation(-0.2f,23.33f,-12),
					Matrix.RotationY(-HalfRadian)*Matrix.Translation(12,23.33f,-0.2f),Matrix.RotationY(HalfRadian)*Matrix.Translation(12,23.33f,0.2f), 
					Matrix.RotationY(-HalfRadian)*Matrix.Translation(-12,23.33f,-0.2f),Matrix.RotationY(HalfRadian)*Matrix.Translation(-12,23.33f,0.2f)},
				new Matrix[]{Matrix.RotationX(HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(0,23.33f,0), Matrix.RotationZ(HalfRadian),Matrix.RotationY(HalfRadian)},
					new Matrix[]{Matrix.Scaling(1,-1,1)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(-11,	23.33f,-0.2f),
					Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(-11,23.33f,0.2f),
					Matrix.Scaling(1,-1,1)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(-23.33f,0,-0.8f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(-23.33f,0,0.8f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-23.33f,0.8f,0),
					Matrix.RotationY(HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-23.33f,-0.8f,0),
					Matrix.Scaling(1,-1,1)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(-23.33f,12,0.2f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(-23.33f,12,-0.2f),
					Matrix.Scaling(1,-1,1)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(-23.33f,-12,0.2f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(-23.33f,-12,-0.2f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-23.33f,-0.2f,12),
					Matrix.RotationY(HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-23.33f,0.2f,12),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-23.33f,-0.2f,-12),
					Matrix.RotationY(HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.Translation(-23.33f,0.2f,-12)},
				new Matrix[]{Matrix.RotationX(HalfRadian)*Matrix.RotationZ((float)Math.PI)*Matrix.Translation(-23.33f,0,0), Matrix.RotationZ(HalfRadian),Matrix.RotationX(HalfRadian)},
					new Matrix[]{Matrix.Scaling(1,-1,1)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation( 11,	23.33f,-0.2f),
					Matrix.RotationX(-HalfRadian)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(11,23.33f,0.2f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(23.33f,0,0.8f),
					Matrix.Scaling(1,-1,1)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(23.33f,0,-0.8f),
					Matrix.RotationY(HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(23.33f,-0.8f,0),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(23.33f,0.8f,0),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(23.33f,12,-0.2f),
					Matrix.Scaling(1,-1,1)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(23.33f,12,0.2f),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationZ(-HalfRadian)*Matrix.Translation(23.33f,-12,-0.2f),
					Matrix.Scaling(1,-1,1)*Matrix.RotationY(HalfRadian)*Matrix.RotationZ(HalfRadian)*Matrix.Translation(23.33f,-12,0.2f),
					Matrix.RotationY(HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(23.33f,0.8f,12),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(23.33f,-0.8f,12),
					Matrix.RotationY(HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(23.33f,0.8f,-12),
					Matrix.RotationY(-HalfRadian)*Matrix.RotationX(-HalfRadian)*Matrix.RotationY(-HalfRadian)*Matrix.Translation(23.33f,-0.8f,-12)},
				new Matrix[]{Matrix.RotationX(HalfRadian)*Matrix.RotationZ((float)Math.PI)*Matrix.Translation(23.33f,0,0), Matrix.RotationZ(HalfRadian),Matrix.RotationX(HalfRadian)}
			};
		}
		/// <summary>
		/// Shuffles the cube
		/// </summary>
		public void Shuffle()
		{
			// Starts a chain of turns: this picks the first with a local Random, and
			// rp_OnRotateDone picks the rest using the rand field.
			i=0;
			Random rand=new Random(Environment.TickCount);
			// First draw picks the family (row, column or slice), the second its index 0–2, giving
			// one of nine layers.
			int a=rand.Next(0,3);
			switch(a)
			{
				case 0:
					a=rand.Next(0,3);
					RubikPart rp=rc.GetRow(a);
					// Subscribing before Rotate lets the completion event continue the chain.
					rp.OnRotateDone+=new EventHandler(rp_OnRotateDone);
					rp.Rotate(50,true);
					break;
				case 1:
					a=rand.Next(0,3);
					rp=rc.GetColumn(a);
					rp.OnRotateDone+=new EventHandler(rp_OnRotateDone);
					rp.Rotate(50,true);
					break;
				case 2:
					a=rand.Next(0,3);
					rp=rc.GetSlice(a);
					rp.OnRotateDone+=new EventHandler(rp_OnRotateDone);
					rp.Rotate(50,true);
					break;
			}
		}
		/// <summary>
		/// Raised when rotation of the cube is done
		/// </summary>
		private void rp_OnRotateDone(object sender, EventArgs e)
		{
			RubikPart rp=sender as RubikPart;
			// Counts completed turns: the chain stops when the 50th finishes, so 50 turns run in
			// total.
			i++;
			if(i>=50)
			{
				rp.OnRotateDone-=new EventHandler(rp_OnRotateDone);
				return;
			}
			
			// Picks the next layer the same way as Shuffle, but from the shared rand field.
			int a=rand.Next(0,3);
			switch(a)
			{
				case 0:
					a=rand.Next(0,3);
					RubikPart rp2=rc.GetRow(a);
					rp2.OnRotateDone+=new EventHandler(rp_OnRotateDone);
					rp2.Rotate(50,true);
					break;
				case 1:
					a=rand.Next(0,3);
					rp2=rc.GetColumn(a);
					rp2.OnRotateDone+=new EventHandler(rp_OnRotateDone);
					rp2.Rotate(50,true);
					break;
				case 2:
					a=rand.Next(0,3);
					rp2=rc.GetSlice(a);
					rp2.OnRotateDone+=new EventHandler(rp_OnRotateDone);
					rp2.Rotate(50,true);
					break;
			}
			// Unsubscribing only after the next part has subscribed matters when both are the same
			// object: the add then remove leaves it with one subscription instead of none.
			rp.OnRotateDone-=new EventHandler(rp_OnRotateDone);
		}

		/// <summary>
		/// Shuffles the cube without end
		/// </summary>
		public void EndlessShuffle()
		{
			// Reseeds the shared rand from the tick count and starts a chain that has no counter;
			// each completion starts the next turn.
			rand=new Random(Environment.TickCount);
			int a=rand.Next(0,3);
			switch(a)
			{
				case 0:
					a=rand.Next(0,3);
					RubikPart rp=rc.GetRow(a);
					rp.OnRotateDone+=new EventHandler(rp_OnRotateDone2);
					rp.Rotate(50,true);
					break;
				case 1:
					a=rand.Next(0,3);
					rp=rc.GetColumn(a);
					rp.OnRotateDone+=new EventHandler(rp_OnRotateDone2);
					rp.Rotate(50,true);
					break;
				case 2:
					a=rand.Next(0,3);
					rp=rc.GetSlice(a);
					rp.OnRotateDone+=new EventHandler(rp_OnRotateDone2);
					rp.Rotate(50,true);
					break;
			}
		}
		//2nd shuffle
		private void rp_OnRotateDone2(object sender, EventArgs e)
		{
			// Removes this handler from the finished part before the next layer is chosen.
			RubikPart rp=sender as RubikPart;
			rp.OnRotateDone-=new EventHandler(rp_OnRotateDone2);
            
			
			// Same nine-way random choice as Shuffle; the chosen part gets this handler before its
			// turn starts.
			int a=rand.Next(0,3);
			switch(a)
			{
				case 0:
					a=rand.Next(0,3);
					RubikPart rp2=rc.GetRow(a);
					rp2.OnRotateDone+=new EventHandler(rp_OnRotateDone2);
					rp2.Rotate(50,true);
					break;
				case 1:
					a=rand.Next(0,3);
					rp2=rc.GetColumn(a);
					rp2.OnRotateDone+=new EventHandler(rp_OnRotateDone2);
					rp2.Rotate(50,true);
					break;
				case 2:
					a=rand.Next(0,3);
					rp2=rc.GetSlice(a);
					rp2.OnRotateDone+=new EventHandler(rp_OnRotateDone2);
					rp2.Rotate(50,true);
					break;
			}
			rp.OnRotateDone-=new EventHandler(rp_OnRotateDone2);
		}
	}
}
