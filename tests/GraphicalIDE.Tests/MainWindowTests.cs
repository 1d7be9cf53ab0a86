using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using n_ControlCenter;
using n_Debug;
using n_EventIns;
using n_ForeverIns;
using n_FuncIns;
using n_GNote;
using n_GUIcoder;
using n_GVar;
using n_HardModule;
using n_ImagePanel;
using n_MainForm;
using n_ModuleLibPanel;
using n_MyFileObjectPanel;
using n_MyButton;
using n_MyIns;
using n_MyObject;
using n_OS;
using n_VarPanel;
using Xunit;

// The jobs of the graphical IDE, each driven from the start as Program.Main joins it:
// the main window, its menu, and mouse events on its canvas as a person gives them.
public class MainWindowTests : IDisposable
{
	/// <summary>
	/// One main window serves the whole class: xUnit makes a new instance for each test, but these
	/// statics persist.
	/// </summary>
	static MainForm W;
	static string Started;	//the file and modules on the canvas right after the start
	static string Dir;
	static readonly List<string> Said = new List<string>();
	static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
	static Timer Watch;

	static ImagePanel P { get { return G.CGPanel; } }

	static MainWindowTests()
	{
		TestHost.ProgramBase();
		// A unique temp folder for each run. The bundled example is copied there, so tests never
		// write into it.
		Dir = Path.Combine(Path.GetTempPath(), "gide" + Guid.NewGuid().ToString("N")) + "/";
		Directory.CreateDirectory(Dir);
		File.Copy(AppDomain.CurrentDomain.BaseDirectory + "example/指示灯和按键.linkboy", Dir + "example.linkboy");
	}

	// starts the program once as Main does (with the example program), then opens the given file through the window
	static ImagePanel Open(string file)
	{
		// Only the first call starts the program; later calls reuse the window.
		if (W == null) {
			W = Program.Start(new string[] { Example });
			Started = G.ccode.PathAndName + ": " + string.Join(" ", P.myModuleList.ModuleList.OfType<HardModule>().Select(h => h.Name));
			W.Show();
			Watch = new Timer();
			Watch.Interval = 100;
			Watch.Tick += Answer;
		}
		// Restarted on every Open because Dispose stops it.
		Watch.Start();
		if (file != null) {
			W.OpenFile(file);
		}
		// At 1024 the scale is 1, so Screen only adds the view offset. Example: world (100, 50)
		// with StartX 10 and StartY 20 gives screen (110, 70).
		ImagePanel.AScale = 1024;
		Said.Clear();
		Warning.ErrorMessage = null;
		return P;
	}

	// the other tests of this program share the statics: leave no dialog answerer and no open drawer behind
	public void Dispose()
	{
		Watch.Stop();
		Answers.Clear();
		MyModuleLibPanel.Visible = false;
		ModuleDetail.ShowDetail = false;
		Warning.ErrorLoadMessage = null;
		Warning.ErrorMessage = null;
		Warning.WarningMessage = null;
	}

	static string Example { get { return Dir + "example.linkboy"; } }

	// a fresh copy of the example program (compiling and simulating save the open file)
	static string Fresh(string name)
	{
		File.Copy(Example, Dir + name, true);
		return Dir + name;
	}

