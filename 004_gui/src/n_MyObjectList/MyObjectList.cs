/*
 * Holds every object on the editing canvas in one array of slots and drives their drawing, hit
 * testing, snapping and simulation hooks. Modules go into the first free slot, and array order is
 * drawing order. Mouse handlers flip IterReverse so the topmost object is asked first. DrawImage
 * paints in fixed passes and reads the hover, selection and drag state that the mouse handlers
 * leave in fields. While a GUI control is dragged or resized, ScanLocation or ScanSize builds
 * guide entries, and AutoSetLocation or AutoSetSize uses them to snap and mark which guides
 * DrawAutoLocationList shows.
 */
namespace n_MyObjectList {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	
	using n_MyObject;
	using n_GVar;
	using n_MyIns;
	using n_HardModule;
	using n_ImagePanel;
	using n_Shape;
	using n_GUIset;
	using n_UIModule;
	using n_GroupList;
	using n_GUIcoder;
	using n_MyFileObject;
	using n_UserFunctionIns;
	using n_MainSystemData;
	using n_GNote;
	using n_EXP;
	using n_MidPortList;
	using n_OS;
	
	/// <summary>
	/// Owns the module slots plus the shared mouse, port and guide state. Callers must keep the
	/// ScanX then AutoSetX order, because the AutoSetX methods read entries made by the last scan.
	/// </summary>
	public class MyObjectList {
		
		private const int PortR = 3;
		
		private const int Port2R = 7;
		
		/// <summary>
		/// Used as the NearType code 10, the centre-to-centre guide, next to the literal codes 2 to
		/// 9 and 11 in the guide code.
		/// </summary>
		private const int ZWireR = 10;
		
		private const int ZWire2R = 21;
		
		private const int Offset = 2;
		
		/// <summary>
		/// Called by Add with the new module before any notice is posted or a slot is chosen.
		/// </summary>
		public D_AddModule AddModule;
		
		/// <summary>
		/// Called by Clear after the slots are nulled but while MLength still holds its old value.
		/// </summary>
		public D_ClearModule ClearModule;
		
		/// <summary>
		/// Fixed at 1000 slots. Removed entries may leave null holes, and the enumerator skips
		/// them. A higher index is drawn later, so it appears on top.
		/// </summary>
		public MyObject[] ModuleList;
		
		/// <summary>
		/// One past the highest slot filled since the last Clear. It bounds enumeration and is not
		/// lowered when slots become null.
		/// </summary>
		public int MLength;
		
		private Pen MouseLineBackPen;
		
		private Pen MouseLineForePen;
		
		private Pen SelectInterfacePen;
		
		/// <summary>
		/// Set by UserMouseMove to the object under the cursor. UserMouseUp reads it to decide
		/// whether to highlight.
		/// </summary>
		public MyObject MouseOnObject;
		
		/// <summary>
		/// Set when a UIModule flagged as client control pad is added, or by AddFirst.
		/// </summary>
		public MyObject ClientPad;
		
		public Port MouseOnPort;
		
		/// <summary>
		/// While set, DrawImage draws a wire from this port to the cursor, and a mouse down on
		/// empty space adds a mid point to that wire.
		/// </summary>
		public Port SelectPort;
		
		public IPort MouseOnIPort;
		
		public IPort SelectIPort;
		
		public MyIns TipIns;
		
		public MyObject NewObject;
		
		/// <summary>
		/// Last cursor position from UserMouseMove. It is the loose end of the wire being drawn and
		/// the anchor of the wire delete hint.
		/// </summary>
		public int MouseOnBaseX;
		
		public int MouseOnBaseY;
		
		public ResourceList myResourceList;
		
		public int RunNumber;
		
		public string Language;
		
		private System.Drawing.Point Location;
		
		public bool isShowWarning;
		
		public ImagePanel GPanel;
		
		/// <summary>
		/// Guide entries rebuilt by ScanLocation or ScanSize. Only the first AutoLocationLength
		/// entries are valid.
		/// </summary>
		public AutoLocation[] AutoLocationList;
		
		private int AutoLocationLength;
		
		/// <summary>
		/// The module being dragged or resized. Non-null only between an AutoSet call and
		/// UserMouseUp, and guides are drawn only then.
		/// </summary>
		private UIModule SourceUIModule;
		
		private Pen AutoLocationPenBlack;
		
		private Pen AutoLocationPenWhite;
		
		private Pen AutoLocationPenBlack0;
		
		private Pen AutoLocationPenWhite0;
		
		private Pen SimInsPen;
		
		private System.Drawing.Brush SimInsBrush;
		
		private System.Drawing.Brush LineMapBrush;
		
		/// <summary>
		/// Set by AddFirst. Its background colour picks the guide pens.
		/// </summary>
		private n_UIModule.UIModule Form;
		
		/// <summary>
		/// Counts move events since the last press. UserMouseUp treats fewer than 5 as a click.
		/// </summary>
		private int ShowPanelTime;
		
		public n_UIModule.UIModule LastUIModule;
		
		public bool ShowMessage;
		
		private System.Drawing.Brush ActiveBrush;
		
		public bool isModuleLib;
		
		public bool NeedDrawLineMap;
		
		/// <summary>
		/// Read by GetEnumerator. Mouse handlers set it to true for topmost-first order and must
		/// set it back, or every later foreach runs backwards.
		/// </summary>
		public bool IterReverse = false;
		
