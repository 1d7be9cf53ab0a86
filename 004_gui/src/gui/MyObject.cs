/*
 * Abstract base for every object on the canvas. It stores position, size, visibility, hit padding,
 * mouse state, simulation start values and a short debug history. Drawing, extra hit testing and
 * the first mouse stage are left to subclasses through the abstract members. The second mouse
 * stage (MouseDown2, MouseMove2, MouseUp2) forwards to an optional popup MyPanel, but only while
 * the object is highlighted and the panel is visible.
 */
namespace n_MyObject
{
	using System;
	using System.Drawing;

	using n_MyObjectList;
	using n_MyPanel;
	using n_UserModule;
	using n_SOblect;
	using n_Sprite;
	using n_GUIset;

	//*****************************************************
	//画布上所有对象(指令, 变量, 注释, 模块)的基类
	public abstract class MyObject
	{
		//组件名称和所属分组
		public string Name;
		public string GroupMes;
		public int Index;
		public int ChipIndex;

		//位置和尺寸
		protected int myX;
		protected int myY;
		public int targetSX;
		public int targetSY;
		public bool AutoMove;
		public int Width;
		public int Height;
		public int Angle;
		public E_DirType Dir;

		/// <summary>
		/// Setting SX or SY through these properties also sets the target, so position and target
		/// end up equal; writing myX or myY directly keeps them apart.
		/// </summary>
		public int SX {
			get { return myX; }
			set { myX = value; targetSX = value; }
		}
		public int SY {
			get { return myY; }
			set { myY = value; targetSY = value; }
		}
		/// <summary>
		/// Integer division: SX 10 with Width 25 gives MidX 22.
		/// </summary>
		public int MidX {
			get { return SX + Width / 2; }
		}
		public int MidY {
			get { return SY + Height / 2; }
		}

		//可见性
		public bool Visible;
		public bool GroupVisible;

		//鼠标命中的额外边界 (H: 上方, L: 下方)
		public int WidthPadding;
		public int ExXPadding;
		public int ExYLPadding;
		public int ExYHPadding;

		//新建后跟随鼠标的计数
		public int isNewTick;
		public bool ignoreHit;
		public bool CanFloat;

		//鼠标状态
		public bool isSelect;
		public bool isMousePress;
		public bool isMouseOnBase;
		public bool isHighLight;
		public bool IgnoreHighLight;
		public bool isMoved;
		public bool NeedPasteMove;
		public int Last_mX;
		public int Last_mY;

		public MyObjectList myObjectList;
		public MyPanel VPanel;

		//仿真数据
		public int[] DataList;
		public bool DataListChanged;

		//调试数据
		public bool DebugOpen;
		protected Brush DebugBackBrush;
		protected Brush DebugTextBrush;
		const int DebugMax = 5;
		int[] DebugData;
		int DebugLength;

		//仿真初始状态
		public bool ExistSimValue;
		public float SimMidX, SimMidY, SimWidth, SimHeight, SimAngle, SimRolX, SimRolY, SimimgAngle;
		public bool SimVisible;
		public string NotHitList;
		public string SpriteFilePath;
		public bool SimSwapPin;
		public int SimStartPower;
		public int SimSpeedDown;
		public int SimInertia;
		public SObject InitTargetSObject;
		public SObject TargetSObject;
		public Sprite CreateInitTargetSObject;

		public static bool GroupReplace;
		public static int PasteMoveTime;
		public static float BezierRate = 0.5f;

		public MyObject()
		{
			Visible = true;
			GroupVisible = true;
			// Each object allocates a 1100-slot simulation data array and a 5-slot debug buffer up
			// front.
			DataList = new int[1100];
			DebugData = new int[DebugMax];
			DebugLength = 0;
			DebugBackBrush = new SolidBrush(Color.FromArgb(80, 50, 100, 150));
			DebugTextBrush = new SolidBrush(Color.FromArgb(200, 50, 100, 150));
			SimVisible = true;
			NotHitList = "";
		}