	// answers the dialogs the program shows: the next queued answer, else OK/close; keeps what they said
	static void Answer(object sender, EventArgs e)
	{
		// Copied first, because answering a dialog closes it and changes OpenForms during the
		// loop.
		foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) {
			// Only visible modal dialogs, plus MusicForm, which is answered as one.
			if (!f.Visible || !(f.Modal || f is n_MusicForm.MusicForm)) {
				continue;
			}
			// Message boxes keep their text in the private field msgbox_text. Other dialogs are
			// recorded as their title plus any textBoxMes.
			FieldInfo t = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			Said.Add(t != null ? (string)t.GetValue(f) : f.Text + ":" + string.Join(" ", f.Controls.Find("textBoxMes", true).Select(c => c.Text)));
			if (Answers.Count > 0) {
				Answers.Dequeue()(f);
				continue;
			}
			Button ok = f.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.Text == "OK");
			if (ok != null) ok.PerformClick();
			else f.Close();
		}
	}

	static void Mouse(string ev, int x, int y, MouseButtons button = MouseButtons.Left)
	{
		// Calls the protected OnMouse handler directly, so the canvas handles the event at once,
		// without the message queue.
		typeof(Control).GetMethod("OnMouse" + ev, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(P, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
	}

	static void Click(int x, int y)
	{
		// Moving first puts the canvas's hover state on the point, as a real mouse does before a
		// press.
		Mouse("Move", x, y);
		Mouse("Down", x, y);
		Mouse("Up", x, y);
	}

	static void Drag(int x0, int y0, int x1, int y1)
	{
		Mouse("Move", x0, y0);
		Mouse("Down", x0, y0);
		// Six steps with integer division. Example: x from 0 to 60 moves through 10, 20, … 60, so
		// the last move lands on the drop point before Up.
		for (int i = 1; i <= 6; i++) Mouse("Move", x0 + (x1 - x0) * i / 6, y0 + (y1 - y0) * i / 6);
		Mouse("Up", x1, y1);
	}

	// screen point of a world point on the canvas
	static Point Screen(int wx, int wy)
	{
		return new Point((wx + P.StartX) * ImagePanel.AScale / 1024, (wy + P.StartY) * ImagePanel.AScale / 1024);
	}

	static Point PortAt(HardModule h, string port)
	{
		Port p = h.PORTList.First(q => q.Name == port);
		// Port offsets are relative to the owner's middle.
		return Screen(h.MidX + (int)p.X, h.MidY + (int)p.Y);
	}

	// screen point a share t along a port's wire as the canvas draws it (a bezier bent out of each port by 0.618 of its length)
	static Point OnWire(Port p, float t)
	{
		PointF a = new PointF(p.Owner.MidX + p.X, p.Owner.MidY + p.Y);
		PointF d = new PointF(p.TargetPort.Owner.MidX + p.TargetPort.X, p.TargetPort.Owner.MidY + p.TargetPort.Y);
		// Each control point lies 0.618 of the port-to-port distance out along the port's
		// direction. Example: ports 100 apart give arms of 61.8.
		float len = (float)Math.Sqrt((a.X - d.X) * (a.X - d.X) + (a.Y - d.Y) * (a.Y - d.Y)) * 0.618f;
		PointF b = Port.GetDirPoint(len, a, p.DirType), c = Port.GetDirPoint(len, d, p.TargetPort.DirType);
		float u = 1 - t;
		// Cubic bezier: t = 0 gives port a and t = 1 gives the target port d.
		return Screen((int)(u * u * u * a.X + 3 * u * u * t * b.X + 3 * u * t * t * c.X + t * t * t * d.X),
			(int)(u * u * u * a.Y + 3 * u * u * t * b.Y + 3 * u * t * t * c.Y + t * t * t * d.Y));
	}

	static T Find<T>(string name) where T : MyObject
	{
		// A null name matches the first object of that type.
		return P.myModuleList.ModuleList.OfType<T>().FirstOrDefault(m => name == null || m.Name == name);
	}

	static void Menu(string top, string item)
	{
		// Menus are matched by their visible text, so renaming an item breaks these tests.
		ToolStripMenuItem m = (ToolStripMenuItem)W.MainMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == top);
		m.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == item).PerformClick();
	}

	// lets the canvas paint until moving blocks have reached their places
	static void Settle()
	{
		for (int i = 0; i < 40; i++) P.Refresh();
	}

	/// <summary>
	/// Runs the message loop, so timers and background work go on. It returns when done or at the
	/// timeout without failing; the caller asserts afterwards.
	/// </summary>
	static void Pump(Func<bool> done, int seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < end) {
			Application.DoEvents();
			System.Threading.Thread.Sleep(20);
		}
	}

	// drags a block out of the instruction palette (its n-th entry) onto the canvas at x, y, or just below a block
	static MyIns DragBlock(int index, MyIns after, int x, int y)
	{
		var ins = P.GHead.myInsPanel;
		if (!ins.ShowLogicPanel) Click(P.GHead.InsButton.X + 10, P.GHead.InsButton.Y + 10);
		Settle();
		// The palette entries live in the private field C_MyInsList.
		MyIns b = ((MyIns[])ins.GetType().GetField("C_MyInsList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ins))[index];
		if (after != null) {
			// The drop point below after, in world units, turned into a screen point.
			Point t = Screen(after.SX + 5 + b.Width / 2, after.SY + after.Height / 2 + 20 + b.Height / 2);
			x = t.X;
			y = t.Y;
		}
		// The dragged block is appended, so it lands at the old length.
		int n = P.myModuleList.MLength;
		Drag(ins.SX + b.SX + 8, ins.SY + b.SY + b.Height / 2, x, y);
		return (MyIns)P.myModuleList.ModuleList[n];
	}

	[Fact]
	public void Job1_StartShowsTheGivenProgramTheLibraryDrawerAndThePalette()
	{
		ImagePanel p = Open(null);
		Assert.Equal(Example + ": 控制器 指示灯 按钮", Started);
		p = Open(Example);
		Assert.Contains(p, W.Controls.Cast<Control>());
		Assert.Same(Find<HardModule>("控制器").PORTList.First(q => q.Name == "D13"), Find<HardModule>("指示灯").PORTList.First(q => q.Name == "PIN").TargetPort);

		Click(p.GHead.ModuleButton.X + 10, p.GHead.ModuleButton.Y + 10);
		Assert.True(MyModuleLibPanel.Visible);
		Assert.True(ModuleTree.Height > 5 * ModuleTree.ItemView.PerHeight);
		Click(p.GHead.InsButton.X + 10, p.GHead.InsButton.Y + 10);
		Assert.True(p.GHead.myInsPanel.ShowLogicPanel);
		Assert.False(MyModuleLibPanel.Visible);

		Menu("文件", "新建");
		Assert.True(G.ccode.isStartFile);
		Assert.Equal(0, G.CGPanel.myModuleList.MLength);
	}

	[Fact]
	public void Job2_ModuleFromTheLibraryMovesRotatesIsRenamedAndDeleted()
	{
		Open(null);
		Menu("文件", "新建");
		//the drawer: the category "指示灯和按键" (4th line), its modules pop out beside it
		Click(P.GHead.ModuleButton.X + 10, P.GHead.ModuleButton.Y + 10);
		int line = 3;
		// The row's top plus 15 lands inside the fourth row of the tree.
		int ly = MyModuleLibPanel.SY + line * ModuleTree.ItemView.PerHeight + 15;
		Click(60, ly);
		Mouse("Move", 61, ly);
		// Moving right across the tree's edge opens the category's modules beside it.
		Mouse("Move", ModuleTree.Width, ly);
		Assert.True(ModuleDetail.ShowDetail);
		MyObject lib = ModuleDetail.myModuleList.ModuleList.First(m => ((HardModule)m).ImageName == "LED");
		int lx = MyModuleLibPanel.SX + (int)ModuleDetail.SX + lib.MidX, lyy = MyModuleLibPanel.SY + (int)ModuleDetail.SY + lib.MidY;
		Mouse("Move", lx, lyy);
		Drag(lx, lyy, 600, 400);
		HardModule h = Find<HardModule>(null);
		Assert.NotNull(h);
		Assert.Equal("LED", h.ImageName);
		//taken at its middle, it lies with its middle where it was dropped
		Assert.Equal(new Point(600, 400), Screen(h.MidX, h.MidY));

		//move it by dragging
		int x0 = h.SX, y0 = h.SY;
		Point c = Screen(h.MidX, h.MidY - h.Height / 4);
		Drag(c.X, c.Y, c.X + 60, c.Y + 30);
		Assert.Equal(x0 + 60, h.SX);
		Assert.Equal(y0 + 30, h.SY);

		//its panel: rotate, rename, delete (confirmed); mirroring has its own test
		MyFileObjectPanel panel = (MyFileObjectPanel)h.VPanel;
		int a = h.Angle;
		panel.RolRightButton.MyMouseDown(panel.RolRightButton);
		Assert.NotEqual(a, h.Angle);
		panel.NameTextBox.Text = "灯2";
		panel.NameTextBox.MyTextChanged(panel.NameTextBox);
		Assert.Equal("灯2", h.Name);
		// A name that starts with a digit is refused, and the old name stays.
		panel.NameTextBox.Text = "2灯";
		panel.NameTextBox.MyTextChanged(panel.NameTextBox);
		Assert.Equal("灯2", h.Name);
		panel.DeleteButton.MyMouseDown(panel.DeleteButton);
		Assert.DoesNotContain(h, P.myModuleList.ModuleList);
	}

	// a right click deletes the wire under the mouse, found on the canvas as it is now (a module moved, the view panned)
	[Fact]
	public void Job3_ClickingTwoPortsWiresThemAWrongPairIsRefusedAndARightClickDeletesAWire()
	{
		Open(Fresh("wire.linkboy"));
		HardModule led = Find<HardModule>("指示灯"), uno = Find<HardModule>("控制器");
		Point a = PortAt(led, "PIN"), b = PortAt(uno, "D3");
		Click(a.X, a.Y);
		Click(b.X, b.Y);
		Assert.Same(uno.PORTList.First(q => q.Name == "D3"), led.PORTList.First(q => q.Name == "PIN").TargetPort);

		Port gnd = led.PORTList.First(q => q.Name == "GND");
		object before = gnd.TargetPort;
		a = PortAt(led, "GND");
		b = PortAt(uno, "D2");
		Click(a.X, a.Y);
		Click(b.X, b.Y);
		Assert.Same(before, gnd.TargetPort);
		// The refusal is a dialog; Answer records its text in Said.
		Assert.Contains(Said, s => s.Contains("端口类型不同"));

		Port pin = led.PORTList.First(q => q.Name == "PIN");
		Settle();
		Point c = Screen(led.MidX, led.MidY - led.Height / 4);
		// The module is moved and the view panned, so the wire hit test has to use current
		// positions.
		Drag(c.X, c.Y, c.X + 150, c.Y - 60);
		Drag(1100, 700, 1060, 720);
		Settle();
		// A quarter of the way along the wire, away from both ports.
		Point w = OnWire(pin, 0.25f);
		Mouse("Move", w.X, w.Y);
		Mouse("Down", w.X, w.Y, MouseButtons.Right);
		Mouse("Up", w.X, w.Y, MouseButtons.Right);
		Assert.Null(pin.TargetPort);
	}

	[Fact]
	public void Job4_BlocksFromThePaletteChainInsertEditAndGoToTheRecycleBin()
	{
		Open(Fresh("blocks.linkboy"));
		MyIns forever = DragBlock(2, null, 500, 200);
		Assert.IsType<ForeverIns>(forever);
		MyIns f1 = DragBlock(18, forever, 0, 0);
		Assert.IsType<FuncIns>(f1);
		Assert.Same(f1, forever.NextIns);
		//a second statement dropped between the loop head and the first one is inserted
		MyIns f2 = DragBlock(18, forever, 0, 0);
		Assert.Same(f2, forever.NextIns);
		Assert.Same(f1, f2.NextIns);

		//clicking the empty statement opens the expression editor: choose the LED's function
		Answers.Enqueue(f => {
			ListBox l = (ListBox)f.Controls.Find("listBoxItem", true)[0];
			l.SelectedIndex = l.Items.IndexOf("指示灯 点亮");
			f.AcceptButton.PerformClick();
		});
		Settle();
		Point c = Screen(f1.SX + 10, f1.SY + f1.Height / 2);
		Click(c.X, c.Y);
		Pump(() => Answers.Count == 0, 5);
		Assert.Contains("指示灯", ((FuncIns)f1).MyEXP.Get());

		//dragged onto the recycle bin it is deleted, the chain closes
		c = Screen(f2.SX + 4, f2.SY + f2.Height / 2);
		Drag(c.X, c.Y, P.myRecycler.X + 30, P.myRecycler.Y + 30);
		Assert.DoesNotContain(f2, P.myModuleList.ModuleList);
		Assert.Same(f1, forever.NextIns);
	}

	// 翻转 on the panel a click on the LED and on the key shows; the saved program opens mirrored
	[Fact]
	public void Job2_TheLedAndTheKeyAreMirroredFromTheirPanelsAndOpenMirrored()
	{
		Open(Fresh("mirror.linkboy"));
		foreach (string name in new[] { "指示灯", "按钮" }) {
			HardModule h = Find<HardModule>(name);
			Point m = Screen(h.MidX, h.MidY - h.Height / 4);
			Click(m.X, m.Y);
			MyButton swap = ((MyFileObjectPanel)h.VPanel).SwapButton;
			Assert.NotNull(swap);
			Point s = Screen((int)(h.VPanel.X + swap.X + swap.Width / 2), (int)(h.VPanel.Y + swap.Y + swap.Height / 2));
			Click(s.X, s.Y);
			Assert.True(h.SwapPort, name);
		}
		string path = Dir + "mirrored.linkboy";
		// Redirected so the save writes a new file.
		G.ccode.PathAndName = path;
		Menu("文件", "保存");
		W.OpenFile(path);
		Assert.True(Find<HardModule>("指示灯").SwapPort);
		Assert.True(Find<HardModule>("按钮").SwapPort);
	}

	[Fact]
	public void Job5_SaveWritesTheFileAndOpeningItShowsTheSameProgram()
	{
		Open(Fresh("save.linkboy"));
		DragBlock(2, null, 500, 200);
		Click(P.GHead.VarButton.X + 10, P.GHead.VarButton.Y + 10);
		Click(60, 140);
		Mouse("Move", 700, 150);
		Click(700, 150);
		Click(60, 200);
		Mouse("Move", 700, 300);
		Click(700, 300);
		Assert.NotNull(Find<GNote>(null));
		Assert.NotNull(Find<GVar>(null));

		string path = Dir + "saved.linkboy";
		G.ccode.PathAndName = path;
		Menu("文件", "保存");
		string saved = File.ReadAllText(path);
		// Only the first MLength entries are modules in use; type, name and position must match
		// after reopening.
		string[] names = P.myModuleList.ModuleList.Take(P.myModuleList.MLength).Select(m => m.GetType().Name + " " + m.Name + " " + m.SX + "," + m.SY).ToArray();

		W.OpenFile(path);
		Assert.Equal(names, P.myModuleList.ModuleList.Take(P.myModuleList.MLength).Select(m => m.GetType().Name + " " + m.Name + " " + m.SX + "," + m.SY).ToArray());
		Assert.Equal(saved, G.ccode.UserText + GUIcoder.VarToText(P));
	}

	[Fact]
	public void Job6_CompileAndDownloadGeneratesCodeAndHandsTheHexToTheDownloader()
	{
		Open(Fresh("unwired.linkboy"));
		//an unwired port is reported on the canvas and nothing is compiled
		Port pin = Find<HardModule>("按钮").PORTList.First(q => q.Name == "PIN");
		pin.TargetPort = null;
		// A port name with no device behind it, so the download is expected to fail with 下载失败
		// while its request is still recorded.
		n_AVRdude.AVRdude.Port = "/dev/ttyTEST";
		// Counted before, so only this run's requests are compared.
		int sent = n_AvrdudeTool.AvrdudeTool.Sent.Count;
		Menu("运行", "编译并下载");
		Pump(() => !ControlCenter.isBusy() && !P.GHead.isCompile, 60);
		Assert.Contains("[按钮]", GUIcoder.ErrorMessage);
		Assert.Equal(sent, n_AvrdudeTool.AvrdudeTool.Sent.Count);

		Open(Fresh("compile.linkboy"));
		Menu("运行", "编译并下载");
		Pump(() => !ControlCenter.isBusy() && !P.GHead.isCompile, 60);
		string code = ((TextBox)G.CodeViewBox.Controls.Find("textBoxCode", true)[0]).Text;
		Assert.Contains("指示灯", code);
		Assert.False(n_ET.ET.isErrors(), n_ET.ET.Show());
		Assert.Contains(".hex", n_AvrdudeTool.AvrdudeTool.Sent.Last());
		Assert.Contains(Said, s => s.Contains("下载失败"));
	}

	[Fact]
	public void Job7_SimulationRunsTheModulesAndStops()
	{
		Open(Fresh("sim.linkboy"));
		HardModule key = Find<HardModule>("按钮");
		//the button's "pressed" event, from its panel, with the LED's function in it
		MyFileObjectPanel panel = (MyFileObjectPanel)key.VPanel;
		MyButton[] events = (MyButton[])typeof(MyFileObjectPanel).GetField("EventButtonList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
		events[0].MyMouseDown(events[0]);
		EventIns ev = Find<EventIns>(null);
		Assert.NotNull(ev);
		//it appears at the top left corner: pan the view to show it at (400, 300)
		Settle();
		Point e = Screen(ev.SX, ev.SY);
		// Panning from an empty area by the offset. Example: the event at screen (150, 80) drags
		// (1100, 700) to (1350, 920).
		Drag(1100, 700, 1100 + 400 - e.X, 700 + 300 - e.Y);
		MyIns f = DragBlock(18, ev, 0, 0);
		Assert.Same(f, ev.NextIns);
		((FuncIns)f).MyEXP.Set("?void @MFUNC 指示灯 点亮");

		Menu("运行", "仿真");
		// Stops as soon as simulation starts or compiling gives up, so a failure can print what
		// the dialogs said.
		Pump(() => G.SimulateMode || !ControlCenter.isBusy() && !P.GHead.isCompile, 60);
		Assert.True(G.SimulateMode, string.Join("|", Said));
		try {
			//the LED lights when the simulated button is pressed with the mouse
			HardModule led = Find<HardModule>("指示灯");
			Assert.Equal(0, led.DataList[0]);
			n_SimulateObj.SimulateObj s = key.SimList[0];
			// One pixel inside the button's simulated area.
			Point k = Screen(key.MidX + (int)s.X + 1, key.MidY + (int)s.Y + 1);
			Mouse("Down", k.X, k.Y);
			Pump(() => led.DataList[0] == 1, 10);
			Assert.Equal(1, led.DataList[0]);
			Mouse("Up", k.X, k.Y);
		}
		finally {
			// The same item toggles simulation off, and it runs even when an assert fails, so
			// later tests do not start in simulate mode.
			Menu("运行", "仿真");
		}
		Assert.False(G.SimulateMode);
	}

	// the head bar's 仿真 button reads 停止仿真 while simulating, and 仿真 again once stopped
	[Fact]
	public void Job7_TheHeadBarsSimulateButtonReadsStopWhileSimulating()
	{
		Open(Fresh("simhead.linkboy"));
		string before = SimButtonPixels();
		Menu("运行", "仿真");
		Pump(() => G.SimulateMode || !ControlCenter.isBusy() && !P.GHead.isCompile, 60);
		Assert.True(G.SimulateMode, string.Join("|", Said));
		string running = SimButtonPixels();
		Menu("运行", "仿真");
		Assert.NotEqual(before, running);
		Assert.Equal(before, SimButtonPixels());
	}

	// the inside of the simulate button as the head bar draws it
	static string SimButtonPixels()
	{
		n_Head_MtButton.C_MyButton b = P.GHead.SimButton;
		using (Bitmap m = new Bitmap(P.Width, n_Head.Head.HeadHeight)) {
			using (Graphics g = Graphics.FromImage(m)) P.GHead.Draw(g, P.Width);
			var s = new System.Text.StringBuilder();
			for (int y = b.Y + 1; y < b.Y + b.Height; y++)
				for (int x = b.X + 1; x < b.X + b.Width; x++) s.Append(m.GetPixel(x, y).ToArgb() & 0xffffff).Append(',');
			return s.ToString();
		}
	}

	[Fact]
	public void Job8_MusicBitmapAndFontVariablesOpenTheirEditorsAndKeepTheEdit()
	{
		Open(null);
		Menu("文件", "新建");
		//the variable palette's music, picture and font entries
		GVar[] vars = new GVar[3];
		int[] ys = { 400, 530, 620 };
		for (int i = 0; i < 3; i++) {
			if (!P.GHead.myVarListPanel.ShowLogicPanel) Click(P.GHead.VarButton.X + 10, P.GHead.VarButton.Y + 10);
			Click(90, ys[i]);
			Mouse("Move", 500, 200 + i * 150);
			Click(500, 200 + i * 150);
			// The variable just placed is the last one in the list.
			vars[i] = (GVar)P.myModuleList.ModuleList[P.myModuleList.MLength - 1];
		}
		Assert.Equal(new[] { "music", "bitmap", "font" }, vars.Select(v => v.VarType));

		//each editor: change something, then OK
		Answers.Enqueue(f => { f.GetType().GetField("isOK", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).SetValue(f, true); f.Visible = false; });
		VarPanel mp = (VarPanel)vars[0].VPanel;
		mp.EditButton.MyMouseDown(mp.EditButton);
		Assert.NotNull(vars[0].Value);

		Answers.Enqueue(f => { ((NumericUpDown)f.Controls.Find("numericWidth", true)[0]).Value = 8; ((Button)f.AcceptButton).PerformClick(); });
		VarBitmapPanel bp = (VarBitmapPanel)vars[1].VPanel;
		bp.EditButton.MyMouseDown(bp.EditButton);
		Assert.Equal(8, vars[1].BitmapWidth);

		Answers.Enqueue(f => ((Button)f.AcceptButton).PerformClick());
		VarBitmapPanel fp = (VarBitmapPanel)vars[2].VPanel;
		fp.EditButton.MyMouseDown(fp.EditButton);
		Assert.NotNull(vars[2].myImage);
	}

	[Fact]
	public void Job9_ActivationOpensAndRefusesACodeItCannotVerify()
	{
		Open(null);
		Menu("工具", "激活");
		Pump(() => G.PassBox.Visible, 5);
		Assert.True(G.PassBox.Visible);
		Assert.False(G.PassBox.isOk());
		Control code = G.PassBox.Controls.Find("textBoxYanZheng", true)[0];
		code.Text = "123456789";
		// Cleared so that only the verify dialog's text can match.
		Said.Clear();
		((Button)G.PassBox.Controls.Find("button1", true)[0]).PerformClick();
		Assert.Contains(Said, s => s.Contains("验证失败"));
		Assert.False(G.PassBox.isOk());
		G.PassBox.Visible = false;
	}

	[Fact]
	public void Job10_ThePythonPartCompilesIntoTheCodeView()
	{
		Open(Fresh("python.linkboy"));
		G.ccode.UserText = "a = 1\n";
		string code = GUIcoder.GetUserProgram();
		Assert.False(string.IsNullOrEmpty(code));
		// The code view shows the code with CRLF line ends.
		Assert.Equal(code.Replace("\r", "").Replace("\n", "\r\n"), G.CodeViewBox.Controls.Find("textBoxCode", true)[0].Text);
	}
}
