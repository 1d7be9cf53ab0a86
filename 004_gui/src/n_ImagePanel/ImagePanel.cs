/*
 * The main editing canvas. It owns the module list, groups, mid ports, event links, header, box
 * selection and recycler, draws them under a zoom-and-pan transform, and passes mouse and keyboard
 * input to them. AScale (1024 means 100%) and StartX/StartY relate world to screen, and WorldX and
 * WorldY invert the transform that OnPaint applies. Beside the screen image a LineMap bitmap is
 * kept through gl, and PickLine decodes a module and port index from one pixel of it to find the
 * wire under the cursor. A 50 ms timer toggles the shared blink phase and keeps repainting while
 * MoveTick is positive.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using n_MyObject;
using n_MyObjectList;
using n_GroupList;
using n_MidPortList;
using n_EventLink;
using n_Head;
using n_MyIns;
using n_GVar;
using n_HardModule;
using n_UIModule;
using n_MyFileObject;
using n_ObjectMesPanel;
using n_GUIcoder;
using n_GUIset;
using n_Debug;
using n_EXP;
using n_FuncIns;
using n_IfElseIns;
using n_LoopIns;
using n_WhileIns;
using n_ExtIns;
using n_WaitIns;
using n_EventIns;
using n_ModuleLibPanel;
using n_OS;
using n_Recycler;

namespace n_ImagePanel
{
	//主画布: 显示并编辑 模块, 指令, 变量, 注释, 连线
	public class ImagePanel : Panel
	{
		//放缩比例, 1024 为原始大小
		public static int AScale = 1024;
		//闪烁相位
		public static bool Flash;
		//大于0时需要持续刷新
		public static int MoveTick;
		//正在新建的界面控件
		public static MyObject NewObject;

		public MyObjectList myModuleList;
		public GroupList mGroupList;
		public MidPortList myMidPortList;
		public EventLink EL;
		public Head GHead;
		public SelectPanel SelPanel;
		public Recycler myRecycler;

		//画布平移量 (屏幕坐标 = (世界坐标 + Start) * AScale / 1024)
		public int StartX;
		/// <summary>
		/// Both offsets are in world units, so panning divides screen motion by the zoom.
		/// </summary>
		public int StartY;

		//文件中保存的工作台信息
		public string UserMes;
		public string OSPath;
		public string SysMes;
		/// <summary>
		/// Holds the raw [分组] text read from the file.
		/// </summary>
		public string tempGroupMes;
		/// <summary>
		/// Read from the [软件加速] configuration line.
		/// </summary>
		public int voffset;

		//导线索引图, 颜色对应模块号和端口号
		public Graphics gl;
		/// <summary>
		/// Sized to the panel and rebuilt in OnPaint whenever the panel size changes.
		/// </summary>
		Bitmap LineMap;
		/// <summary>
		/// The module and port of the wire under the cursor, or -1 for none; PickLine sets them and
		/// DeleteTakeLine uses them.
		/// </summary>
		public int TakeMoIndex;
		public int TakePoIndex;

		public bool isMousePress;
		public Keys CKeys;
		public bool MultSelect;
		public bool ShowLimitWarning;	//程序量超出主板容量时提示 (下载前)
		public bool ShowMessage;

		/// <summary>
		/// Only the first MesPanelLength entries are in use, and hidden panels are reused before
		/// the array grows.
		/// </summary>
		ObjectMesPanel[] MesPanelList;
		int MesPanelLength;

		/// <summary>
		/// Set when a press lands on empty canvas, so that the following moves pan the view.
		/// </summary>
		bool isMove;
		int LastX;
		int LastY;
		Timer FlashTimer;
		int FlashTick;

		//初始化所有画布对象的静态资源
		public static void Init()
		{
			MyIns.Init();
			GVar.Init();
			HardModule.Init();
			Port.Init();
			PortPenList.Init();
			GroupList.Init();
			ResourceList.Init();
		}

		public ImagePanel()
		{
			DoubleBuffered = true;
			BackColor = GUIset.GUIbackColor;

			myModuleList = new MyObjectList(this);
			mGroupList = new GroupList();
			myMidPortList = new MidPortList();
			EL = new EventLink();
			GHead = new Head();
			SelPanel = new SelectPanel(this);
			myRecycler = new Recycler();
			// Places the recycler at the bottom for the current size; later resizes do the same
			// through the override.
			OnSizeChanged(EventArgs.Empty);
			MesPanelList = new ObjectMesPanel[20];
			MesPanelLength = 0;

			TakeMoIndex = -1;
			TakePoIndex = -1;
			CKeys = Keys.None;
			ShowMessage = true;

			// New modules dragged out of the module library arrive through ModuleSelect.
			MyModuleLibPanel.myModuleSelect = ModuleSelect;

			FlashTimer = new Timer();
			FlashTimer.Interval = 50;
			FlashTimer.Tick += FlashTimerTick;
			FlashTimer.Enabled = true;
		}

		void FlashTimerTick(object sender, EventArgs e)
		{
			// With 50 ms ticks, Flash toggles every 10 ticks (500 ms); MoveTick = 6 gives 6 more
			// repaints, about 300 ms.
			FlashTick++;
			if(FlashTick % 10 == 0) {
				Flash = !Flash;
				Invalidate();
			}
			if(MoveTick > 0) {
				MoveTick--;
				Invalidate();
			}
		}

		public void MyRefresh()
		{
			Invalidate();
		}

		//=================================================
		//坐标变换
		public int WorldX(int x)
		{
			// At AScale 2048 (200%) with StartX 100, screen x 400 gives 400 * 1024 / 2048 - 100 =
			// 100; integer division truncates.
			return x * 1024 / AScale - StartX;
		}
		public int WorldY(int y)
		{
			return y * 1024 / AScale - StartY;
		}

		//在对象旁显示一条提示 (级别: 1提示 2注意 3警告)
		public void AddMesPanel(string mes, int level, MyObject target)
		{
			// Without a target the text goes to the shared warning line instead of a panel.
			if(target == null) {
				Warning.WarningMessage = mes;
				Invalidate();
				return;
			}
			ObjectMesPanel p = null;
			for(int i = 0; i < MesPanelLength; i++) {
				// The first panel that is hidden or already shows this target is reused.
				if(!MesPanelList[i].Visible || MesPanelList[i].TargetIns == target) {
					p = MesPanelList[i];
					break;
				}
			}
			if(p == null) {
				// When full the array doubles, from 20 to 40 and so on.
				if(MesPanelLength == MesPanelList.Length) {
					ObjectMesPanel[] t = new ObjectMesPanel[MesPanelLength * 2];
					MesPanelList.CopyTo(t, 0);
					MesPanelList = t;
				}
				p = new ObjectMesPanel(MesPanelLength);
				MesPanelList[MesPanelLength] = p;
				MesPanelLength++;
			}
			p.Mes = mes;
			p.WarningLeavel = level;
			p.TargetIns = target;
			p.Visible = true;
			Invalidate();
		}

		//结束下载/编译状态
		public void EndDownLoad()
		{
			GHead.isCompile = false;
			GHead.isDownLoad = false;
			Invalidate();
		}

		//=================================================
		//重命名后刷新所有指令中的表达式
		public void RenameModule(string oldName, string newName)
		{
			RenameWord(oldName, newName);
			EL.Rename(oldName, newName);
			foreach(MyObject m in myModuleList) {
				if(m is EventIns) {
					EventIns e = (EventIns)m;
					// Event entries that start with the module name and an underscore are renamed
					// by prefix: renaming led1 to led2 turns led1_click into led2_click.
					if(e.EventEntry.StartsWith(oldName + "_")) {
						e.EventEntry = newName + e.EventEntry.Remove(0, oldName.Length);
					}
				}
			}
			Invalidate();
		}

		public void RenameVar(string oldName, string newName)
		{
			RenameWord(oldName, newName);
			Invalidate();
		}

		void RenameWord(string oldName, string newName)
		{
			foreach(MyObject m in myModuleList) {
				EXP e = GetEXP(m);
				if(e == null) {
					continue;
				}
				// Matching is word by word on single spaces, so only whole tokens change: renaming
				// a to b turns "a + ab" into "b + ab".
				string[] w = e.Get().Split(' ');
				bool changed = false;
				for(int i = 0; i < w.Length; i++) {
					if(w[i] == oldName) {
						w[i] = newName;
						changed = true;
					}
				}
				if(changed) {
					e.Set(string.Join(" ", w));
				}
			}
		}

		static EXP GetEXP(MyObject m)
		{
			// Only these instruction kinds carry an expression; all others give null and are
			// skipped.
			if(m is FuncIns) return ((FuncIns)m).MyEXP;
			if(m is IfElseIns) return ((IfElseIns)m).MyEXP;
			if(m is LoopIns) return ((LoopIns)m).MyEXP;
			if(m is WhileIns) return ((WhileIns)m).MyEXP;
			if(m is ExtIns) return ((ExtIns)m).MyEXP;
			if(m is WaitIns) return ((WaitIns)m).MyEXP;
			return null;
		}

		//重新检查模块之间的资源冲突
		public void RefreshResourceError()
		{
			ResourceList rl = myModuleList.myResourceList;
			// The resource owners and the error text are rebuilt from scratch on every call.
			rl.Clear();
			Warning.ErrorMessage = null;
			foreach(MyObject m in myModuleList) {
				MyFileObject f = m as MyFileObject;
				if(f == null || f.ResourceList == null) {
					continue;
				}
				foreach(string r in f.ResourceList) {
					// Empty names and ResourceList.EA are never checked for conflicts.
					if(r == "" || r == ResourceList.EA) {
						continue;
					}
					int idx = rl.GetIndex(r);
					// Resources the list does not know are ignored.
					if(idx == -1) {
						continue;
					}
					string u = rl.GetUser(idx);
					// A resource already held by another module is a conflict and keeps its first
					// user; "USART" is exempt, and the later module then takes it over.
					if(u != null && r != "USART") {
						// Each conflict appends a line to the text cleared above, because
						// concatenating onto null starts from an empty string.
						Warning.ErrorMessage += "[" + f.Name + "] 和 [" + u + "] 不能同时使用, 因为它们需要相同的资源 <" + r + "> \n";
						continue;
					}
					rl.SetUser(idx, f.Name, f.ImageName);
				}
			}
			Invalidate();
		}

		//连线后, 沿着 LINE 类型端口传递端口功能名称
		public void RefreshLinePortName()
		{
			foreach(MyObject m in myModuleList) {
				HardModule h = m as HardModule;
				if(h == null) {
					continue;
				}
				foreach(Port p in h.PORTList) {
					// When a port that cannot change is linked to a PrePort that can, the
					// PrePort's owner is given this port's FuncName.
					if(!p.CanChange && p.PrePort != null && p.PrePort.CanChange) {
						p.PrePort.Owner.RefreshPrePortName(p.PrePort, p.FuncName);
					}
				}
			}
		}

		//=================================================
		//从模块库中拖出一个新模块
		void ModuleSelect(MyObject m, int x, int y)
		{
			MyFileObject lib = m as MyFileObject;
			if(lib == null) {
				return;
			}
			HardModule h = GUIcoder.GetModuleFromMacroFile(lib.MacroFilePath);
			if(h == null) {
				return;
			}
			string name = lib.Name;
			string n = name;
			// Takes the first free name: the library name itself, then name1, name2 and so on.
			for(int i = 1; myModuleList.NameisUsed(n); i++) {
				n = name + i;
			}
			h.SetUserValue(n, null, lib.Language, x - lib.SX, y - lib.SY, 0, false);	//按下处在模块内的偏移, 第一次移动时换成鼠标处的位置
			MyObject o = h;
			// Client modules are wrapped in a UIModule before they are added.
			if(h.isClientModule) {
				o = new UIModule(h);
			}
			o.isNewTick = 3;
			myModuleList.Add(o);
			//收起模块库, 新模块跟随鼠标
			MyModuleLibPanel.Visible = false;
			Invalidate();
		}

		//=================================================
		//绘制
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			n_SG.SG.SetObject(g);

			// The line map matches the panel and is at least 1x1, because a Bitmap cannot have a
			// zero size; a new map sets NeedDrawLineMap so wires are drawn into it again.
			if(LineMap == null || LineMap.Width != Math.Max(Width, 1) || LineMap.Height != Math.Max(Height, 1)) {
				LineMap = new Bitmap(Math.Max(Width, 1), Math.Max(Height, 1));
				gl = Graphics.FromImage(LineMap);
				myModuleList.NeedDrawLineMap = true;
			}
			// gl gets the same scale and translation as the screen, so a LineMap pixel lines up
			// with the screen pixel that PickLine reads.
			gl.ResetTransform();
			gl.ScaleTransform(AScale / 1024f, AScale / 1024f);
			gl.TranslateTransform(StartX, StartY);

			EL.Link(myModuleList);

			// World items are drawn inside the saved transform, screen = (world + Start) * AScale
			// / 1024. After Restore, the selection box, recycler, header and messages are drawn in
			// screen coordinates.
			GraphicsState gs = g.Save();
			g.ScaleTransform(AScale / 1024f, AScale / 1024f);
			g.TranslateTransform(StartX, StartY);
			mGroupList.Draw(g);
			myMidPortList.Draw(g);
			myModuleList.DrawImage(g);
			for(int i = 0; i < MesPanelLength; i++) {
				if(MesPanelList[i].Visible && MesPanelList[i].TargetIns != null) {
					MesPanelList[i].Draw(g);
				}
			}
			g.Restore(gs);

			SelPanel.Draw(g);
			myRecycler.Draw(g);
			GHead.Draw(g, Width);
			DrawMessage(g);
		}

		//顶部的错误和提示信息
		void DrawMessage(Graphics g)
		{
			string s = null;
			Brush b = Brushes.LightYellow;
			// Order of preference: load error, then error on a rose background, then warning; only
			// one is shown.
			if(Warning.ErrorLoadMessage != null) {
				s = Warning.ErrorLoadMessage;
			}
			else if(Warning.ErrorMessage != null) {
				s = Warning.ErrorMessage;
				b = Brushes.MistyRose;
			}
			else if(Warning.WarningMessage != null) {
				s = Warning.WarningMessage;
			}
			if(s == null || !ShowMessage) {
				return;
			}
			// The box starts at x 250 and is 300 pixels narrower than the panel but at least 200
			// wide; text wraps at w - 10.
			int w = Math.Max(Width - 300, 200);
			SizeF sz = g.MeasureString(s, GUIset.ExpFont, w - 10);
			g.FillRectangle(b, 250, Head.HeadHeight + 5, w, sz.Height + 10);
			g.DrawRectangle(Pens.DarkGoldenrod, 250, Head.HeadHeight + 5, w, sz.Height + 10);
			g.DrawString(s, GUIset.ExpFont, Brushes.Black, new RectangleF(255, Head.HeadHeight + 10, w - 10, sz.Height));
		}

		//=================================================
		//鼠标和键盘
		//垃圾箱在左下角
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Keeps a 20-pixel gap under the recycler.
			if(myRecycler != null) myRecycler.Y = Height - myRecycler.Height - 20;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			myModuleList.NeedDrawLineMap = true;	//连线, 删线, 模块面板的操作都在按下时
			LastX = e.X;
			LastY = e.Y;
			int wx = WorldX(e.X);
			int wy = WorldY(e.Y);

			//点击清除提示信息
			Warning.WarningMessage = null;
			Warning.ErrorMessage = null;
			Warning.DebugMessage = null;
			for(int i = 0; i < MesPanelLength; i++) {
				MesPanelList[i].MouseDown(wx, wy);
			}

			// A right click only deletes the wire under the cursor.
			if(e.Button == MouseButtons.Right) {
				DeleteTakeLine();
				Invalidate();
				return;
			}
			if(e.Button != MouseButtons.Left) {
				return;
			}
			if(GHead.MouseDown(e.X, e.Y)) {
				Invalidate();
				return;
			}
			isMousePress = true;
			// Exactly Ctrl, with no other modifier, starts box selection.
			if(ModifierKeys == Keys.Control) {
				SelPanel.Start(e.X, e.Y);
				Invalidate();
				return;
			}
			// Groups, mid ports and modules are tried in that order, and || stops at the first
			// that takes the press; a press nobody takes clears the selection and starts panning.
			bool b = mGroupList.MouseDown(wx, wy);
			b = b || myMidPortList.LeftMouseDown(wx, wy);
			b = b || myModuleList.UserMouseDown(wx, wy);
			if(!b) {
				SelPanel.CancelSelect();
				isMove = true;
			}
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			int wx = WorldX(e.X);
			int wy = WorldY(e.Y);
			myModuleList.NeedDrawLineMap = true;
			isMousePress = false;
			isMove = false;
			GHead.MouseUp(e.X, e.Y);
			// Ending box selection selects the objects that lie fully inside the box.
			if(SelPanel.isSelecting) {
				SelPanel.End(myModuleList);
			}
			mGroupList.MouseUp(wx, wy);
			myMidPortList.LeftMouseUp(wx, wy);
			myModuleList.UserMouseUp(wx, wy);
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			int wx = WorldX(e.X);
			int wy = WorldY(e.Y);
			myRecycler.isMouseOn = myRecycler.isInside(e.X, e.Y);
			if(isMousePress) myModuleList.NeedDrawLineMap = true;	//拖动模块或平移画布
			if(SelPanel.isSelecting) {
				SelPanel.Move(e.X, e.Y);
			}
			else if(isMove) {
				// Screen motion is turned into world units: at AScale 512 a 10-pixel move changes
				// StartX by 20.
				StartX += (e.X - LastX) * 1024 / AScale;
				StartY += (e.Y - LastY) * 1024 / AScale;
			}
			else if(!isMousePress && GHead.MouseMove(e.X, e.Y)) {
			}
			else {
				// Reached when the header did not take a hover move or a button is held; PickLine
				// then updates the wire under the cursor.
				mGroupList.MouseMove(wx, wy);
				myMidPortList.MouseMove(wx, wy);
				myModuleList.UserMouseMove(wx, wy);
				PickLine(e.X, e.Y);
			}
			// The position is stored on every move so that pan steps are measured from the last
			// event.
			LastX = e.X;
			LastY = e.Y;
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			myModuleList.NeedDrawLineMap = true;
			// The header scrolls with a quarter of the wheel delta and takes the event if it
			// handles it.
			if(GHead.Scroll(e.X, e.Y, e.Delta / 4)) {
				Invalidate();
				return;
			}
			if(ModifierKeys == Keys.Control) {
				//以鼠标位置为中心放缩
				int wx = WorldX(e.X);
				int wy = WorldY(e.Y);
				// Each step multiplies by 9/8 or 8/9, clamped to 256..4096 (25% to 400%). Start is
				// recomputed so the world point under the cursor stays put: e.X 512, wx 412 and
				// AScale 1152 give 512 * 1024 / 1152 - 412 = 43.
				AScale = e.Delta > 0 ? AScale * 9 / 8 : AScale * 8 / 9;
				AScale = Math.Max(256, Math.Min(4096, AScale));
				StartX = e.X * 1024 / AScale - wx;
				StartY = e.Y * 1024 / AScale - wy;
			}
			else {
				// A plain wheel scrolls by half the delta in world units: delta 120 at AScale 1024
				// moves StartY by 60.
				StartY += e.Delta * 1024 / AScale / 2;
			}
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Returning true sends arrow keys, Tab and similar keys to OnKeyDown instead of using
			// them to move focus.
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// CKeys holds the key that is down and is reset to None on key up.
			CKeys = e.KeyCode;
			MultSelect = e.Shift;
			myModuleList.UserKeyDown(e.KeyCode);
			Invalidate();
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			//文字输入交给属性面板中获得焦点的文本框
			if(n_MyControl.MyControl.FocusObject != null) {
				n_MyControl.MyControl.FocusObject.KeyPress(e.KeyChar);
				Invalidate();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			CKeys = Keys.None;
			MultSelect = e.Shift;
			myModuleList.UserKeyUp(e.KeyCode);
			Invalidate();
		}

		//从导线索引图中找出鼠标下的导线
		void PickLine(int x, int y)
		{
			TakeMoIndex = -1;
			TakePoIndex = -1;
			if(LineMap == null || x < 0 || y < 0 || x >= LineMap.Width || y >= LineMap.Height) {
				return;
			}
			Color c = LineMap.GetPixel(x, y);
			// White pixels hold no wire.
			if(c.R == 255 && c.G == 255 && c.B == 255) {
				return;
			}
			// R plus the high nibble of B times 256 gives the module, and G plus the low nibble
			// times 256 gives the port: R 5, G 2, B 0x13 give module 261 and port 770.
			int mi = c.R + (c.B / 16) * 256;
			int pi = c.G + (c.B % 16) * 256;
			HardModule h = (mi < myModuleList.MLength) ? myModuleList.ModuleList[mi] as HardModule : null;
			// The decoded indices must fall within the lists, and the port must be linked.
			if(h == null || pi >= h.PORTList.Length || h.PORTList[pi].TargetPort == null) {
				return;
			}
			TakeMoIndex = mi;
			TakePoIndex = pi;
		}

		//右键删除鼠标下的导线
		void DeleteTakeLine()
		{
			if(TakeMoIndex == -1 || TakePoIndex == -1) {
				return;
			}
			if(G.SimulateMode) {
				Warning.WarningMessage = "仿真模式下无法删除导线, 请先结束仿真";
				return;
			}
			HardModule h = (HardModule)myModuleList.ModuleList[TakeMoIndex];
			Port p = h.PORTList[TakePoIndex];
			// A mid port on the wire is deleted together with it.
			if(p.MidPortIndex != -1) {
				myMidPortList.Delete(p.MidPortIndex);
				p.MidPortIndex = -1;
			}
			p.TargetPort = null;
			p.TargetModule = null;
			TakeMoIndex = -1;
			TakePoIndex = -1;
			RefreshLinePortName();
		}
	}

	//=====================================================
	//框选: 按住 Ctrl 拖动鼠标, 选中框内的对象 (屏幕坐标)
	public class SelectPanel
	{
		ImagePanel owner;
		public bool isSelecting;
		int X0, Y0, X1, Y1;
		static Pen SelectPen = new Pen(Color.OrangeRed, 1);

		public SelectPanel(ImagePanel o)
		{
			owner = o;
			// Sets the dash style on the shared static pen each time a SelectPanel is created.
			SelectPen.DashStyle = DashStyle.Dash;
		}

		public void Start(int x, int y)
		{
			isSelecting = true;
			X0 = X1 = x;
			Y0 = Y1 = y;
		}

		public void Move(int x, int y)
		{
			X1 = x;
			Y1 = y;
		}

		//框内(世界坐标)的对象被选中
		public void End(MyObjectList list)
		{
			isSelecting = false;
			// Min and Max normalise the corners so a drag in any direction works; the corners are
			// then turned into world coordinates.
			int x0 = owner.WorldX(Math.Min(X0, X1));
			int x1 = owner.WorldX(Math.Max(X0, X1));
			int y0 = owner.WorldY(Math.Min(Y0, Y1));
			int y1 = owner.WorldY(Math.Max(Y0, Y1));
			foreach(MyObject m in list) {
				// Only visible objects lying wholly inside the box are selected, and every other
				// object is deselected.
				m.isSelect = m.isVisible() && m.SX >= x0 && m.SX + m.Width <= x1 && m.SY >= y0 && m.SY + m.Height <= y1;
			}
		}

		public void CancelSelect()
		{
			isSelecting = false;
			foreach(MyObject m in owner.myModuleList) {
				m.isSelect = false;
			}
		}

		public void Draw(Graphics g)
		{
			if(!isSelecting) {
				return;
			}
			g.DrawRectangle(SelectPen, Math.Min(X0, X1), Math.Min(Y0, Y1), Math.Abs(X1 - X0), Math.Abs(Y1 - Y0));
		}
	}
}