		public bool isVisible()
		{
			return Visible && GroupVisible;
		}

		//=================================================
		//子类实现的绘制和鼠标处理
		public abstract void Remove();
		public abstract bool MouseIsInEX(int mX, int mY);
		public abstract void Draw1(Graphics g);
		public abstract void Draw2(Graphics g);
		public abstract void Draw3(Graphics g);
		public abstract void DrawHighLight(Graphics g);
		public abstract bool MouseDown1(int mX, int mY);
		public abstract void MouseUp1(int mX, int mY);
		public abstract int MouseMove1(int mX, int mY);

		//判断鼠标是否在组件内, 同时记录是否在组件主体上
		public bool MouseIsInside(int mX, int mY)
		{
			// Body test, widened sideways by WidthPadding only; points on the edge count as
			// inside.
			if(mX >= SX - WidthPadding && mX <= SX + Width + WidthPadding &&
			   mY >= SY && mY <= SY + Height) {
				isMouseOnBase = true;
				return true;
			}
			isMouseOnBase = false;
			// Outer box, where the top and bottom padding may differ; a hit here returns true but
			// leaves isMouseOnBase false. Example: SY 100, Height 20, ExYHPadding 5 and
			// ExYLPadding 10 accept mY from 95 to 130.
			if(mX >= SX - ExXPadding && mX <= SX + Width + ExXPadding &&
			   mY >= SY - ExYHPadding && mY <= SY + Height + ExYLPadding) {
				return true;
			}
			return MouseIsInEX(mX, mY);
		}

		//属性面板显示在组件右侧
		public void RefreshPanelLocation()
		{
			if(VPanel == null) {
				return;
			}
			// Sits 10 pixels to the right of the object; the panel moves only when this method is
			// called, so call it again after the object moves.
			VPanel.X = SX + Width + 10;
			VPanel.Y = SY;
		}

		//属性面板的鼠标处理 (仅当面板显示时)
		bool PanelShow()
		{
			return VPanel != null && isHighLight && VPanel.Visible;
		}
		public bool MouseDown2(int mX, int mY)
		{
			// Returns true only when the press lands inside a showing panel, so the caller can
			// stop there.
			if(!PanelShow() || !VPanel.MouseIsInside(mX, mY)) {
				return false;
			}
			VPanel.MouseDown(mX, mY);
			return true;
		}
		public bool MouseMove2(int mX, int mY)
		{
			if(!PanelShow()) {
				return false;
			}
			VPanel.MouseMove(mX, mY);
			// While the panel shows, it gets every move, even outside its bounds; the result says
			// whether the pointer is over it.
			return VPanel.MouseIsInside(mX, mY);
		}
		public void MouseUp2(int mX, int mY)
		{
			if(!PanelShow()) {
				return;
			}
			VPanel.MouseUp(mX, mY);
		}

		//调试数据 (从串口收到的最近几个数值)
		public void AddDebugData(int d)
		{
			// Keeps the last 5 values, oldest first; when full, every entry shifts one place left
			// and the oldest is dropped. Adding 1 to 6 leaves 2,3,4,5,6.
			if(DebugLength == DebugMax) {
				for(int i = 1; i < DebugMax; i++) {
					DebugData[i - 1] = DebugData[i];
				}
				DebugLength--;
			}
			DebugData[DebugLength] = d;
			DebugLength++;
		}
		protected void DrawDebug(Graphics g, int x, int y)
		{
			if(!DebugOpen || DebugLength == 0) {
				return;
			}
			int h = 18;
			// An 80-wide box, 18 pixels per value, sits above (x, y) with a 4-pixel gap, and the
			// newest value is on the bottom line. Five values with y=200 span 106 to 196.
			g.FillRectangle(DebugBackBrush, x, y - h * DebugLength - 4, 80, h * DebugLength);
			for(int i = 0; i < DebugLength; i++) {
				g.DrawString(DebugData[i].ToString(), GUIset.Font11, DebugTextBrush, x + 2, y - h * (DebugLength - i) - 4);
			}
		}
	}
}
