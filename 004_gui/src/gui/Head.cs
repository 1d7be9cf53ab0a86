/*
 * Toolbar strip across the top of the canvas, together with the left-side instruction, variable
 * and module-library panels it toggles and a floating panel at the right. Six buttons are created
 * once at fixed x positions. The three panel buttons keep at most one side panel open, and the
 * other three hand work to ControlCenter. The canvas calls Draw and routes mouse events through
 * MouseDown, MouseMove, MouseUp and Scroll; their bool results say whether the toolbar consumed
 * the event.
 */
using System.Drawing;

using n_Head_MtButton;
using n_FloatPanel;
using n_InsPanel;
using n_VarListPanel;
using n_ModuleLibPanel;
using n_ControlCenter;
using n_GUIset;

namespace n_Head
{
	//画布顶部的工具栏: 指令/变量/模块 面板切换按钮, 下载/仿真/调试 按钮, 以及左侧的面板
	public class Head
	{
		//面板滑动偏移 (0 为完全显示)
		public static int ShowX = 0;
		//鼠标离开时自动隐藏面板
		public static bool AutoHide = false;
		//是否显示左侧面板
		public static bool HeadShow = true;
		/// <summary>
		/// Overwritten with the canvas width on every Draw.
		/// </summary>
		public static int MaxWidth = 1000;
		public static int MaxHeight = 700;
		//按钮提示文字的横坐标
		public static int CX = 500;
		public static Color VarButtonActiveColor = Color.FromArgb(230, 160, 60);
		public static Color InsButtonActiveColor = Color.FromArgb(90, 150, 220);

		/// <summary>
		/// Height in pixels of the toolbar band; presses and moves inside it count as handled even
		/// when they miss the buttons.
		/// </summary>
		public const int HeadHeight = 64;

		public C_MyButton InsButton;
		public C_MyButton VarButton;
		public C_MyButton ModuleButton;
		public C_MyButton DownLoadButton;
		public C_MyButton SimButton;
		public C_MyButton DebugButton;
		/// <summary>
		/// Fixed order used for drawing and hit testing; MouseDown stops at the first button that
		/// reports a hit.
		/// </summary>
		C_MyButton[] ButtonList;

		public bool isCompile;
		public bool isDownLoad;

		public FloatPanel myFloatPanel;
		public InsPanel myInsPanel;
		public VarListPanel myVarListPanel;

		Brush HeadBrush;

		public Head()
		{
			HeadBrush = new SolidBrush(GUIset.GetBlueColor(60));

			InsButton = NewButton("指令", 5, InsButtonActiveColor);
			InsButton.MouseDownEvent = InsButtonDown;
			VarButton = NewButton("变量", 90, VarButtonActiveColor);
			VarButton.MouseDownEvent = VarButtonDown;
			ModuleButton = NewButton("模块", 175, Color.FromArgb(120, 190, 120));
			ModuleButton.MouseDownEvent = ModuleButtonDown;
			DownLoadButton = NewButton("下载", 300, Color.LightGray);
			DownLoadButton.MouseDownEvent = DownLoadButtonDown;
			SimButton = NewButton("仿真", 385, Color.LightGray);
			SimButton.MouseDownEvent = SimButtonDown;
			DebugButton = NewButton("调试", 470, Color.LightGray);
			DebugButton.MouseDownEvent = DebugButtonDown;
			ButtonList = new C_MyButton[] { InsButton, VarButton, ModuleButton, DownLoadButton, SimButton, DebugButton };

			myFloatPanel = new FloatPanel();
			myInsPanel = new InsPanel(0, 0);
			myVarListPanel = new VarListPanel(0, 0);
		}

		static C_MyButton NewButton(string text, int x, Color c)
		{
			// Each button is 80×44 at y=10, so with x values 5, 90, 175 the buttons sit 85 pixels
			// apart with 5-pixel gaps, inside the 64-pixel band.
			C_MyButton b = new C_MyButton(C_MyButton.E_ButtonType.UText, 80, 44, new SolidBrush(c));
			b.Text = text;
			b.X = x;
			b.Y = 10;
			return b;
		}

		//只显示一个左侧面板
		void InsButtonDown()
		{
			// The panel's state is read before HideAll clears it. A second press on an open panel
			// therefore closes it, and a press on a closed panel opens only that one.
			bool s = !myInsPanel.ShowLogicPanel;
			HideAll();
			myInsPanel.ShowLogicPanel = s;
		}
		void VarButtonDown()
		{
			bool s = !myVarListPanel.ShowLogicPanel;
			HideAll();
			myVarListPanel.ShowLogicPanel = s;
		}
		void ModuleButtonDown()
		{
			bool s = !MyModuleLibPanel.Visible;
			HideAll();
			MyModuleLibPanel.Visible = s;
		}
		void HideAll()
		{
			myInsPanel.ShowLogicPanel = false;
			myVarListPanel.ShowLogicPanel = false;
			MyModuleLibPanel.Visible = false;
		}