		public MyObjectList(ImagePanel g) {
			System.Drawing.Drawing2D.AdjustableArrowCap MyArrow;
			this.GPanel = g;
			this.LastUIModule = null;
			this.SourceUIModule = null;
			this.AutoLocationList = new AutoLocation[1000];
			this.AutoLocationLength = 0;
			// One arrow cap serves as both start and end cap of the two dashed guide pens.
			System.Drawing.Drawing2D.AdjustableArrowCap lineCap = new System.Drawing.Drawing2D.AdjustableArrowCap(3f, 4f, true);
			this.AutoLocationPenBlack = new System.Drawing.Pen(System.Drawing.Color.DarkGreen, 1f);
			this.AutoLocationPenBlack.CustomEndCap = lineCap;
			this.AutoLocationPenBlack.CustomStartCap = lineCap;
			this.AutoLocationPenBlack.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			this.AutoLocationPenBlack.DashPattern = new float[] {
					3,
					3};
			this.AutoLocationPenWhite = new System.Drawing.Pen(System.Drawing.Color.LightGreen, 1f);
			this.AutoLocationPenWhite.CustomEndCap = lineCap;
			this.AutoLocationPenWhite.CustomStartCap = lineCap;
			this.AutoLocationPenWhite.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			// Both pens use 3-on 3-off dashes. The 3 px offset makes the light dashes fill the
			// dark pen's gaps, so a pair of strokes over the same line reads on any background.
			this.AutoLocationPenWhite.DashOffset = 3f;
			this.AutoLocationPenWhite.DashPattern = new float[] {
					3,
					3};
			this.AutoLocationPenBlack0 = new System.Drawing.Pen(System.Drawing.Color.DarkBlue, 1f);
			this.AutoLocationPenWhite0 = new System.Drawing.Pen(System.Drawing.Color.Yellow, 1f);
			this.ActiveBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(((int)(220)), ((int)(200)), ((int)(100)), ((int)(100))));
			this.LineMapBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(((int)(100)), System.Drawing.Color.Yellow));
			this.SimInsPen = new System.Drawing.Pen(System.Drawing.Color.OrangeRed, 3f);
			this.SimInsBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(((int)(80)), System.Drawing.Color.OrangeRed));
			this.NeedDrawLineMap = true;
			this.Location = new System.Drawing.Point(5, 25);
			this.Language = null;
			this.MouseOnPort = null;
			this.SelectPort = null;
			this.MouseOnIPort = null;
			this.SelectIPort = null;
			this.NewObject = null;
			this.MouseOnBaseX = 0;
			this.MouseOnBaseY = 0;
			this.TipIns = null;
			this.ShowMessage = false;
			this.isShowWarning = true;
			this.isModuleLib = false;
			this.myResourceList = new ResourceList();
			MyArrow = new System.Drawing.Drawing2D.AdjustableArrowCap(5f, 4f, true);
			// Theme choice: a yellow wire is used on the dark theme and a dark orange one
			// otherwise.
			if (SystemData.isBlack) {
				this.MouseLineBackPen = new System.Drawing.Pen(System.Drawing.Color.Yellow, 3f);
			}
			else {
				this.MouseLineBackPen = new System.Drawing.Pen(System.Drawing.Color.DarkOrange, 3f);
			}
			this.MouseLineBackPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			this.MouseLineBackPen.CustomStartCap = MyArrow;
			this.MouseLineForePen = new System.Drawing.Pen(System.Drawing.Color.Green, 1f);
			this.MouseLineForePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			if (SystemData.isBlack) {
				this.SelectInterfacePen = new System.Drawing.Pen(System.Drawing.Color.Yellow, 3f);
			}
			else {
				this.SelectInterfacePen = new System.Drawing.Pen(System.Drawing.Color.DarkOrange, 3f);
			}
			this.SelectInterfacePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			// Capacity is 1000 slots. Add reports a full list instead of growing the array.
			this.ModuleList = new MyObject[1000];
			this.MLength = 0;
			this.RunNumber = 0;
		}
		
		/// <summary>
		/// A public GetEnumerator is enough for foreach over this class. Null slots are skipped.
		/// For example, slots [A, null, C] with MLength 3 yield A, C, or C, A when IterReverse is
		/// set.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {
			if (this.IterReverse) {
				for (int i = (this.MLength - 1); (i >= 0); i = (i - 1)) {
					if ((this.ModuleList[i] == null)) {
						continue;
					}
					yield return this.ModuleList[i];
				}
			}
			else {
				for (int i = 0; (i < this.MLength); i = (i + 1)) {
					if ((this.ModuleList[i] == null)) {
						continue;
					}
					yield return this.ModuleList[i];
				}
			}
		}
		
		/// <summary>
		/// Empties the list without shrinking the array. Form is dropped so the guide pens fall
		/// back to the light pair.
		/// </summary>
		public void Clear() {
			this.Form = null;
			for (int i = 0; (i < this.MLength); i = (i + 1)) {
				this.ModuleList[i] = null;
			}
			if ((this.ClearModule != null)) {
				this.ClearModule();
			}
			this.MLength = 0;
		}
		
		/// <summary>
		/// Exact, case-sensitive name match over the non-null slots.
		/// </summary>
		public bool NameisUsed(string Name) {
			foreach (MyObject iModule in this) {
				if ((iModule.Name == Name)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Moves cModule to the end of the filled run. Entries after it shift left one place, and
		/// it drops into the first null slot at or after its old index. For example, [A,B,C,null]
		/// becomes [B,C,A,null]. If cModule is absent, i ends at Length and nothing changes.
		/// </summary>
		private void SendToFront(MyObject cModule) {
			int i = 0;
			for (i = 0; (i < this.ModuleList.Length); i = (i + 1)) {
				if ((this.ModuleList[i] == cModule)) {
					break;
				}
			}
			for (int j = i; (j < (this.ModuleList.Length - 1)); j = (j + 1)) {
				this.ModuleList[j] = this.ModuleList[(j + 1)];
			}
			for (int j = i; (j < (this.ModuleList.Length - 1)); j = (j + 1)) {
				if ((this.ModuleList[j] == null)) {
					this.ModuleList[j] = cModule;
					return;
				}
			}
		}
		
		/// <summary>
		/// Runs the AddModule callback, posts any notice tied to the module's library path, records
		/// a client pad, then stores the module in the first null slot. That slot may be a hole
		/// below MLength.
		/// </summary>
		public void Add(MyObject cModule) {
			if ((this.AddModule != null)) {
				this.AddModule(cModule);
			}
			// Notices apply only outside module-library mode and only to file objects. Each fixed
			// path under OS.ModuleLibPath that matches posts its own message panel bound to the
			// module, with the level argument shown in the call.
			if (!this.isModuleLib && (cModule is MyFileObject)) {
				MyFileObject f = ((MyFileObject)(cModule));
				string st;
				if ((f.MacroFilePath.StartsWith(OS.ModuleLibPath + "Arduino\\LED\\") || f.MacroFilePath.StartsWith(OS.ModuleLibPath + "Arduino\\LED_v1\\"))) {
					st = "重要提示： 此指示灯元件已经过时, 建议您删除此模块, 然后在模块列表中找到对应的模块重新添加一次. 如果不替换的话， 您的程序可能无法运行";
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\Register\\Register.B"))) {
					st = "重要提示： 此电阻元件已经过时, 建议您删除此模块, 然后在模块列表中找到对应的模块重新添加一次. 如果不替换的话， 您的程序可能无法运行";
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if (((f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\Beep\\Beep.B")) || (f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\BeepT1\\Beep.B")))) {
					st = "重要提示： 此蜂鸣器元件已经过时, 建议您删除此模块, 然后在模块列表中找到对应的模块重新添加一次. 如果不替换的话， 您的程序可能无法运行";
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\Key\\Key.B"))) {
					st = "重要提示： 此按键元件已经过时, 建议您删除此模块, 然后在模块列表中找到对应的模块重新添加一次. 如果不替换的话， 您的程序可能无法运行";
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "common\\SH1106_12864\\Pack.B"))) {
					st = "重要提示： 目前有些12864液晶屏的端口电压为3.3V, 因此不能直接接到arduino IO端口上,";
					st = (st + "推荐的方案是模块的4个信号线 (CLK,CS,SI,DC, 不含电源线) 各通过一个限流电阻(1K欧姆即可)再连接到主控板的端口, 不接限流电阻的话, 屏幕可能不稳定, 经常花屏. 电源线可根据屏幕输入电压规范接到arduino的5V或者3.3V输出端口.");
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if ((((f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\LightR\\Pack.B")) || (f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\ADtemprature\\Pack.B")) || (f.MacroFilePath == (OS.ModuleLibPath + "common\\TuRang\\Pack.B")) || (f.MacroFilePath == (OS.ModuleLibPath + "common\\YuDi\\Pack.B"))))) {
					st = "重要提示： 此模块为AD模拟量信号输出, 必须要外接一个下拉电阻. 模块和下拉电阻串联后, 中间抽头引出来接到主板的模拟量输入接口, 模块和电阻的另外两端分别接到电源正极和负极. 下拉电阻的阻值范围一般为10K欧姆(10000)";
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if ((((((f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\LED_F\\RLED.B")) || (f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\LED_F\\GLED.B"))) || (f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\LED_F\\BLED.B"))) || (f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\LED_F\\YLED.B"))))) {
					st = "LED指示灯元件发光时所需的电流约为10mA左右, 所以不能直接把LED连接到端口上, 而是需要串联一个限流电阻(不加电阻可能会烧坏LED). 限流电阻数值一般可在560欧姆左右自行选择. 阻值越小, 光线越亮. 由于绿色LED材质原因会比较暗, 可适当降低限流电阻值提高亮度.";
					this.GPanel.AddMesPanel(st, 1, cModule);
				}
				if (((f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\lcd1602PCF8574\\Pack.B")) || (f.MacroFilePath == (OS.ModuleLibPath + "Arduino\\lcd2004PCF8574\\Pack.B")))) {
					st = "重要提示： 默认地址为0, 表示自动搜索地址! 一般不需要改. (PCF8574T对应的地址为0x27; PCF8574AT对应的地址为0x3F). 如果屏幕不显示, 请尝试调节屏幕转接板上的对比度电阻, 阻值调节适中, 屏幕才会显示出清晰的字符.";
					this.GPanel.AddMesPanel(st, 3, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "engine\\GUIchar1\\Pack.B"))) {
					st = "点阵字符显示器可以在点阵屏幕上显示点阵字体文字, 除了使用内置的字体外, 您也可以拖进来自定义的字体模块, 编辑字体, 并在显示信息之前通过设置字体指令给点阵字符显示器设置新字体";
					this.GPanel.AddMesPanel(st, 1, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "engine\\Text\\Text.B"))) {
					st = "此显示模块已经过时, 建议您删除此模块, 然后在模块列表中找到对应的模块(信息显示器)重新添加一次. (添加完成后, 有些指令可能需要重新设置, 否则会出错)";
					this.GPanel.AddMesPanel(st, 2, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "engine\\music\\music.B"))) {
					st = "此音乐播放模块已经过时, 建议您删除此模块, 然后在模块列表中找到对应的模块(音乐播放器)重新添加一次. 新版播放器模块可以支持新版的音乐编辑器生成的数据. 重要提示: 如果当前文件中有您以前编辑好的音乐变量, 那么您还需要点击<编辑>按钮重新编辑这个音乐数据, 新版的音乐编辑器会提示升级您的音乐数据, 以便能在新版音乐播放器模块上播放.";
					this.GPanel.AddMesPanel(st, 2, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "engine\\Motor_PWM\\Motor_PWM.B"))) {
					st = "马达只要加上了这个转速调速器，就不能再使用原来马达的任何指令了，比如正反转，即使使用了这些指令，也会瞬间被调速器冲掉，因为调速器根据自身设置的转速，在无时无刻的控制着马达，马达自身的正反转指令不会起到任何作用. 如果需要马达正反转，只能通过设置调速器的转速来实现，100是最大速度正转，-100是最大速度反转. 其他数值对应相应的转速, 设置为0可让马达停下来.";
					this.GPanel.AddMesPanel(st, 1, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "software\\SOFT_UART\\UART.B"))) {
					st = "通过此模块可以让arduino的任意两个端口模拟成一个软件串口，注意波特率不要设置太大，最高支持57600波特率稳定收发数据，再高的话，就会出现乱码了。由于是软件模拟，所以不支持串口数据接收中断，只能通过“等待并接收一个数据”来进行接收，此时其他程序是阻塞的。";
					this.GPanel.AddMesPanel(st, 1, cModule);
				}
				if ((f.MacroFilePath == (OS.ModuleLibPath + "labrobot\\common\\NRF2401\\Pack.B"))) {
					st = "此型号的无线遥控器, 每个都有自己专属的ID(在遥控器背面有标注), 请设置图形界面中此遥控器的ID, 确保和您手中的实物遥控器ID一致. 如果ID不一致的话, 则无法实现对小车的遥控.";
					this.GPanel.AddMesPanel(st, 1, cModule);
				}
			}
			// The module is only recorded here. AddFirst also sets Form.
			if (((cModule is UIModule) 
						&& ((UIModule)(cModule)).isClientControlPad)) {
				this.ClientPad = cModule;
			}
			// Reuses the lowest hole. For example, with MLength 5 and slot 2 empty, the module
			// gets Index 2 and MLength stays 5. Only a new highest slot raises MLength.
			for (int i = 0; (i < this.ModuleList.Length); i = (i + 1)) {
				if ((this.ModuleList[i] == null)) {
					this.ModuleList[i] = cModule;
					cModule.Index = i;
					cModule.myObjectList = this;
					if ((this.MLength <= i)) {
						this.MLength = (i + 1);
					}
					return;
				}
			}
			// Reached only when all 1000 slots are taken. The module is then not stored and gets
			// no Index.
			MessageBox.Show("<MyObjectList Add> 组件列表已满 - 系统发生了一个严重的问题, 请您将此错误报告给calneno开发团队, 以便尽快解决此软件BUG, 谢谢!");
		}
		
		/// <summary>
		/// Inserts at slot 0 and shifts the others up one place. MLength is raised first so the
		/// loop starts at the old last index. Each shifted entry gets its new Index, so slots 0 to
		/// the old MLength-1 must not hold null. For example, [A,B] becomes [m,A,B].
		/// </summary>
		public void Addmbb(MyObject cModule) {
			this.MLength = (this.MLength + 1);
			for (int i = (this.MLength - 2); (0 <= i); i = (i - 1)) {
				this.ModuleList[(i + 1)] = this.ModuleList[i];
				this.ModuleList[(i + 1)].Index = (i + 1);
			}
			this.ModuleList[0] = cModule;
			cModule.Index = 0;
			cModule.myObjectList = this;
		}
		
		/// <summary>
		/// Same front insertion as Addmbb. The module then also becomes Form and ClientPad, so it
		/// must be a UIModule or the cast throws.
		/// </summary>
		public void AddFirst(MyObject cModule) {
			this.MLength = (this.MLength + 1);
			for (int i = (this.MLength - 2); (0 <= i); i = (i - 1)) {
				this.ModuleList[(i + 1)] = this.ModuleList[i];
				this.ModuleList[(i + 1)].Index = (i + 1);
			}
			this.ModuleList[0] = cModule;
			cModule.Index = 0;
			cModule.myObjectList = this;
			this.Form = ((n_UIModule.UIModule)(cModule));
			this.ClientPad = cModule;
		}
		
		/// <summary>
		/// Returns the first match in the current enumeration order, or null.
		/// </summary>
		public MyObject GetModuleFromName(string Name) {
			foreach (MyObject m in this) {
				if ((m.Name == Name)) {
					return m;
				}
			}
			return null;
		}
		
		/// <summary>
		/// HidMes is a comma-separated name list that must also start and end with a comma, since
		/// each name is matched as ",Name,". For example, ",a,b," marks module b "hid," and module
		/// c "nohid,".
		/// </summary>
		public void Pack(string HidMes) {
			foreach (MyObject m in this) {
				if (!(m is HardModule)) {
					continue;
				}
				HardModule h = ((HardModule)(m));
				if ((!(HidMes.IndexOf(("," + h.Name + ",")) == -1))) {
					h.PackOwner = "hid,";
				}
				else {
					h.PackOwner = "nohid,";
				}
			}
		}
		
		public void UnPack() {
			foreach (MyObject m in this) {
				if (!(m is HardModule)) {
					continue;
				}
				HardModule h = ((HardModule)(m));
				h.PackOwner = null;
			}
		}
		
		/// <summary>
		/// Resets the group list, feeds it each module that carries group data, then drops groups
		/// left empty.
		/// </summary>
		public void RefreshGroup(GroupList gl) {
			gl.Reset();
			foreach (MyObject m in this) {
				if ((m.GroupMes != null)) {
					gl.Refresh(m);
				}
			}
			gl.DeleteNull();
		}
		
		/// <summary>
		/// Each type test is independent, so an object matching more than one type is reset once
		/// per match.
		/// </summary>
		public void ResetSim() {
			foreach (MyObject m in this) {
				if ((m is HardModule)) {
					HardModule h = ((HardModule)(m));
					h.ResetSim();
				}
				if ((m is GVar)) {
					GVar g = ((GVar)(m));
					g.ResetSim();
				}
				if ((m is MyIns)) {
					MyIns i = ((MyIns)(m));
					i.ResetSim();
				}
			}
		}
		
		public void StopSim() {
			foreach (MyObject m in this) {
				if (!(m is HardModule)) {
					continue;
				}
				HardModule h = ((HardModule)(m));
				h.StopSim();
			}
		}
		
		/// <summary>
		/// Paints all objects in layered passes: body, second layer, third layer with simulation
		/// overlays, highlights, guides, port feedback, the wire being drawn, then objects that
		/// must sit on top. Returns true only when no non-null slot exists, because the first
		/// module enumerated clears the flag.
		/// </summary>
		public bool DrawImage(System.Drawing.Graphics g) {
			bool flag = true;
			// Paste slide animation. Each frame lowers the shared counter and asks for another
			// repaint, and each flagged module moves 2 px left. For example, with the counter at 3
			// the frames run at 2, 1 and 0, so modules slide 6 px and lose the flag on the last
			// frame.
			if ((0 != MyObject.PasteMoveTime)) {
				MyObject.PasteMoveTime = (MyObject.PasteMoveTime - 1);
				this.GPanel.MyRefresh();
			}
			foreach (MyObject m in this) {
				flag = false;
				if (!m.isVisible()) {
					continue;
				}
				m.Draw1(g);
				if (m.NeedPasteMove) {
					m.SX = (m.SX - 2);
					if ((0 == MyObject.PasteMoveTime)) {
						m.NeedPasteMove = false;
					}
				}
			}
			// Hidden modules still draw their links when their group is not shown: hard modules
			// reconnect and draw interface lines, and user function instructions draw event lines.
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					if (!m.GroupVisible) {
						if ((m is HardModule)) {
							HardModule h = ((HardModule)(m));
							h.AutoConnectInterface();
							h.DrawInterfaceLine(g);
						}
					}
					if (!m.GroupVisible) {
						if ((m is UserFunctionIns)) {
							UserFunctionIns s = ((UserFunctionIns)(m));
							s.DrawEventLine(g);
						}
					}
					continue;
				}
				m.Draw2(g);
			}
			// The line index map is cleared to white and redrawn only on frames where
			// NeedDrawLineMap was set. It is reset after the pass, so a later change must set it
			// again.
			if (this.NeedDrawLineMap) {
				G.CGPanel.gl.Clear(System.Drawing.Color.White);
			}
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					continue;
				}
				m.Draw3(g);
				if (this.NeedDrawLineMap) {
					if ((m is HardModule)) {
						HardModule h = ((HardModule)(m));
						h.DrawLineIndex(G.CGPanel.gl);
					}
				}
				// An active instruction gets an outline only if its predecessor is not active too.
				// Its DataList[2] counter is lowered once per frame, and a repaint is queued to
				// keep the effect going.
				if ((m is MyIns)) {
					MyIns mi = ((MyIns)(m));
					if (mi.isActive()) {
						if (((mi.PreIns == null) 
									|| (!mi.PreIns.isActive()))) {
							g.DrawRectangle(this.SimInsPen, m.SX, m.SY, m.Width, m.Height);
							m.DataList[2] = (m.DataList[2] - 1);
						}
						G.CGPanel.MyRefresh();
					}
					if ((G.SimulateMode 
								&& ((mi.GetTime() != 0) 
								&& (mi.GetTotalTime() != 0)))) {
						// Progress bar width uses integer scaling. For example, 250 ms of 1000 ms
						// on an 80 px block gives 20 px.
						int w = ((mi.GetTime() * m.Width) 
									/ mi.GetTotalTime());
						g.DrawRectangle(this.SimInsPen, m.SX, m.SY, m.Width, m.Height);
						g.FillRectangle(this.SimInsBrush, m.SX, m.SY, w, m.Height);
						g.DrawString((mi.GetTime() + "ms"), GUIset.Font11, System.Drawing.Brushes.DarkRed, ((float)((m.SX + (m.Width + 3)))), ((float)((m.SY - 4))));
						g.DrawString((mi.GetTotalTime() + "ms"), GUIset.Font11, System.Drawing.Brushes.DimGray, ((float)((m.SX + (m.Width + 3)))), ((float)(((m.SY + (m.Height / 2)) 
										- 1))));
						G.CGPanel.MyRefresh();
					}
				}
			}
			if (this.NeedDrawLineMap) {
				this.NeedDrawLineMap = false;
			}
			foreach (MyObject m in this) {
				if (!m.isHighLight) {
					continue;
				}
				if (!m.isVisible()) {
					continue;
				}
				m.DrawHighLight(g);
			}
			this.DrawAutoLocationList(g);
			// Port hover and selection marks are drawn after the guides so they stay visible.
			if ((this.MouseOnPort != null)) {
				this.MouseOnPort.DrawHighLight(g);
			}
			if ((this.MouseOnIPort != null)) {
				this.MouseOnIPort.DrawHighLight(g);
			}
			if ((this.SelectPort != null)) {
				this.SelectPort.DrawSelect(g);
			}
			if ((this.SelectPort != null)) {
				System.Drawing.PointF EndPoint = new System.Drawing.PointF(((float)(this.MouseOnBaseX)), ((float)(this.MouseOnBaseY)));
				System.Drawing.PointF BeginPoint = new System.Drawing.PointF((this.SelectPort.Owner.MidX + this.SelectPort.X), (this.SelectPort.Owner.MidY + this.SelectPort.Y));
				float dx = System.Math.Abs((EndPoint.X - BeginPoint.X));
				float dy = System.Math.Abs((EndPoint.Y - BeginPoint.Y));
				// The Bezier handle length is 40% of the straight distance. For example, 100 px
				// gives 40. A wire that already has mid points uses a fixed 50.
				float dist = ((float)(System.Math.Sqrt(((dx * dx) 
									+ (dy * dy)))));
				float strl = ((dist * 4) 
						/ 10);
				if ((this.SelectPort.MidPortIndex != -1)) {
					strl = 50;
				}
				System.Drawing.PointF CtrlPoint0;
				// Over a target port, the end handle follows that port's direction. Otherwise the
				// handle equals the end point, so the curve arrives straight.
				if ((this.MouseOnPort != null)) {
					CtrlPoint0 = Port.GetDirPoint(strl, EndPoint, this.MouseOnPort.DirType);
				}
				else {
					CtrlPoint0 = new System.Drawing.PointF(EndPoint.X, EndPoint.Y);
				}
				System.Drawing.PointF CtrlPoint1 = Port.GetDirPoint(strl, BeginPoint, this.SelectPort.DirType);
				// Wire colours come from the pen list entry at the selected port's colour index.
				this.MouseLineBackPen.Color = n_HardModule.PortPenList.BackLinePen[this.SelectPort.ColorIndex].Color;
				this.MouseLineForePen.Color = n_HardModule.PortPenList.ForeLinePen[this.SelectPort.ColorIndex].Color;
				if ((this.SelectPort.MidPortIndex == -1)) {
					g.DrawBezier(this.MouseLineBackPen, EndPoint, CtrlPoint0, CtrlPoint1, BeginPoint);
					g.DrawBezier(this.MouseLineForePen, EndPoint, CtrlPoint0, CtrlPoint1, BeginPoint);
				}
				else {
					int count = G.CGPanel.myMidPortList.GetLength(this.SelectPort.MidPortIndex);
					// DrawBeziers needs 3n+1 points, and 4 + 3·count gives count+1 segments.
					// Layout: begin, begin handle, then a (handle in, mid point, handle out)
					// triple per mid point, then end handle and end. The anchors must be filled
					// first because the next loop reads them.
					System.Drawing.PointF[] GetPoints = new System.Drawing.PointF[(4 
								+ (count * 3))];
					GetPoints[0] = BeginPoint;
					GetPoints[1] = CtrlPoint1;
					for (int i = 0; (i < count); i = (i + 1)) {
						MidPort p0 = this.GPanel.myMidPortList.GetPoint(this.SelectPort.MidPortIndex, i);
						System.Drawing.PointF p1 = new System.Drawing.PointF(p0.X, p0.Y);
						GetPoints[(2 
									+ ((i * 3) + 1))] = p1;
					}
					GetPoints[(2 + (count * 3))] = CtrlPoint0;
					GetPoints[(3 + (count * 3))] = EndPoint;
					// For mid point i at index 3i+3, the handles lie on the line from the previous
					// anchor (index 3i) to the next anchor (index 3i+6), at 1/7 of that span each
					// side. For example, from (0,0) to (140,70) around (70,35) the handles are
					// (60,25) and (80,45).
					for (int i = 0; (i < count); i = (i + 1)) {
						MidPort p0 = this.GPanel.myMidPortList.GetPoint(this.SelectPort.MidPortIndex, i);
						System.Drawing.PointF p1 = new System.Drawing.PointF(p0.X, p0.Y);
						float dx4;
						dx4 = (GetPoints[(2 + ((i * 3) + 4))].X - GetPoints[(2 + ((i * 3) - 2))].X);
						float dy4;
						dy4 = (GetPoints[(2 + ((i * 3) + 4))].Y - GetPoints[(2 + ((i * 3) - 2))].Y);
						dx4 = (dx4 / 7);
						dy4 = (dy4 / 7);
						System.Drawing.PointF p2 = new System.Drawing.PointF((p0.X - dx4), (p0.Y - dy4));
						System.Drawing.PointF p3 = new System.Drawing.PointF((p0.X + dx4), (p0.Y + dy4));
						GetPoints[(2 + (i * 3))] = p2;
						GetPoints[(2 + ((i * 3) + 2))] = p3;
					}
					g.DrawBeziers(this.MouseLineBackPen, GetPoints);
					g.DrawBeziers(this.MouseLineForePen, GetPoints);
				}
			}
			// A rectangular line from the selected interface port's centre to the cursor.
			if ((this.SelectIPort != null)) {
				Shape.DrawRectangleLine(g, this.SelectInterfacePen, (this.SelectIPort.Owner.MidX 
								+ this.SelectIPort.MidX), (this.SelectIPort.Owner.MidY + this.SelectIPort.MidY), this.MouseOnBaseX, this.MouseOnBaseY);
			}
			// File objects marked ignoreHit are drawn again in all three layers so they appear
			// above everything painted so far.
			foreach (MyObject m in this) {
				if (((m is MyFileObject) 
							&& m.ignoreHit)) {
					m.Draw1(g);
					m.Draw2(g);
					m.Draw3(g);
				}
			}
			if ((this.TipIns != null)) {
				this.TipIns.DrawHighLight(g);
			}
			// Instructions still flagged as moving are redrawn last so a dragged block is never
			// covered.
			foreach (MyObject m in this) {
				if ((m.isVisible() 
							&& ((m is MyIns) 
							&& ((MyIns)(m)).isMoving))) {
					m.Draw1(g);
					m.Draw2(g);
					m.Draw3(g);
				}
			}
			// When a wire is picked and the button is up, a 150x32 hint box is placed 75 px left
			// of and 50 px above the cursor.
			if ((!G.CGPanel.isMousePress 
						&& ((G.CGPanel.TakeMoIndex != -1) 
						&& (G.CGPanel.TakePoIndex != -1)))) {
				g.FillRectangle(this.LineMapBrush, (this.MouseOnBaseX - 75), (this.MouseOnBaseY - 50), 150, 32);
				g.DrawRectangle(System.Drawing.Pens.DimGray, (this.MouseOnBaseX - 75), (this.MouseOnBaseY - 50), 150, 32);
				g.DrawString("点击右键可删除此导线", GUIset.ModuleNameFont, System.Drawing.Brushes.Black, ((float)(((this.MouseOnBaseX + 5) 
										- 75))), ((float)(((this.MouseOnBaseY + 5) 
										- 50))));
			}
			return flag;
		}
		
		/// <summary>
		/// Draws only while SourceUIModule is set. A background whose RGB sum exceeds 384 (white is
		/// 765) gets the dark pens, and any other or missing Form gets the light ones. Only entries
		/// marked used by the last AutoSet call are drawn.
		/// </summary>
		private void DrawAutoLocationList(System.Drawing.Graphics g) {
			Pen Pen;
			Pen PenColor0;
			int NearType;
			UIModule m;
			if ((this.SourceUIModule == null)) {
				return;
			}
			Pen = this.AutoLocationPenWhite;
			PenColor0 = this.AutoLocationPenWhite0;
			if (((this.Form != null) 
						&& (((this.Form.BackColor.R + this.Form.BackColor.G) 
							+ this.Form.BackColor.B) > 384))) {
				Pen = this.AutoLocationPenBlack;
				PenColor0 = this.AutoLocationPenBlack0;
			}
			int i;
			for (i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				if (!this.AutoLocationList[i].isUsed) {
					continue;
				}
				NearType = this.AutoLocationList[i].NearType;
				m = this.AutoLocationList[i].TargetUIModule;
				// Code 2 joins the left edges and extends both edges 20 px past each module. Codes
				// 4, 3 and 5 do the same for right, top and bottom edges.
				if ((NearType == 2)) {
					g.DrawLine(PenColor0, this.SourceUIModule.SX, this.SourceUIModule.MidY, m.SX, m.MidY);
					g.DrawLine(PenColor0, this.SourceUIModule.SX, (this.SourceUIModule.SY - 20), this.SourceUIModule.SX, ((this.SourceUIModule.SY + this.SourceUIModule.Height) 
									+ 20));
					g.DrawLine(PenColor0, m.SX, (m.SY - 20), m.SX, ((m.SY + m.Height) + 20));
				}
				if ((NearType == 4)) {
					g.DrawLine(PenColor0, (this.SourceUIModule.SX + this.SourceUIModule.Width), this.SourceUIModule.MidY, (m.SX + m.Width), m.MidY);
					g.DrawLine(PenColor0, (this.SourceUIModule.SX + this.SourceUIModule.Width), (this.SourceUIModule.SY - 20), (this.SourceUIModule.SX + this.SourceUIModule.Width), ((this.SourceUIModule.SY + this.SourceUIModule.Height) 
									+ 20));
					g.DrawLine(PenColor0, (m.SX + m.Width), (m.SY - 20), (m.SX + m.Width), ((m.SY + m.Height) + 20));
				}
				if ((NearType == 3)) {
					g.DrawLine(PenColor0, this.SourceUIModule.MidX, this.SourceUIModule.SY, m.MidX, m.SY);
					g.DrawLine(PenColor0, (this.SourceUIModule.SX - 20), this.SourceUIModule.SY, ((this.SourceUIModule.SX + this.SourceUIModule.Width) 
									+ 20), this.SourceUIModule.SY);
					g.DrawLine(PenColor0, (m.SX - 20), m.SY, ((m.SX + m.Width) + 20), m.SY);
				}
				if ((NearType == 5)) {
					g.DrawLine(PenColor0, this.SourceUIModule.MidX, (this.SourceUIModule.SY + this.SourceUIModule.Height), m.MidX, (m.SY + m.Height));
					g.DrawLine(PenColor0, (this.SourceUIModule.SX - 20), (this.SourceUIModule.SY + this.SourceUIModule.Height), ((this.SourceUIModule.SX + this.SourceUIModule.Width) 
									+ 20), (this.SourceUIModule.SY + this.SourceUIModule.Height));
					g.DrawLine(PenColor0, (m.SX - 20), (m.SY + m.Height), ((m.SX + m.Width) + 20), (m.SY + m.Height));
				}
				// Codes 10 and 11 join the two centres.
				if ((NearType == ZWireR)) {
					g.DrawLine(PenColor0, this.SourceUIModule.MidX, this.SourceUIModule.MidY, m.MidX, m.MidY);
				}
				if ((NearType == 11)) {
					g.DrawLine(PenColor0, this.SourceUIModule.MidX, this.SourceUIModule.MidY, m.MidX, m.MidY);
				}
				// Spacing guides (6 horizontal, 7 vertical) are dashed. One line spans source to
				// target, and a second spans the reference pair whose gap was copied.
				if ((NearType == 6)) {
					g.DrawLine(Pen, this.SourceUIModule.SX, this.SourceUIModule.MidY, m.SX, this.SourceUIModule.MidY);
					g.DrawLine(Pen, this.AutoLocationList[i].UIModule1.SX, this.AutoLocationList[i].UIModule1.MidY, this.AutoLocationList[i].UIModule0.SX, this.AutoLocationList[i].UIModule1.MidY);
				}
				if ((NearType == 7)) {
					g.DrawLine(Pen, this.SourceUIModule.MidX, this.SourceUIModule.SY, this.SourceUIModule.MidX, m.SY);
					g.DrawLine(Pen, this.AutoLocationList[i].UIModule1.MidX, this.AutoLocationList[i].UIModule1.SY, this.AutoLocationList[i].UIModule1.MidX, this.AutoLocationList[i].UIModule0.SY);
				}
				// Size guides (8 width, 9 height) stroke each module's midline twice with the
				// offset dash pair so the line shows on any background.
				if ((NearType == 8)) {
					g.DrawLine(this.AutoLocationPenWhite, this.SourceUIModule.SX, this.SourceUIModule.MidY, (this.SourceUIModule.SX + this.SourceUIModule.Width), this.SourceUIModule.MidY);
					g.DrawLine(this.AutoLocationPenBlack, this.SourceUIModule.SX, this.SourceUIModule.MidY, (this.SourceUIModule.SX + this.SourceUIModule.Width), this.SourceUIModule.MidY);
					g.DrawLine(this.AutoLocationPenWhite, this.AutoLocationList[i].TargetUIModule.SX, this.AutoLocationList[i].TargetUIModule.MidY, (this.AutoLocationList[i].TargetUIModule.SX + this.AutoLocationList[i].TargetUIModule.Width), this.AutoLocationList[i].TargetUIModule.MidY);
					g.DrawLine(this.AutoLocationPenBlack, this.AutoLocationList[i].TargetUIModule.SX, this.AutoLocationList[i].TargetUIModule.MidY, (this.AutoLocationList[i].TargetUIModule.SX + this.AutoLocationList[i].TargetUIModule.Width), this.AutoLocationList[i].TargetUIModule.MidY);
				}
				if ((NearType == 9)) {
					g.DrawLine(this.AutoLocationPenWhite, this.SourceUIModule.MidX, this.SourceUIModule.SY, this.SourceUIModule.MidX, (this.SourceUIModule.SY + this.SourceUIModule.Height));
					g.DrawLine(this.AutoLocationPenBlack, this.SourceUIModule.MidX, this.SourceUIModule.SY, this.SourceUIModule.MidX, (this.SourceUIModule.SY + this.SourceUIModule.Height));
					g.DrawLine(this.AutoLocationPenWhite, this.AutoLocationList[i].TargetUIModule.MidX, this.AutoLocationList[i].TargetUIModule.SY, this.AutoLocationList[i].TargetUIModule.MidX, (this.AutoLocationList[i].TargetUIModule.SY + this.AutoLocationList[i].TargetUIModule.Height));
					g.DrawLine(this.AutoLocationPenBlack, this.AutoLocationList[i].TargetUIModule.MidX, this.AutoLocationList[i].TargetUIModule.SY, this.AutoLocationList[i].TargetUIModule.MidX, (this.AutoLocationList[i].TargetUIModule.SY + this.AutoLocationList[i].TargetUIModule.Height));
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the guides for dragging s. Each other GUI control that is not a client pad gets
		/// six single-module entries (codes 2, 3, 4, 5, 10, 11). Each ordered pair of such controls
		/// adds a spacing entry per axis. The array doubles in size before it can run out.
		/// </summary>
		public void ScanLocation(n_UIModule.UIModule s) {
			UIModule u;
			AutoLocation Pn0;
			AutoLocation Pn1;
			AutoLocation Pn2;
			AutoLocation Pn3;
			AutoLocation Pn6;
			AutoLocation Pn7;
			UIModule u2;
			int Offset;
			AutoLocation B;
			int Offset2;
			this.AutoLocationLength = 0;
			foreach (MyObject m in this) {
				if ((m is UIModule)) {
					u = ((UIModule)(m));
					if (((s == u) 
								|| (!u.isGUIControl() 
								|| u.isClientControlPad))) {
						continue;
					}
					if (((this.AutoLocationLength + 6) > this.AutoLocationList.Length)) {
						System.Array.Resize(ref this.AutoLocationList, (this.AutoLocationList.Length * 2));
					}
					Pn0 = new AutoLocation(2);
					Pn0.UIModule0 = u;
					this.AutoLocationList[this.AutoLocationLength] = Pn0;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					Pn1 = new AutoLocation(3);
					Pn1.UIModule0 = u;
					this.AutoLocationList[this.AutoLocationLength] = Pn1;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					Pn2 = new AutoLocation(4);
					Pn2.UIModule0 = u;
					this.AutoLocationList[this.AutoLocationLength] = Pn2;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					Pn3 = new AutoLocation(5);
					Pn3.UIModule0 = u;
					this.AutoLocationList[this.AutoLocationLength] = Pn3;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					Pn6 = new AutoLocation(ZWireR);
					Pn6.UIModule0 = u;
					this.AutoLocationList[this.AutoLocationLength] = Pn6;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					Pn7 = new AutoLocation(11);
					Pn7.UIModule0 = u;
					this.AutoLocationList[this.AutoLocationLength] = Pn7;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					foreach (MyObject m2 in this) {
						if ((m2 is UIModule)) {
							u2 = ((UIModule)(m2));
							if (((this.AutoLocationLength + 2) > this.AutoLocationList.Length)) {
								System.Array.Resize(ref this.AutoLocationList, (this.AutoLocationList.Length * 2));
							}
							if (((s == u2) 
										|| (!u2.isGUIControl() 
										|| (u2.isClientControlPad 
										|| (u == u2))))) {
								continue;
							}
							// Code 6 stores the horizontal gap between a pair whose centres are
							// closer than their summed widths. For example, SX 100 and 40 with
							// widths 50 give centre distance 60, which is under 100, so the stored
							// offset is 60. Code 7 does the same vertically.
							Offset = (u.SX - u2.SX);
							if (((Offset != 0) 
										&& (System.Math.Abs((u.MidX - u2.MidX)) 
										< (u.Width + u2.Width)))) {
								B = new AutoLocation(6);
								B.Offset = Offset;
								B.UIModule0 = u2;
								B.UIModule1 = u;
								this.AutoLocationList[this.AutoLocationLength] = B;
								this.AutoLocationLength = (this.AutoLocationLength + 1);
							}
							Offset2 = (u.SY - u2.SY);
							if (((Offset2 != 0) 
										&& (System.Math.Abs((u.MidY - u2.MidY)) 
										< (u.Height + u2.Height)))) {
								B = new AutoLocation(7);
								B.Offset = Offset2;
								B.UIModule0 = u2;
								B.UIModule1 = u;
								this.AutoLocationList[this.AutoLocationLength] = B;
								this.AutoLocationLength = (this.AutoLocationLength + 1);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the list with one width entry (8) and one height entry (9) per other GUI
		/// control that is not a client pad. AutoSetSize compares against the stored Offset.
		/// </summary>
		public void ScanSize(n_UIModule.UIModule s) {
			UIModule u;
			AutoLocation Pn8;
			AutoLocation Pn9;
			this.AutoLocationLength = 0;
			foreach (MyObject m in this) {
				if ((m is UIModule)) {
					u = ((UIModule)(m));
					if (((s == u) 
								|| (!u.isGUIControl() 
								|| u.isClientControlPad))) {
						continue;
					}
					Pn8 = new AutoLocation(8);
					Pn8.UIModule0 = u;
					Pn8.Offset = u.Width;
					this.AutoLocationList[this.AutoLocationLength] = Pn8;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
					Pn9 = new AutoLocation(9);
					Pn9.UIModule0 = u;
					Pn9.Offset = u.Height;
					this.AutoLocationList[this.AutoLocationLength] = Pn9;
					this.AutoLocationLength = (this.AutoLocationLength + 1);
				}
			}
		}
		
		/// <summary>
		/// Snaps m's unsnapped BaseX/BaseY and returns the result through SX/SY. Spacing entries
		/// are tried first, then left/top edges, then right/bottom edges, then centres. Each later
		/// pass assigns without comparing, so a later match overrides an earlier one. Matched
		/// entries are marked used for drawing.
		/// </summary>
		public void AutoSetLocation(UIModule m, ref int SX, ref int SY) {
			int X = m.BaseX;
			int Y = m.BaseY;
			int higt;
			int higt2;
			int i;
			UIModule v;
			int offset;
			int offset2;
			UIModule u;
			SX = X;
			SY = Y;
			this.SourceUIModule = m;
			for (i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				this.AutoLocationList[i].isUsed = false;
			}
			higt = 0;
			higt2 = 0;
			foreach (MyObject m2 in this) {
				if ((m2 is UIModule)) {
					v = ((UIModule)(m2));
					if (((m == v) 
								|| (!v.isGUIControl() 
								|| v.isClientControlPad))) {
						continue;
					}
					// Spacing match: v placed at the pair's gap from the cursor position. The
					// score counts equal widths and heights between m and UIModule1 and between v
					// and UIModule0 (0 to 4). It must beat the best so far, so a score of 0 never
					// snaps.
					for (i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
						if (((this.AutoLocationList[i].NearType != 6) 
									&& (this.AutoLocationList[i].NearType != 7))) {
							continue;
						}
						if ((v == this.AutoLocationList[i].UIModule0)) {
							continue;
						}
						offset = 0;
						if ((m.Width == this.AutoLocationList[i].UIModule1.Width)) {
							offset = (offset + 1);
						}
						if ((m.Height == this.AutoLocationList[i].UIModule1.Height)) {
							offset = (offset + 1);
						}
						if ((v.Width == this.AutoLocationList[i].UIModule0.Width)) {
							offset = (offset + 1);
						}
						if ((v.Height == this.AutoLocationList[i].UIModule0.Height)) {
							offset = (offset + 1);
						}
						if ((this.AutoLocationList[i].NearType == 6)) {
							offset2 = this.AutoLocationList[i].Offset;
							// The strict ±2 window accepts only differences of -1, 0 or 1. For
							// example, X 101 against a target of 100 snaps to 100.
							if (((X > ((v.SX + offset2) 
											- 2)) 
										&& (X < ((v.SX + offset2) 
										+ 2)))) {
								if ((offset > higt)) {
									higt = offset;
									SX = (v.SX + offset2);
									this.AutoLocationList[i].TargetUIModule = v;
									this.AutoLocationList[i].isUsed = true;
								}
							}
						}
						if ((this.AutoLocationList[i].NearType == 7)) {
							offset2 = this.AutoLocationList[i].Offset;
							if (((Y > ((v.SY + offset2) 
											- 2)) 
										&& (Y < ((v.SY + offset2) 
										+ 2)))) {
								if ((offset > higt2)) {
									higt2 = offset;
									SY = (v.SY + offset2);
									this.AutoLocationList[i].TargetUIModule = v;
									this.AutoLocationList[i].isUsed = true;
								}
							}
						}
					}
				}
			}
			for (i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				u = this.AutoLocationList[i].UIModule0;
				if ((this.AutoLocationList[i].NearType == 2)) {
					if (((X > (u.SX - 2)) 
								&& (X < (u.SX + 2)))) {
						SX = u.SX;
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
				if ((this.AutoLocationList[i].NearType == 3)) {
					if (((Y > (u.SY - 2)) 
								&& (Y < (u.SY + 2)))) {
						SY = u.SY;
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
			}
			for (i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				u = this.AutoLocationList[i].UIModule0;
				if ((this.AutoLocationList[i].NearType == 4)) {
					if ((((X + m.Width) 
								> ((u.SX + u.Width) 
								- 2)) 
								&& ((X + m.Width) 
								< ((u.SX + u.Width) 
								+ 2)))) {
						SX = ((u.SX + u.Width) 
								- m.Width);
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
				if ((this.AutoLocationList[i].NearType == 5)) {
					if ((((Y + m.Height) 
								> ((u.SY + u.Height) 
								- 2)) 
								&& ((Y + m.Height) 
								< ((u.SY + u.Height) 
								+ 2)))) {
						SY = ((u.SY + u.Height) 
								- m.Height);
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
			}
			// A code 11 entry snaps both centres. For example, u.SX 100 with width 60 has centre
			// 130, so m with width 40 gets SX 110. The halves use integer division.
			for (i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				u = this.AutoLocationList[i].UIModule0;
				if ((this.AutoLocationList[i].NearType == 11)) {
					if ((((X + (m.Width / 2)) 
								> ((u.SX + (u.Width / 2)) 
								- 2)) 
								&& ((X + (m.Width / 2)) 
								< ((u.SX + (u.Width / 2)) 
								+ 2)))) {
						SX = ((u.SX + (u.Width / 2)) 
								- (m.Width / 2));
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
				if ((this.AutoLocationList[i].NearType == 11)) {
					if ((((Y + (m.Height / 2)) 
								> ((u.SY + (u.Height / 2)) 
								- 2)) 
								&& ((Y + (m.Height / 2)) 
								< ((u.SY + (u.Height / 2)) 
								+ 2)))) {
						SY = ((u.SY + (u.Height / 2)) 
								- (m.Height / 2));
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Snaps a resized width or height to any other control's size within ±1 px. Later entries
		/// win, and matches are marked for drawing.
		/// </summary>
		public void AutoSetSize(UIModule m, ref int W, ref int H) {
			int Width = m.BaseWidth;
			int Height = m.BaseHeight;
			W = Width;
			H = Height;
			this.SourceUIModule = m;
			for (int i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				this.AutoLocationList[i].isUsed = false;
			}
			for (int i = 0; (i < this.AutoLocationLength); i = (i + 1)) {
				UIModule u = this.AutoLocationList[i].UIModule0;
				if ((this.AutoLocationList[i].NearType == 8)) {
					if (((Width > (this.AutoLocationList[i].Offset - 2)) 
								&& (Width < (this.AutoLocationList[i].Offset + 2)))) {
						W = this.AutoLocationList[i].Offset;
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
				if ((this.AutoLocationList[i].NearType == 9)) {
					if (((Height > (this.AutoLocationList[i].Offset - 2)) 
								&& (Height < (this.AutoLocationList[i].Offset + 2)))) {
						H = this.AutoLocationList[i].Offset;
						this.AutoLocationList[i].TargetUIModule = u;
						this.AutoLocationList[i].isUsed = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Hover and drag dispatch. First, objects not being pressed get MouseMove2 in
		/// topmost-first order. Any hit ends the method, and a file object stops the scan.
		/// Otherwise MouseMove1 returns 0 for a miss, 1 for hover and 2 for moved, and every moved
		/// object then pushes its neighbours aside through HitModule.
		/// </summary>
		public void UserMouseMove(int rX, int rY) {
			int i;
			this.ShowPanelTime = (this.ShowPanelTime + 1);
			this.MouseOnBaseX = rX;
			this.MouseOnBaseY = rY;
			bool moved = false;
			this.MouseOnPort = null;
			this.MouseOnIPort = null;
			foreach (MyObject m in this) {
				// Cleared at the start of every move. DrawImage redraws instructions still flagged
				// on top.
				if ((m is MyIns)) {
					((MyIns)(m)).isMoving = false;
				}
			}
			bool flag = false;
			this.IterReverse = true;
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					continue;
				}
				bool nf = (!m.isMousePress 
							&& m.MouseMove2(rX, rY));
				flag = (flag || nf);
				// Without a file object hit the loop keeps going, so MouseOnObject ends as the
				// lowest hit object in drawing order.
				if (nf) {
					this.MouseOnObject = m;
					if ((m is MyFileObject)) {
						break;
					}
				}
			}
			// Order is restored before the early return so later foreach loops run forward.
			this.IterReverse = false;
			if (flag) {
				return;
			}
			this.MouseOnObject = null;
			this.IterReverse = true;
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					continue;
				}
				m.isMoved = false;
				i = m.MouseMove1(rX, rY);
				if ((i == 0)) {
					continue;
				}
				this.MouseOnObject = m;
				if (((i == 1) 
							&& (m is MyFileObject))) {
					break;
				}
				if ((i == 2)) {
					m.isMoved = true;
					moved = true;
					if ((m is MyFileObject)) {
						break;
					}
					continue;
				}
			}
			this.IterReverse = false;
			if (moved) {
				foreach (MyObject m in this) {
					if (!m.isMoved) {
						continue;
					}
					m.isMoved = false;
					this.HitModule(m);
				}
			}
			EXP.Translate = false;
		}
		
		/// <summary>
		/// Cancels any paste slide. Every visible object gets MouseDown2, topmost first. Only if
		/// none claims the press does MouseDown1 run, stopping at the first taker. Returns whether
		/// any object took the press.
		/// </summary>
		public bool UserMouseDown(int rX, int rY) {
			if ((0 != MyObject.PasteMoveTime)) {
				MyObject.PasteMoveTime = 0;
			}
			if (((this.SelectIPort == null) 
						&& (this.SelectPort == null))) {
				// Starts the click counter. During a wire or interface drag it starts at 100 so
				// the release is never treated as a click.
				this.ShowPanelTime = 0;
			}
			else {
				this.ShowPanelTime = 100;
				ImagePanel.MoveTick = 5;
			}
			bool result = false;
			this.IterReverse = true;
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					continue;
				}
				if (m.MouseDown2(rX, rY)) {
					result = true;
				}
			}
			if (!result) {
				foreach (MyObject m in this) {
					if (!m.isVisible()) {
						continue;
					}
					if (m.MouseDown1(rX, rY)) {
						result = true;
						break;
					}
				}
			}
			// A press on empty space while drawing a wire adds a bend point at the cursor. The
			// wire's mid point list is created on the first such press.
			if (((!result 
						&& (this.SelectPort != null)) 
						&& (this.SelectPort.MidPortIndex == -1))) {
				this.SelectPort.MidPortIndex = (this.GPanel.myMidPortList.AddList());
			}
			if (((!result 
						&& (this.SelectPort != null)))) {
				this.GPanel.myMidPortList.AddPort(this.SelectPort.MidPortIndex, rX, rY);
			}
			bool bl = false;
			// A press on nothing clears highlights on file objects, variables and notes. If any
			// was lit, a short repaint tick is requested.
			if (!result) {
				foreach (MyObject m in this) {
					if (((m is MyFileObject) 
								|| ((m is GVar) 
								|| (m is GNote)))) {
						bl = (bl || m.isHighLight);
						m.isHighLight = false;
					}
				}
			}
			this.IterReverse = false;
			if (bl) {
				ImagePanel.MoveTick = 5;
			}
			return result;
		}
		
		public void UserMouseUp(int rX, int rY) {
			if ((this.MouseOnObject != null)) {
				this.MouseOnObject.isHighLight = false;
			}
			// A release with fewer than 5 moves since the press, no port drag and an object under
			// the cursor counts as a click and highlights it. IgnoreHighLight suppresses this once
			// and is then cleared.
			if ((((this.SelectIPort == null) 
						&& ((this.SelectPort == null) 
						&& (this.ShowPanelTime < 5))) 
						&& (this.MouseOnObject != null))) {
				if (!this.MouseOnObject.IgnoreHighLight) {
					this.MouseOnObject.isHighLight = true;
				}
			}
			if ((this.MouseOnObject != null)) {
				this.MouseOnObject.IgnoreHighLight = false;
			}
			// Ends guide drawing for the drag that just finished.
			this.SourceUIModule = null;
			this.IterReverse = true;
			// MouseUp2 reaches every visible object before any MouseUp1, both in topmost-first
			// order.
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					continue;
				}
				m.MouseUp2(rX, rY);
			}
			foreach (MyObject m in this) {
				if (!m.isVisible()) {
					continue;
				}
				m.MouseUp1(rX, rY);
			}
			this.IterReverse = false;
		}
		
		/// <summary>
		/// Only hard modules receive key events. Other objects ignore them.
		/// </summary>
		public void UserKeyDown(System.Windows.Forms.Keys k) {
			foreach (MyObject m in this) {
				if ((m is HardModule)) {
					HardModule h = ((HardModule)(m));
					h.MyKeyDown(k);
				}
			}
		}
		
		public void UserKeyUp(System.Windows.Forms.Keys k) {
			foreach (MyObject m in this) {
				if ((m is HardModule)) {
					HardModule h = ((HardModule)(m));
					h.MyKeyUp(k);
				}
			}
		}
		
		/// <summary>
		/// Pushes overlapping objects away from sm and recurses from each one pushed, so a chain of
		/// modules shifts along. A floating, ignored or hidden source pushes nothing, though a
		/// hidden target can still be moved by another module.
		/// </summary>
		private void HitModule(MyObject sm) {
			if (((sm == null) 
						|| (sm.ignoreHit 
						|| (sm.CanFloat 
						|| !sm.isVisible())))) {
				return;
			}
			foreach (MyObject m in this) {
				if (((m == sm) 
							|| (m.ignoreHit 
							|| m.CanFloat))) {
					continue;
				}
				if (this.AisHitB(sm, m)) {
					this.HitModule(m);
				}
			}
		}
		
		/// <summary>
		/// Overlap depth per axis is half the summed sizes minus the centre distance. If both
		/// depths are positive, m2 moves out along the shallower axis, away from m1. For example,
		/// widths 40 and 40 with centres 100 and 90 give dx 30, and equal MidY with heights 20
		/// gives dy 20, so m2 moves 20 down.
		/// </summary>
		private bool AisHitB(MyObject m1, MyObject m2) {
			int dx = (((m1.Width + m2.Width) 
						/ 2) 
						- System.Math.Abs((m1.MidX - m2.MidX)));
			int dy = (((m1.Height + m2.Height) 
						/ 2) 
						- System.Math.Abs((m1.MidY - m2.MidY)));
			if (((0 < dx) 
						&& (0 < dy))) {
				if ((dx < dy)) {
					if ((m2.MidX < m1.MidX)) {
						dx = (0 - dx);
					}
					m2.SX = (m2.SX + dx);
					// A hard module also moves its pack members by the same delta.
					if ((m2 is HardModule)) {
						((HardModule)(m2)).PackModuleMove(dx, 0);
					}
				}
				else {
					if ((m2.MidY < m1.MidY)) {
						dy = (0 - dy);
					}
					m2.SY = (m2.SY + dy);
					if ((m2 is HardModule)) {
						((HardModule)(m2)).PackModuleMove(0, dy);
					}
				}
				// Lets m2 update its position after the shift.
				m2.RefreshPanelLocation();
				return true;
			}
			else {
				return false;
			}
		}
		
		/// <summary>
		/// Signature of the AddModule hook.
		/// </summary>
		public delegate void D_AddModule(MyObject o);
		
		/// <summary>
		/// Signature of the ClearModule hook.
		/// </summary>
		public delegate void D_ClearModule();
	}
}
