/*
 * Shows and edits a 2D simulation scene in a WinForms panel, using a camera that can pan, zoom and
 * rotate. Scene objects sit in two structures at once. SList is a 500-slot array indexed by each
 * object's Index, used for lookup and name lists. A doubly linked list between the O_Start and
 * O_End sentinels gives the order used for drawing. Camera state is static, so other code can read
 * and write it through DataReceive and DataRead as 1/1024 fixed-point register values. The static
 * Init must run before the first paint, and the constructor must run before any add or remove
 * call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace n_SimPanel
{
	/// <summary>
	/// Sim操作区控件面板，扩充了若干仿真所需方法
	/// </summary>
	public class SimPanel:Panel
	{
		//寄存器定义
		private const int Addr_MidX=1;
		private const int Addr_MidY=2;
		private const int Addr_MidZ=3;
		private const int Addr_Angle=16;
		
		public const float StdDis=1000;//仿真中任何东西原来的大小都是画面中的1000单位
		
		private const int Addr_SetCamZ=17;
		private const int Addr_CamMesSX=18;
		private const int Addr_CamMesEX=19;
		private const int Addr_CamMesSY=20;
		private const int Addr_CamMesEY=21;
		
		/// <summary>
		/// Last_mX and Last_mY hold the previous cursor position while panning, so each mouse move
		/// pans by the change since the last event.
		/// </summary>
		public float StartX=0;
		public float StartY=0;
		private bool isMousePress=false;
		private bool isRightMousePress=false;
		private int Last_mX;
		private int Last_mY;

		
		public static float CamFocusDis=0;//焦距
		public static float CamZ=0;
		/// <summary>
		/// The camera centre is double-buffered. Setters write v_CamMidX and v_CamMidY, getters
		/// return the *0 copies, and MyDraw copies one into the other at the start of each paint.
		/// Reads between paints therefore see the value latched by the last frame.
		/// </summary>
		private static float v_CamMidX0=0;
		private static float v_CamMidX=0;
		private static float v_CamMidY0=0;
		private static float v_CamMidY=0;
		public static float CamMidX{
			get{return v_CamMidX0;}
			set{v_CamMidX=value;}
		}
		public static float CamMidY{
			get{return v_CamMidY0;}
			set{v_CamMidY=value;}
		}
		public static float CamAngle=0;
		public static float CamWidth=0;
		public static float CamHeight=0;
		/// <summary>
		/// The Back* fields are the camera snapshot written by SetInit(true) and restored by
		/// SetInit(false).
		/// </summary>
		public static float BackCamMidX=0;
		public static float BackCamMidY=0;
		public static float BackCamZ=0;
		public static float BackCamAngle=0;
		/// <summary>
		/// CamMes* is the world-space rectangle computed by SetWorldMesZ and exposed through
		/// DataRead.
		/// </summary>
		public static float CamMesSX=0;
		public static float CamMesEX=0;
		public static float CamMesSY=0;
		public static float CamMesEY=0;
		/// <summary>
		/// Creates the isDrawing lock object that OnPaint locks, so this must be called before the
		/// panel first paints. It also resets DotNumber, BackDotNumber and the FirstPress
		/// start-screen state.
		/// </summary>
		public static void Init()
		{
			isDrawing=new object();
			DotNumber=1;
			BackDotNumber=1;
			FirstPress=0;
			n_Keyboard.Keyboard.Init();
		}
		private PointF MousePoint;

		/// <summary>
		/// SLength is one past the highest slot ever filled. Deletions leave null holes and do not
		/// lower it, so every loop over SList skips nulls.
		/// </summary>
		public n_SOblect.SObject[] SList;
		public int SLength=0;

		Font textFont;
		Color StartCoverColor;
		Brush CoverBrush;
		/// <summary>
		/// tempY is the next vertical position for a module that has no saved simulation placement.
		/// Add advances it by each module's SourceHeight plus 20.
		/// </summary>
		int tempY=0;
		/// <summary>
		/// While Busying is true, OnPaint skips drawing, so a frame never shows LocChanged halfway
		/// through moving modules.
		/// </summary>
		private bool Busying=false;
		public bool Running=false;
		public int OperType=0;
		/// <summary>
		/// Back is the background bitmap drawn under the scene. It is scaled by DotNumber and
		/// placed at ImgX and ImgY.
		/// </summary>
		public static Bitmap Back;//画图用,预存背景图片
		int BackWidth;
		int BackHeight;
		public static float ImgX=0;
		public static float ImgY=0;
		/// <summary>
		/// O_Start and O_End are sentinel objects. Real objects always lie between them, so
		/// unlinking never has to check for null neighbours.
		/// </summary>
		public static n_SOblect.SObject O_Start;
		public static n_SOblect.SObject O_End;
		Graphics bg;
		Pen PathPenSet;
		Pen PathPenClear;
		Random r=new Random();
		public static n_SOblect.SObject UserObj;//活动对象
		n_SOblect.SObject v_SelObj;//选中对象
		/// <summary>
		/// Setting SelObj always invokes SelObjChanged without a null check, so that delegate must
		/// be assigned before any selection happens.
		/// </summary>
		public n_SOblect.SObject SelObj{//选中对象
			get{return v_SelObj;}
			set{
				v_SelObj=value;
				SelObjChanged();
			}
		}
		
		public delegate void D_SelObjChanged();
		public D_SelObjChanged SelObjChanged;
		
		public static int DotNumber=1;
		public static int BackDotNumber=1;
		public static Color myBackColor;
		public static string ImgFile;//打开文件名称
		public static string BackImgFile;//打开文件名称
		
		n_SimForm.SimForm Owner;
		bool Moved=false;
		/// <summary>
		/// Loads four tile images from the game folder, builds a 100x100 white Back bitmap, wires
		/// the mouse, key and size handlers, and allocates the 500-slot SList. It then resets the
		/// camera and the shared object, module and sprite statics before calling Clear. Clear
		/// calls Owner.Clear, so o must not be null.
		/// </summary>
		public SimPanel(n_SimForm.SimForm o)
		{
			this.BorderStyle = BorderStyle.None;
			myBackColor=Color.Black;
			SetStyle(
				ControlStyles.UserPaint|
				ControlStyles.ResizeRedraw|
				ControlStyles.SupportsTransparentBackColor|
				ControlStyles.AllPaintingInWmPaint|
				ControlStyles.OptimizedDoubleBuffer, true);
			this.Dock = DockStyle.Fill;
			ImeMode=System.Windows.Forms.ImeMode.NoControl;
			Owner=o;
			StartX=0;
			StartY=0;
			isMousePress=false;
			isRightMousePress=false;
			PathPenSet=new Pen(Color.Black, 5.0f);
			PathPenSet.StartCap=LineCap.Round;
			PathPenSet.EndCap=LineCap.Round;
			PathPenClear=new Pen(Color.White, 5.0f);
			PathPenClear.StartCap=LineCap.Round;
			PathPenClear.EndCap=LineCap.Round;

			// myImage0 to myImage3 are the tiles that ShowBitBmp stamps for neutral, red-dominant,
			// green-dominant and blue-dominant pixels.
			myImage0 = Image.FromFile(n_OS.OS.SystemRoot+"game"+n_OS.OS.PATH_S+"back0.png");
			myImage1 = Image.FromFile(n_OS.OS.SystemRoot+"game"+n_OS.OS.PATH_S+"back1.png");
			myImage2 = Image.FromFile(n_OS.OS.SystemRoot+"game"+n_OS.OS.PATH_S+"back2.png");
			myImage3 = Image.FromFile(n_OS.OS.SystemRoot+"game"+n_OS.OS.PATH_S+"back3.png");
			myTextureBrush = new TextureBrush(myImage0);
			
			StartCoverColor=Color.FromArgb(150,0,0,0);
			CoverBrush=new SolidBrush(StartCoverColor);
			myBackColor=Color.WhiteSmoke;
			Running=false;
			Busying=false;
			Drawing=false;
			ShowBBit=false;
			ShowBitImg=false;
			OperType=0;
			DebugMes=null;
			Back=new Bitmap(100,100);
			bg=Graphics.FromImage(Back);
			// BackWidth and BackHeight stay 0 until SetBitmap is called, so ShowBitBmp draws
			// nothing before then.
			ChangeImgDotNumber(1);
			bg.SmoothingMode=SmoothingMode.HighSpeed;
			bg.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			bg.PixelOffsetMode = PixelOffsetMode.None;
			
			bg.Clear(Color.White);
			MouseMove+=UserMouseMove;
			MouseUp+=UserMouseUp;
			MouseDown+=UserMouseDown;
			MouseWheel+=UserMouseWheel;
			this.KeyDown+=new KeyEventHandler(SimPanel_KeyDown);
			this.KeyUp+=new KeyEventHandler(SimPanel_KeyUp);
			this.SizeChanged+=new EventHandler(SimPanel_SizeChanged);
			textFont=new Font("微软雅黑",13f);
			TextFont=new Font("微软雅黑",20f);
			TextFont0=new Font("微软雅黑",16f);
			SList=new n_SOblect.SObject[500];
			SLength=0;
			
			InitCam();
			
			n_SOblect.SObject.SOblectInit();
			n_SimModule.SimModule.SimModuleInit();
			n_Sprite.Sprite.SpriteInit();
			Clear();
		}
		
		/// <summary>
		/// CamZ of -1000 makes MyDraw's StartSize 1000, so StdDis/StartSize gives a scale factor of
		/// 1.
		/// </summary>
		private void InitCam()
		{
			CamMidX=0;
			CamMidY=0;
			CamAngle=0;
			CamFocusDis=1;
			CamZ=-1000;
		}
		/// <summary>
		/// Replaces both sentinels with fresh ones and nulls every used slot. This drops all scene
		/// objects, clears the owner's name list and resets the keyboard state.
		/// </summary>
		public void Clear(){//创建对象链表游标
			O_Start=new n_Sprite.Sprite(null,0);
			O_End=new n_Sprite.Sprite(null,0);
			O_Start.O_Pre=null;
			O_Start.O_Next=O_End;
			O_End.O_Pre=O_Start;
			O_End.O_Next=null;
			for(int i=0;i<SLength;i++){
				SList[i]=null;
			}
			SLength=0;
			tempY=0;
			Owner.Clear();
			n_Keyboard.Keyboard.Clear();
		}
		public void SetBitmap(Bitmap  b)//设置底图
		{
			// The lock is taken on the bitmap held before the swap. GetBitmap and MyDraw lock
			// whichever bitmap Back refers to at that moment.
			lock(Back){
				Back=b;
				BackWidth=Back.Width;
				BackHeight=Back.Height;
			}
		}
		public Bitmap GetBitmap()
		{
			Bitmap dm;
			lock(Back){
				// Returns a copy, so callers can change it without affecting what is drawn.
				dm=new Bitmap(Back);
			}
			return dm;
		}
		public void ChangeImgDotNumber(int f)
		{
			DotNumber=f;
		}
		/// <summary>
		/// Values arrive as fixed point with 1024 per unit, so data 2048 sets 2.0. Y is negated:
		/// data 2048 sets CamMidY to -2.0.
		/// </summary>
		public void DataReceive(int addr,int data)
		{
			if(addr==Addr_MidX){
				CamMidX=(float)data/1024;
			}else if(addr==Addr_MidY){
				CamMidY=0-(float)data/1024;
			}else if(addr==Addr_MidZ){
				CamZ=(float)data/1024;
			}else if(addr==Addr_Angle){
				CamAngle=(float)data/1024;
			}else if(addr==Addr_SetCamZ){
				// Addr_SetCamZ does not move the camera. It only recomputes the CamMes* rectangle
				// for the given depth.
				SetWorldMesZ((float)data/1024);
			}else{
			}
		}
		public int DataRead(int addr)
		{
			if(addr==Addr_MidX){
				return (int)(CamMidX*1024);
			}else if(addr==Addr_MidY){
				// This mirrors the Y negation in DataReceive. CamMidY -2.0 gives (int)(-2048), and
				// negating that returns 2048. The int cast truncates toward zero, so 1.9999 reads
				// back as 2047.
				return 0-(int)(CamMidY*1024);
			}else if(addr==Addr_MidZ){
				return (int)(CamZ*1024);
			}else if(addr==Addr_Angle){
				return (int)(CamAngle*1024);
			}else if(addr==Addr_CamMesSX){
				return (int)(CamMesSX*1024);
			}else if(addr==Addr_CamMesEX){
				return (int)(CamMesEX*1024);
			}else if(addr==Addr_CamMesSY){
				return (int)(CamMesSY*1024);
			}else if(addr==Addr_CamMesEY){
				return (int)(CamMesEY*1024);
			}else{
				return 0;
			}
		}
		
		/// <summary>
		/// Sizes the rectangle in proportion to the depth distance from the camera. Example: panel
		/// 800x600, CamZ -1000, mZ 0 gives w=800 and h=600. With the centre at 0 that yields SX
		/// -400, EX 400, SY 300, EY -300, so Y is flipped and SY is above EY. Before the first
		/// SizeChanged, CamWidth and CamHeight are 0 and the rectangle collapses to a point.
		/// </summary>
		public void SetWorldMesZ(float mZ)
		{
			//mZ是设定的中间深度，0为原始画面深度，x>0是从外往里看，x<0从里往外看
			//mZ对应的2维尺度size为StartSize,Z距离CamZ为StdDis对应尺度(CamHeight-CamMidY)*2
			float w=CamWidth*(mZ-CamZ)/StdDis;
			float h=CamHeight*(mZ-CamZ)/StdDis;
			CamMesSX=CamMidX-w/2;
			CamMesEX=CamMidX+w/2;
			CamMesSY=-(CamMidY-h/2);
			CamMesEY=-(CamMidY+h/2);
		}
		
		public void ResetSimVar()
		{
			for(int i=0;i<SLength;i++){
				if(SList[i]!=null){
					SList[i].ResetSimVar();
				}
			}
		}
		/// <summary>
		/// Clones s into the first null slot and links it in. Returns null when all 500 slots are
		/// taken. Copy does exactly the same.
		/// </summary>
		public n_Sprite.Sprite Create(n_Sprite.Sprite s)
		{
			for(int i=0;i<SList.Length;i++){
				if(SList[i]==null){
					n_Sprite.Sprite m=(n_Sprite.Sprite)s.Clone();
					m.Index=i;
					AddNew(m,i);
					if(SLength<i+1){
						SLength=i+1;
					}
					return m;
				}
			}
			return null;
			
		}
		public n_Sprite.Sprite Copy(n_Sprite.Sprite s)
		{
			for(int i=0;i<SList.Length;i++){
				if(SList[i]==null){
					n_Sprite.Sprite m=(n_Sprite.Sprite)s.Clone();
					m.Index=i;
					AddNew(m,i);
					if(SLength<i+1){
						SLength=i+1;
					}
					return m;
				}
			}
			return null;
		}
		/// <summary>
		/// Unlinks s and frees its slot without changing SLength. The result is always null. A null
		/// argument only appends a note to DebugMes, which MyDraw prints.
		/// </summary>
		public n_Sprite.Sprite Delete(n_Sprite.Sprite s)
		{
			if(s==null){
				DebugMes+="删除空元素!\n";
				return null;
			}
			SList[s.Index]=null;
			n_SOblect.SObject pre=s.O_Pre;
			n_SOblect.SObject next=s.O_Next;
			next.O_Pre=pre;
			pre.O_Next=next;
			return null;
		}
		
		/// <summary>
		/// Scans forward from idx to SLength-1 for the first sprite owned by hm. The cast assumes
		/// that match is a Sprite.
		/// </summary>
		public n_Sprite.Sprite GetFirst(n_MyObject.MyObject hm,int idx)
		{
			for(int i=idx;i<SLength;i++){
				if(SList[i]==null){continue;}
				if(SList[i].Owner==hm){
					return (n_Sprite.Sprite)SList[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Scans backward from idx down to 0, so idx must be a valid SList index.
		/// </summary>
		public n_Sprite.Sprite GetEnd(n_MyObject.MyObject hm,int idx)
		{
			for(int i=idx;i>=0;i--){
				if(SList[i]==null){continue;}
				if(SList[i].Owner==hm){
					return (n_Sprite.Sprite)SList[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Hands over at most one pending sprite event per call. It does so only when slot 14 of
		/// hm.DataList is 0. It then writes the event code to slot 14 and the sprite index to slot
		/// 15, and clears the sprite's Event. The consumer must reset slot 14 to 0 before the next
		/// event can be delivered. IgnXY is cleared only on the sprites visited before the return.
		/// </summary>
		public void GetEvent(n_MyObject.MyObject hm)
		{
			for(int i=0;i<SLength;i++){
				if(SList[i]==null){continue;}
				if(SList[i].Owner==hm){
					n_Sprite.Sprite st=(n_Sprite.Sprite)SList[i];
					st.IgnXY=false;
					if(hm.DataList[14]==0 && st.Event!=0){
						hm.DataList[14]=st.Event;
						hm.DataList[15]=st.Index;
						st.Event=0;
						st.test=true;
						return;
					}
				}
			}
		}
		
		public n_Sprite.Sprite GetIndex(int i)
		{
			return (n_Sprite.Sprite)SList[i];
		}
		/// <summary>
		/// Places a hardware module in the first free slot. SYS_Sprite builds a Sprite, SYS_View
		/// adds nothing, SYS_Keyboard only registers a key target, and any other name builds a
		/// SimModule. SLength still grows to cover the chosen slot when nothing is stored in it.
		/// </summary>
		public void Add(n_MyObject.MyObject hm)
		{
			if(!(hm is n_HardModule.HardModule)){return;}
			n_HardModule.HardModule m=(n_HardModule.HardModule)hm;
			if(m.ImageName=="SYS_iport"){
				//是来自PC机输入端接口的原件则不在板上显示，否则会导致电路出错
				return;
			}
			for(int i=0;i<SList.Length;i++){
				if(SList[i]==null){//找到了最开始的空闲地址
					if(m.ImageName=="SYS_Sprite"){
						n_Sprite.Sprite s=new n_Sprite.Sprite(m,i);
						if(hm.ExistSimValue){
							s.EnableHit=false;
							s.MidX=hm.SimMidX;
							s.MidY=hm.SimMidY;
							s.Width=hm.SimWidth;
							s.Height=hm.SimHeight;
							s.Angle=hm.SimAngle;
							
							s.Visible=hm.SimVisible;
							s.RolX=hm.SimRolX;
							s.RolY=hm.SimRolY;
							s.imgAngle=hm.SimimgAngle;
							s.NotHitList=hm.NotHitList;
							s.SetImageList(hm.SpriteFilePath);
						}else{
							s.SX=200;
							s.SY=tempY;
							s.Angle=0;
							s.Visible=true;
							tempY+=m.SourceHeight+20;
						}
						hm.InitTargetSObject=s;
						// Keeps a reset clone of the sprite's starting state on the owner, beside
						// the live object.
						hm.CreateInitTargetSObject=(n_Sprite.Sprite)s.Clone();
						hm.CreateInitTargetSObject.Reset();
						AddNew(s,i);
						s.IgnXY=false;
						
					}else if(m.ImageName=="SYS_View"){
						
					}else if(m.ImageName=="SYS_Keyboard"){
						if(m.ExtendValue!=""){
							n_Keyboard.Keyboard.SetKeyTarget(m);
						}
					}else{
						n_SimModule.SimModule f=new n_SimModule.SimModule(m,i);
						// Wires the module so that its movement calls LocChanged, which drives the
						// motor linkage.
						f.LocChanged=new n_SimModule.SimModule.D_LocChanged(LocChanged);
						if(hm.ExistSimValue){
							f.MidX=hm.SimMidX;
							f.MidY=hm.SimMidY;
							f.Angle=hm.SimAngle;
							f.Visible=hm.SimVisible;
							f.SwapPin=hm.SimSwapPin;
							f.StartPower=hm.SimStartPower;
							f.SpeedDown=hm.SimSpeedDown;
							f.inertia=hm.SimInertia;
						}else{
							f.SX=200;
							f.SY=tempY;
							f.Angle=0;
							f.Visible=true;
							tempY+=m.SourceHeight+20;
						}
						hm.InitTargetSObject=f;
						AddNew(f,i);
						f.IgnXY=false;
					}
					if(SLength<i+1){
						SLength=i+1;
					}
					break;
				}
			}
			RefreshNameList();
		}
		/// <summary>
		/// Inserts m directly after O_Start, then calls RefreshZ and Reset on it. The draw walk
		/// goes from O_End back to O_Start, so list position sets draw order.
		/// </summary>
		private void AddNew(n_SOblect.SObject m,int i)
		{
			SList[i]=m;
			n_SOblect.SObject _O_End=O_Start.O_Next;
			O_Start.O_Next=m;
			m.O_Pre=O_Start;
			m.O_Next=_O_End;
			_O_End.O_Pre=m;
			m.RefreshZ();
			m.Reset();
		}
		/// <summary>
		/// Removes only the first object owned by m. The name list is rebuilt afterwards anyway.
		/// </summary>
		public void Remove(n_MyObject.MyObject m)
		{
			if(!(m is n_HardModule.HardModule)){return;}
			n_HardModule.HardModule hm=(n_HardModule.HardModule)m;
			for(int i=0;i<SLength;i++){
				if(SList[i]!=null){
					if(SList[i].Owner==hm){
						n_SOblect.SObject pre=SList[i].O_Pre;
						n_SOblect.SObject next=SList[i].O_Next;
						next.O_Pre=pre;
						pre.O_Next=next;
						SList[i]=null;
						Owner.Remove(hm.Name);
						break;
					}
				}
			}
			RefreshNameList();
		}
		public void RefreshNameList()
		{
			Owner.Clear();
			for(int i=0;i<SLength;i++){
				if (SList[i]!=null) {
					Owner.Add(SList[i].Owner.Name);
				}
			}
		}
		/// <summary>
		/// With save true, copies the live position, angle and visibility into each owner's Sim*
		/// fields, plus size for sprites and motor settings for modules, and snapshots the camera
		/// and image. With save false, it copies all of these back. The flag is also written to
		/// G.ccode.isChanged.
		/// </summary>
		public void SetInit(bool save)
		{
			
			G.ccode.isChanged=save;
			for(int i=0;i<SLength;i++){
				if(SList[i]!=null){
					if(save){
						SList[i].Owner.SimMidX=SList[i].MidX;
						SList[i].Owner.SimMidY=SList[i].MidY;
						SList[i].Owner.SimAngle=SList[i].Angle;
						SList[i].Owner.SimVisible=SList[i].Visible;
					}else{
						SList[i].MidX=SList[i].Owner.SimMidX;
						SList[i].MidY=SList[i].Owner.SimMidY;
						SList[i].Angle=SList[i].Owner.SimAngle;
						SList[i].Visible=SList[i].Owner.SimVisible;
					}
					if(SList[i] is n_Sprite.Sprite){
						
						if(save){
							SList[i].Owner.SimWidth=SList[i].Width;
							SList[i].Owner.SimHeight=SList[i].Height;
						}else{
							SList[i].Width=SList[i].Owner.SimWidth;
							SList[i].Height=SList[i].Owner.SimHeight;
						}
					}
					if(SList[i] is n_SimModule.SimModule){
						if(save){
							SList[i].Owner.SimSwapPin=SList[i].SwapPin;
							SList[i].Owner.SimStartPower=SList[i].StartPower;
							SList[i].Owner.SimSpeedDown=SList[i].SpeedDown;
							SList[i].Owner.SimInertia=SList[i].inertia;
						}else{
							SList[i].SwapPin=SList[i].Owner.SimSwapPin;
							SList[i].StartPower=SList[i].Owner.SimStartPower;
							SList[i].SpeedDown=SList[i].Owner.SimSpeedDown;
							SList[i].inertia=SList[i].Owner.SimInertia;
						}
						
					}
				}
			}
			
			if(save){
				BackImgFile=ImgFile;
				
				BackDotNumber=DotNumber;
				BackCamMidX=CamMidX;
				BackCamMidY=CamMidY;
				BackCamZ=CamZ;
				BackCamAngle=CamAngle;
				
			}else{
				ImgFile=BackImgFile;
				
				DotNumber=BackDotNumber;
				CamMidX=BackCamMidX;
				CamMidY=BackCamMidY;
				CamZ=BackCamZ;
				CamAngle=BackCamAngle;
			}
		}
		/// <summary>
		/// The loop does not stop at a match, so when several objects share a name, the last one in
		/// slot order ends up selected.
		/// </summary>
		public void SetSelected(string Name)
		{
			for(int i=0;i<SLength;i++){
				if(SList[i]==null)continue;
				if(SList[i].Owner.Name!=Name){continue;}
				if(SelObj!=null){SelObj.Selected=false;}
				SelObj=SList[i];	
				SelObj.Selected=true;
			}
		}
		
		/// <summary>
		/// For every motor, records each other SimModule's polar offset from it. The stored values
		/// are the angle relative to the motor's own angle, the distance, and the module's heading
		/// as SAngle = angle + (180 - a). Each is stored in LocList under the module's slot index.
		/// LocChanged later uses these offsets to carry the modules along when the motor turns.
		/// </summary>
		public void ResetCal()
		{
			for(int i=0;i<SLength;i++){
				if(SList[i]==null){continue;}
				if(SList[i].isMotor){
					n_SimModule.SimModule m1=(n_SimModule.SimModule)SList[i];
					for(int j=0;j<SLength;j++){
						if(SList[j]==null){continue;}
						if(SList[j]==m1){continue;}
						if(!(SList[j] is n_SimModule.SimModule)){continue;}
						n_SOblect.SObject s1=SList[j];
						float a=0;
						float r=n_RA.RA.GetR(out a,s1.MidX-m1.MidX,s1.MidY-m1.MidY);
						m1.LocList[j].Angle=a-m1.Angle;
						m1.LocList[j].R=r;
						m1.LocList[j].SAngle=s1.Angle+(180-a);
					}
				}
			}
		}
		/// <summary>
		/// Reacts to a module reporting a move of r by turning the first motor found, other than
		/// m1. The y component from RA.GetXY at SAngle+90 is divided by the stored radius, and the
		/// result is added to the motor's angle. Every other SimModule, including m1, is then
		/// placed again at its recorded offset around the motor. Nothing happens if there is no
		/// such motor.
		/// </summary>
		private void LocChanged(n_SimModule.SimModule m1,float r)
		{
			n_SimModule.SimModule s1=null;
			for(int i=0;i<SLength;i++){
				if(SList[i]==null){continue;}
				if(SList[i]==m1){continue;}
				if(SList[i].isMotor){
					s1=(n_SimModule.SimModule)SList[i];
					break;
				}
			}
			if(s1==null){return;}
			float x=0;float y=0;
			n_RA.RA.GetXY(out x,out y,s1.LocList[m1.Index].SAngle+90,r);
			float ang=-y/s1.LocList[m1.Index].R;
			Busying=true;
			s1.Angle+=ang;
			for(int i=0;i<SLength;i++){
				if(SList[i]==null){continue;}
				if(SList[i]==s1){continue;}
				if(!(SList[i] is n_SimModule.SimModule)){continue;}
				n_SOblect.SObject s2=SList[i];
				x=0;y=0;
				n_RA.RA.GetXY(out x,out y,s1.Angle+s1.LocList[s2.Index].Angle,s1.LocList[s2.Index].R);
				s2.MidX=s1.MidX+x;
				s2.MidY=s1.MidY+y;
				s2.Angle=s1.LocList[s2.Index].SAngle-(180-(s1.Angle+s1.LocList[s2.Index].Angle));
			}
			Busying=false;
		}
		
		public void ClearBack()
		{
			// Clears the bitmap created in the constructor, which bg still targets after
			// SetBitmap.
			bg.Clear(Color.White);//仅用于清空
		}
		//刷新绘图
		public void MyRefresh()
		{
		}
		/// <summary>
		/// Invalidate only queues a repaint. Drawing itself happens later in OnPaint on the UI
		/// thread.
		/// </summary>
		public void MyRefreshTick()
		{
			this.Invalidate();
		}
		//运行一步
		public void RunStep()
		{
			// Each object gets the background bitmap, its DotNumber scale and its offset, so a
			// step can use the drawn map.
			for(int i=0;i<SLength;i++){
				if(SList[i]==null){continue;}
				SList[i].RunStep(Back,DotNumber,ImgX,ImgY);
			}
		}

		/// <summary>
		/// Moves the camera to the first visible object and sets CamZ to 0. MyDraw clamps that
		/// depth to 1, which gives a scale factor of 1000.
		/// </summary>
		public void GotoCenter(){
			for(int i=0;i<SLength;i++){
				if(SList[i]!=null && SList[i].Visible){
					CamZ=0;
					CamMidX=SList[i].MidX;
					CamMidY=SList[i].MidY;
					return;
				}
			}
		}
		public bool ShowBBit=false;
		public bool ShowBitImg=false;
		public int FrameTick=0;//帧计数
		public int Frame=0;//帧数
		public int ErrFrameTick=0;//帧计数
		public int ErrFrame=0;//帧数
		/// <summary>
		/// A busy frame is counted in ErrFrameTick and requested again instead of drawn. A drawing
		/// exception is shown in a message box rather than thrown.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(Busying){
				ErrFrameTick++;
				Invalidate();
				return;
			}
			try{
				lock(isDrawing){
					
					MyDraw(e.Graphics);
				}
				Drawing=false;
			}catch(Exception me){
				MessageBox.Show(me.ToString());
			}
		}
		public static int FirstPress=0;
		private Image myImage0=null;
		private Image myImage1=null;
		private Image myImage2=null;
		private Image myImage3=null;
		TextureBrush myTextureBrush;
		public static String DebugMes;
		public static bool Drawing=false;
		public static Object isDrawing;
		Font TextFont;
		Font TextFont0;
		/// <summary>
		/// In follow mode, the camera is kept within a third of the panel size of UserObj. With a
		/// 900-pixel-wide panel, w is 300, so with the user at X 1000 and the camera at 500,
		/// CamMidX becomes 700. This happens before the latch, so it takes effect in this frame.
		/// </summary>
		void MyDraw(Graphics g)
		{
			if(UserObj!=null){
				float w=this.Width/3;
				float h=this.Height/3;
				if(CamMidX<UserObj.MidX-w){CamMidX=UserObj.MidX-w;}
				if(CamMidX>UserObj.MidX+w){CamMidX=UserObj.MidX+w;}
				if(CamMidY<UserObj.MidY-h){CamMidY=UserObj.MidY-h;}
				if(CamMidY>UserObj.MidY+h){CamMidY=UserObj.MidY+h;}
			}
			FrameTick++;
			n_SG.SG.SetObject(g);
			GraphicsState gs0=g.Save();
			float w1=this.Width/2;
			float h1=this.Height/2;
			// Latches the camera setters' values so that the whole frame uses one consistent
			// centre.
			v_CamMidX0=v_CamMidX;
			v_CamMidY0=v_CamMidY;
			n_SG.SG.Transfer(-(CamMidX-w1),-(CamMidY-h1));
			g.SmoothingMode=SmoothingMode.HighSpeed;
			g.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = PixelOffsetMode.None;
			if(ShowBBit){
			}else{
				g.Clear(myBackColor);
			}
			GraphicsState gs1=g.Save();
			// Zoom is StdDis divided by the negated depth. CamZ -1000 gives 1, CamZ -500 gives 2,
			// and CamZ 500 passes -2. Depths with an absolute value below 1 are replaced by 1 to
			// avoid dividing by zero.
			float StartSize=0-CamZ;
			if(Math.Abs(StartSize)<1){StartSize=1;}//保证不小于1
			n_SG.SG.Scale(CamMidX,CamMidY,StdDis/StartSize);
			if(!G.AutoRunMode){
				g.DrawLine(Pens.SlateGray,-1000,0,1000,0);
				g.DrawLine(Pens.SlateGray,0,-1000,0,1000);
			}
			
			if(ShowBitImg){
				ShowBitBmp(g);
			}else{
				lock(Back){
					g.DrawImage(Back,ImgX,ImgY,Back.Width*DotNumber,Back.Height*DotNumber);
				}
			}
			
			// Restores the state without the zoom, so scene objects are drawn with only the camera
			// translation.
			g.Restore(gs1);
			//恢复像素矩阵
			
			//定义显示过程中用到的临时数量和变量
			int ErrCount=0;
			// Marks every slotted object as undrawn. Any object still marked from the previous
			// frame was not reached by the list walk, and is counted in ErrCount as lost.
			for(int i=SLength-1;i>=0;i--){
				if(SList[i]!=null){
					if(!SList[i].NotDraw){
						SList[i].NotDraw=true;
					}else{
						ErrCount++;
					}
				}
			}
			int Count=0;
			// Walks the linked list from the tail back to O_Start, so later objects are painted
			// under earlier ones. Count is the number actually drawn.
			n_SOblect.SObject o=O_End.O_Pre;
			while(o!=O_Start){
				o.Draw(g);
				o.NotDraw=false;
				o=o.O_Pre;
				Count++;
			}
			bool IsRunning=false;
			for(int i=SLength-1;i>=0;i--){
				if(SList[i]!=null){
					IsRunning|=SList[i].NeedRefresh();
				}
			}
			if(IsRunning){
			}
			// Overlay text is drawn after restoring the original state, so it uses plain panel
			// pixels.
			g.Restore(gs0);
			//恢复像素矩阵
			g.DrawString(Frame+"FPS",textFont,Brushes.Gray,this.Width-90,10);//显示当前帧率
			g.DrawString(ErrFrame+"EPS",textFont,Brushes.DarkOrange,this.Width-90,30);
			g.DrawString(CamZ.ToString("0.0"),textFont,Brushes.Gray,this.Width-90,70);
			
			g.DrawString("数目:"+Count,textFont,Brushes.Gray,this.Width-90,90);
			if(ErrCount!=0){
				g.DrawString("丢失:"+ErrCount,textFont,Brushes.Red,this.Width-90,110);
			}
			
			if(DebugMes!=null){
				g.DrawString(DebugMes,this.textFont,Brushes.OrangeRed,320f,10);
			}
			
			DrawStartMes(g);
		}
		
		/// <summary>
		/// Only in auto-run mode: FirstPress 0 shows the click-to-start band with the user message,
		/// and 1 shows the loading band. ResetTransform places both in screen coordinates.
		/// </summary>
		private void DrawStartMes(Graphics g)
		{
			if(G.AutoRunMode){
				if(FirstPress==0){
					
					g.ResetTransform();
					g.FillRectangle(CoverBrush,0,this.Height/3,this.Width,this.Height/3);
					g.DrawRectangle(Pens.WhiteSmoke,-1,this.Height/3,this.Width+2,this.Height/3);
					g.DrawString("点击鼠标左键开始游戏",TextFont,Brushes.WhiteSmoke,this.Width/2-120,this.Height/2-20);
					
					g.DrawString(G.CGPanel.UserMes,TextFont0,Brushes.WhiteSmoke,15,this.Height/3+10);
					
				}
				if(FirstPress==1){
					g.ResetTransform();
					g.FillRectangle(CoverBrush,0,this.Height/3,this.Width,this.Height/3);
					g.DrawRectangle(Pens.LightGreen,-1,this.Height/3,this.Width+2,this.Height/3);
					g.DrawString("正在启动游戏, 请稍后...",TextFont,Brushes.LightGreen,this.Width/2-120,this.Height/2-20);
				}
			}
		}
		
		/// <summary>
		/// Replaces each non-transparent background pixel with a tile picked by its strictly
		/// dominant channel. For example, (200,50,50) gets the red tile, while a tie such as
		/// (100,100,0) falls back to myImage0. dn/2 is integer division, so with dn 3 the tile is
		/// shifted by 1.
		/// </summary>
		private void ShowBitBmp(Graphics g)
		{
			int dn=DotNumber;
			for(int i=0;i<BackWidth;i++){
				float px=ImgX+i*dn;
				for(int j=0;j<BackHeight;j++){
					float py=ImgY+j*dn;
					Color a;
					lock(Back){
						a=Back.GetPixel(i,j);
					}
					if(a.A==0){continue;}
					int t=0;
					if(a.R>a.G && a.R>a.B){
						t=1;
					}else if(a.G>a.R && a.G>a.B){
						t=2;
					}else if(a.B>a.R && a.B>a.G){
						t=3;
					}else{}
					if(t==0){
						g.DrawImage(myImage0,px-dn/2,py-dn/2,dn,dn);
					}
					if(t==1){
						g.DrawImage(myImage1,px-dn/2,py-dn/2,dn,dn);
					}
					if(t==2){
						g.DrawImage(myImage2,px-dn/2,py-dn/2,dn,dn);
					}
					if(t==3){
						g.DrawImage(myImage3,px-dn/2,py-dn/2,dn,dn);
					}
				}
			}
		}
		
		/// <summary>
		/// Converts panel pixels to world coordinates by taking offsets from the panel centre,
		/// rotating them by -CamAngle and adding the camera centre. Zoom is not applied. Example:
		/// CamAngle 90 and offset (10,0) give cos 0 and sin -1, which yields world (CamMidX,
		/// CamMidY-10).
		/// </summary>
		private PointF GetWorldPoint(float mouseX,float mouseY)
		{
			mouseX-=this.Width/2;
			mouseY-=this.Height/2;
			double dx=Math.Cos(-CamAngle*Math.PI/180);
			double dy=Math.Sin(-CamAngle*Math.PI/180);
			double mx=mouseX*dx-mouseY*dy;
			double my=mouseX*dy+mouseY*dx;
			return new PointF((float)(CamMidX+mx),(float)(CamMidY+my));
		}
		
		/// <summary>
		/// Performs the same computation as GetWorldPoint.
		/// </summary>
		private PointF GetWorldPointBBB(float mouseX,float mouseY)
		{
			mouseX-=this.Width/2;
			mouseY-=this.Height/2;
			double dx=Math.Cos(-CamAngle*Math.PI/180);
			double dy=Math.Sin(-CamAngle*Math.PI/180);
			double mx=mouseX*dx-mouseY*dy;
			double my=mouseX*dy+mouseY*dx;
			return new PointF((float)(CamMidX+mx),(float)(CamMidY+my));
		}
		/// <summary>
		/// In auto-run mode, the first click moves FirstPress to 1 and starts the simulation
		/// through SimForm.Simlate if it is set. Every other click is ignored after taking focus.
		/// Select gives the panel keyboard focus, so key events reach the Keyboard handlers.
		/// </summary>
		private void UserMouseDown(object sender, MouseEventArgs e)
		{
			if(G.AutoRunMode){//如果是自动运行模式，同时是首次运行模式
				if(FirstPress==0){//进入阶段2：正在加载中
					FirstPress=1;
					if(n_SimForm.SimForm.Simlate!=null){n_SimForm.SimForm.Simlate();}
				}
			}
			this.Select();
			if(G.AutoRunMode){return;}
			int mouseX=e.X;
			int mouseY=e.Y;
			Last_mX=mouseX;
			Last_mY=mouseY;
			MousePoint=GetWorldPoint(mouseX,mouseY);
			
			if(e.Button == System.Windows.Forms.MouseButtons.Left){
				bool lock1=false;
				for(int i=0;i<this.SLength;i++){
					if(SList[i]!=null){
						lock1|=SList[i].LeftMouseDown(MousePoint.X,MousePoint.Y);
						if(SList[i].isMousePress){
							if(SelObj!=null){SelObj.Selected=false;}
							SelObj=SList[i];
							SelObj.Selected=true;
						}
						// In single-move mode, the first object that claims the press stops the
						// loop. In move-all mode, every object receives it.
						if(lock1 && OperType!=OperMoveAll){break;}
					}
				}
				// When no object claims the click, the drag pans the camera and the selection is
				// cleared.
				if(!lock1){
					isMousePress=true;
					if(SelObj!=null){SelObj.Selected=false;}
					SelObj=null;
				}
				Moved=false;
			}
			if(e.Button == System.Windows.Forms.MouseButtons.Right){
				isRightMousePress=true;
			}
			if(e.Button == System.Windows.Forms.MouseButtons.Middle){
			}
			if(!G.SimulateMode){MyRefresh();}
		}
		private void UserMouseUp(object sender, MouseEventArgs em)
		{
			if(G.AutoRunMode){return;}
			int mouseX=em.X;
			int mouseY=em.Y;
			MousePoint=GetWorldPoint(mouseX,mouseY);
			
			if(em.Button == System.Windows.Forms.MouseButtons.Left){
				for(int i=0;i<this.SLength;i++){
					if(SList[i]!=null){
						SList[i].LeftMouseUp(MousePoint.X,MousePoint.Y);
					}
				}
				// After a drag that moved objects rather than the camera, the motor offsets are
				// recorded again so that LocChanged starts from the new layout.
				if(!isMousePress){
					ResetCal();
				}
				isMousePress=false;
				
				if(Moved){
					Moved=false;
					MyRefresh();
				}
			}
			if(em.Button == System.Windows.Forms.MouseButtons.Right){
				isRightMousePress=false;
			}
			if(em.Button == System.Windows.Forms.MouseButtons.Middle){
			}
			if(!G.SimulateMode){MyRefresh();}
		}
		private void UserMouseMove(object sender, MouseEventArgs em)
		{
			if(G.AutoRunMode){return;}
			int mouseX=em.X;
			int mouseY=em.Y;
			MousePoint=GetWorldPoint(mouseX,mouseY);
			if(isMousePress){
				// Deltas are negated and rotated into world axes, so the scene follows the cursor
				// whatever the camera angle. Last_m* is updated on every event, so each move adds
				// only its own change.
				float dmouseX=0-(mouseX-Last_mX);
				float dmouseY=0-(mouseY-Last_mY);
				//旋转后处理
				double dx=Math.Cos(-CamAngle*Math.PI/180);
				double dy=Math.Sin(-CamAngle*Math.PI/180);
				double mx=dmouseX*dx-dmouseY*dy;
				double my=dmouseX*dy+dmouseY*dx;
				CamMidX+=(float)mx;
				CamMidY+=(float)my;
				Last_mX=mouseX;
				Last_mY=mouseY;
			}else{
				for(int i=0;i<this.SLength;i++){
					if(SList[i]!=null){
						bool MouseLock=SList[i].LeftMouseMove(MousePoint.X,MousePoint.Y,OperType==OperMoveAll);
						
						// Moved stays true once any object reports that it was dragged during the
						// current press.
						Moved|=MouseLock;
						if(MouseLock && OperType!=OperMoveAll){break;}
					}
				}
			}
			
			if(isRightMousePress){
			}
			if(!G.SimulateMode){MyRefresh();}
		}
		public const int OperMoveSi=0;
		public const int OperMoveAll=1;
		private void UserMouseWheel(object sender, MouseEventArgs e)
		{
			if(G.AutoRunMode){return;}
			// With the right button held, each wheel event turns the camera by 5 degrees.
			// Otherwise the depth changes by Delta/2. A standard 120 notch moves CamZ from -1000
			// to -940, and the scale becomes about 1.064.
			if(isRightMousePress){
				if(e.Delta>0){
					CamAngle+=5;
				}else{
					CamAngle-=5;
				}
			}else{
				CamZ+=e.Delta/2f;
			}
			if(!G.SimulateMode){MyRefresh();}
		}
		
		/// <summary>
		/// Keeps CamWidth and CamHeight equal to the panel size for SetWorldMesZ.
		/// </summary>
		void SimPanel_SizeChanged(object sender, EventArgs e)
		{
			CamWidth=this.Width;
			CamHeight=this.Height;
		}
		void SimPanel_KeyDown(object sender, KeyEventArgs e)
		{
			// Key codes go to the static Keyboard, whose state Clear resets.
			n_Keyboard.Keyboard.KeyDown(e.KeyValue);
		}
		void SimPanel_KeyUp(object sender, KeyEventArgs e)
		{
			n_Keyboard.Keyboard.KeyUp(e.KeyValue);
		}
		public void Close()
		{
			return;
		}
	}
}