		//编译并下载, 后台编译结束时由 ControlCenter 清除状态
		void DownLoadButtonDown()
		{
			// A press while a build is running is ignored.
			if(ControlCenter.isBusy()) {
				return;
			}
			// The flags are set before the call so the status text shows during compiling. If
			// isBusy is already false when Auto returns, the flags are cleared here straight away.
			isCompile = true;
			isDownLoad = true;
			ControlCenter.Auto(true, true);
			if(!ControlCenter.isBusy()) {
				isCompile = false;
				isDownLoad = false;
			}
		}
		void SimButtonDown()
		{
			ControlCenter.Simulate();
		}
		void DebugButtonDown()
		{
			ControlCenter.Debug(true, true);
		}

		public void Draw(Graphics g, int width)
		{
			MaxWidth = width;
			// Side panels are painted first, so the toolbar band filled next covers any part of
			// them within the top 64 pixels.
			myInsPanel.Draw(g);
			myVarListPanel.Draw(g);
			MyModuleLibPanel.Draw(g);

			g.FillRectangle(HeadBrush, 0, 0, width, HeadHeight);
			//仿真/调试中 ControlCenter 设置 tempValue (如 "停止仿真"), 按钮显示它
			SimButton.Text = SimButton.tempValue ?? "仿真";
			DebugButton.Text = DebugButton.tempValue ?? "调试";
			for(int i = 0; i < ButtonList.Length; i++) {
				ButtonList[i].Draw(g);
			}
			if(isCompile) {
				g.DrawString(isDownLoad ? "正在编译下载..." : "正在编译...", GUIset.ExpFont, Brushes.Yellow, 560, 20);
			}
			// Keeps the floating panel 10 pixels from the right edge; e.g. width 1200 and panel
			// width 300 give SX 890.
			myFloatPanel.SX = width - myFloatPanel.Width - 10;
			myFloatPanel.Draw(g);
		}

		//返回 true 表示事件已被工具栏或面板处理
		public bool MouseDown(int mX, int mY)
		{
			// Priority order: buttons, then the band itself, then the instruction, variable and
			// module-library panels.
			for(int i = 0; i < ButtonList.Length; i++) {
				if(ButtonList[i].MouseDown(mX, mY)) {
					return true;
				}
			}
			// A press in the band that misses every button is swallowed here, so the panels below
			// are not asked.
			if(mY < HeadHeight) {
				return true;
			}
			if(myInsPanel.LeftMouseDown(mX, mY)) {
				return true;
			}
			if(myVarListPanel.LeftMouseDown(mX, mY)) {
				return true;
			}
			return MyModuleLibPanel.UserMouseDown(mX, mY);
		}

		public void MouseUp(int mX, int mY)
		{
			// Every button and panel gets the release regardless of position, so one pressed
			// earlier can end its press even after the pointer has left it.
			for(int i = 0; i < ButtonList.Length; i++) {
				ButtonList[i].MouseUp(mX, mY);
			}
			myInsPanel.LeftMouseUp(mX, mY);
			myVarListPanel.LeftMouseUp(mX, mY);
			MyModuleLibPanel.UserMouseUp(mX, mY);
		}

		public bool MouseMove(int mX, int mY)
		{
			bool b = false;
			// Every button's MouseMove runs with no early exit, so each one updates its hover
			// state; the results are OR'd together.
			for(int i = 0; i < ButtonList.Length; i++) {
				ButtonList[i].MouseMove(mX, mY);
				b |= ButtonList[i].isMouseOn;
			}
			b |= mY < HeadHeight;
			b |= myInsPanel.MouseMove(mX, mY);
			b |= myVarListPanel.MouseMove(mX, mY);
			b |= MyModuleLibPanel.UserMouseMove(mX, mY);
			return b;
		}

		public bool Scroll(int mX, int mY, int Delta)
		{
			// Because of ||, the module library sees the wheel only when the instruction panel did
			// not take it.
			return myInsPanel.Scroll(mX, mY, Delta) || MyModuleLibPanel.Scroll(mX, mY, Delta);
		}
	}

	//标签栏高度 (模块库滚动条的上边界)
	public static class C_HeadLabel
	{
		/// <summary>
		/// Copied from HeadHeight (64) when this class is first used.
		/// </summary>
		public static int MaxHeight = Head.HeadHeight;
	}
}
