using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using n_CCode;
using n_CondiEndIns;
using n_ElseIns;
using n_EventIns;
using n_ExtIns;
using n_FlashForm;
using n_ForeverIns;
using n_FuncIns;
using n_GNote;
using n_GUIcoder;
using n_GUIset;
using n_GVar;
using n_IfElseIns;
using n_ImagePanel;
using n_LatticeForm;
using n_LoopIns;
using n_MainSystemData;
using n_MyIns;
using n_OS;
using n_PassForm;
using n_SimPanel;
using n_UserFunctionIns;
using n_WaitIns;
using n_WhileIns;
using Xunit;

// The open document of the graphical IDE: the canvas saved as config text and read back, the file, settings and licence.
public class DocumentTests
{
	/// <summary>
	/// Set once per test process, so the start-up registrations below run only once and every later
	/// canvas shares them.
	/// </summary>
	static bool Inited;

	// a fresh canvas, with what the program start sets up
	internal static ImagePanel NewCanvas()
	{
		if (!Inited) {
			TestHost.ProgramBase();
			OS.Init();
			GUIset.Init();
			n_EXP.EXP.Init();
			// Reached by name through reflection, so renaming n_Shape.Shape or its Init fails here
			// at run time, not at compile time.
			typeof(ImagePanel).Assembly.GetType("n_Shape.Shape").GetMethod("Init").Invoke(null, null);
			n_SG.SG.Init();
			ImagePanel.Init();
			G.FlashBox = new FlashForm();
			G.LatticeBox = new LatticeForm();
			G.FontBox = new n_FontForm.FontForm();
			Inited = true;
		}
		ImagePanel p = new ImagePanel();
		p.Size = new Size(800, 600);
		// Each new canvas replaces the global one, so code that reads G.CGPanel works on the
		// canvas made last.
		G.CGPanel = p;
		return p;
	}

	static T Add<T>(ImagePanel p, T ins) where T : MyIns
	{
		p.myModuleList.Add(ins);
		return ins;
	}

	/// <summary>
	/// Makes an end block named "E" + y at height y, puts it after last and points it back at
	/// start. The caller stores it as start's InsEnd. Example: End(p, w, w, 180) makes "E180" right
	/// after w.
	/// </summary>
	static CondiEndIns End(ImagePanel p, MyIns start, MyIns last, int y)
	{
		CondiEndIns e = new CondiEndIns();
		e.SetUserValue("E" + y, null, 0, y, 0);
		p.myModuleList.Add(e);
		e.InsStart = start;
		e.PreIns = last;
		last.NextIns = e;
		return e;
	}

	// a canvas with the example's board, LED and key wired together, a note, variables, every kind of block and their links
	static ImagePanel Sample()
	{
		ImagePanel p = NewCanvas();
		GUIcoder.TextToVar(p, p.myModuleList, p.myMidPortList, File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "example/指示灯和按键.linkboy"));
		p.voffset = 3;
		p.OSPath = "system\\os\\os.txt";
		// A line break and inner spaces check that multi-line text survives writing and reading.
		p.UserMes = "第一行\n第 二 行";
		// SimPanel settings are process-wide statics. The round-trip test resets them before
		// reading back, to prove they come from the text.
		SimPanel.BackImgFile = "map.png";
		SimPanel.BackDotNumber = 2;
		SimPanel.myBackColor = Color.FromArgb(10, 20, 30);
		SimPanel.BackCamMidX = 1.5f;

		GNote n = new GNote();
		n.SetUserValue("N1", "组1", "说明\n第 二 行", 10, 20, 150);
		p.myModuleList.Add(n);
		GVar v = new GVar();
		v.SetUserValue("V1", null, "int32", "", "5", true, 30, 40);
		p.myModuleList.Add(v);
		GVar b = new GVar();
		b.SetUserValue("B1", null, "bitmap", "", "", true, 50, 60, 8, 16);
		p.myModuleList.Add(b);

		ForeverIns f = Add(p, new ForeverIns());
		f.SetUserValue("F1", "组1", 100, 100, 0);
		WhileIns w = Add(p, new WhileIns());
		w.SetUserValue("W1", null, "?bool", 100, 140, 0);
		f.NextIns = w; w.PreIns = f;
		// The inner end is made first, because the outer end at 105 is linked after it and so
		// closes outside it.
		w.InsEnd = End(p, w, w, 180);
		f.InsEnd = End(p, f, w.InsEnd, 220);

		EventIns e = Add(p, new EventIns());
		e.SetUserValue("EV1", null, "按键_按下", 300, 100, 0, false);
		FuncIns fu = Add(p, new FuncIns());
		fu.SetUserValue("FU1", null, "?void", 300, 140, 0);
		e.NextIns = fu; fu.PreIns = e;
		e.InsEnd = End(p, e, fu, 260);

		IfElseIns i1 = Add(p, new IfElseIns());
		i1.SetUserValue("IF1", null, "?bool", 500, 100, 0);
		ElseIns el = Add(p, new ElseIns());
		el.SetUserValue("EL1", null, 500, 140, 0);
		i1.ElseIns = el; el.InsStart = i1; i1.NextIns = el; el.PreIns = i1;
		// The if and its else share one end block, and the else sits between the if and that end.
		el.InsEnd = i1.InsEnd = End(p, i1, el, 300);
		IfElseIns i2 = Add(p, new IfElseIns());
		i2.SetUserValue("IF2", null, "?bool", 500, 400, 0);
		i2.InsEnd = End(p, i2, i2, 340);

		LoopIns l = Add(p, new LoopIns());
		l.SetUserValue("L1", null, "?int32", 700, 100, 0);
		l.InsEnd = End(p, l, l, 380);
		ExtIns x = Add(p, new ExtIns());
		x.SetUserValue("X1", null, "?module", 700, 300, 0);
		x.ShunXu = false;
		x.InsEnd = End(p, x, x, 420);
		WaitIns wt = Add(p, new WaitIns());
		wt.SetUserValue("WT1", null, "?bool", 900, 100, 0);
		UserFunctionIns u = Add(p, new UserFunctionIns());
		u.SetUserValue("U1", null, "?void 函数 ?int32 数值", 900, 300, 0, true);
		u.isEvent = true;
		u.InsEnd = End(p, u, u, 460);
		// Non-default flags such as this one and ShunXu, isEvent are read back and checked after
		// the round trip.
		u.InsEnd.CanLinked = false;
		return p;
	}

	[Fact]
	public void CanvasConfigReadsBackAsWritten()
	{
		string text = GUIcoder.VarToText(Sample());
		Assert.Contains("//[IfIns],", text);
		Assert.Contains("//[链接] 指示灯 PIN ->#0 控制器 D13,", text);
		Assert.Contains("//[描述],", text);

		// Reset so that the values asserted after reading can only have come from the saved text.
		SimPanel.BackImgFile = null;
		SimPanel.BackDotNumber = 1;
		ImagePanel p2 = NewCanvas();
		GUIcoder.TextToVar(p2, p2.myModuleList, p2.myMidPortList, text);
		Assert.Equal("第一行\n第 二 行", p2.UserMes);
		Assert.Equal(2, SimPanel.BackDotNumber);
		Assert.False(((ExtIns)p2.myModuleList.GetModuleFromName("X1")).ShunXu);
		Assert.True(((UserFunctionIns)p2.myModuleList.GetModuleFromName("U1")).isEvent);
		// Writing, reading and writing again must give the same text; a field the writer emits but
		// the reader drops fails here.
		Assert.Equal(text, GUIcoder.VarToText(p2));

		// paste a copied block: it gets a new name and is selected
		MyIns w = (MyIns)p2.myModuleList.GetModuleFromName("WT1");
		// A single block's config between the start and end markers, as a copy and paste produces
		// it.
		MyIns pasted = (MyIns)GUIcoder.AddTextToGPanel(p2, "//[配置信息开始],\n" + GUIcoder.SaveConfig(w) + "//[配置信息结束],\n");
		Assert.IsType<WaitIns>(pasted);
		Assert.NotEqual("WT1", pasted.Name);
		Assert.True(pasted.isSelect);
	}

	// a list loop inside another: each loop's end moves on its own list
	[Fact]
	public void NestedListLoopsEachMoveOnTheirOwnList()
	{
		ImagePanel p = NewCanvas();
		EventIns e = Add(p, new EventIns());
		e.SetUserValue("EV1", null, "按键_按下", 100, 100, 0, false);
		ExtIns a = Add(p, new ExtIns());
		a.SetUserValue("X1", null, "?module @VAR 列表A", 100, 140, 0);
		ExtIns b = Add(p, new ExtIns());
		b.SetUserValue("X2", null, "?module @VAR 列表B", 100, 180, 0);
		e.NextIns = a; a.PreIns = e; a.NextIns = b; b.PreIns = a;
		b.InsEnd = End(p, b, b, 220);
		a.InsEnd = End(p, a, b.InsEnd, 260);
		e.InsEnd = End(p, e, a.InsEnd, 300);
		string code = GUIcoder.GetUserCode(false, 0, p.myModuleList);
		// The inner list's advance stays inside the inner loop body, and the outer one follows
		// only after the inner loop closes. The tab depth shows the nesting.
		Assert.Contains("\t\t\t列表B.设置为下一个();\n\t\t}\n\t\t列表A.设置为下一个();\n\t}\n", code);
	}

	[Fact]
	public void MissingModuleFileIsSkippedAndTheRestOpens()
	{
		ImagePanel p = NewCanvas();
		typeof(GUIcoder).Assembly.GetType("n_GUIcoder.VersionSwitch").GetMethod("Init").Invoke(null, null);
		// Cleared so that the assert at 196 sees only a message from this load.
		n_Debug.Warning.ErrorLoadMessage = null;
		string text = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "example/指示灯和按键.linkboy");
		// Points the LED's module at a folder that does not exist and gives it a parameter line,
		// so that line has to be skipped along with the missing module.
		GUIcoder.TextToVar(p, p.myModuleList, p.myMidPortList, text.Replace("module/LED/Pack.B", "module/NONE/Pack.B").Replace("//[名称] 指示灯,\n", "//[名称] 指示灯,\n//[参数] 亮度 = 5,\n"));
		Assert.Null(p.myModuleList.GetModuleFromName("指示灯"));
		Assert.NotNull(p.myModuleList.GetModuleFromName("按钮"));
		Assert.NotNull(n_Debug.Warning.ErrorLoadMessage);
	}

	[Fact]
	public void DocumentOpensSplitAndSavesUserTextWithCanvas()
	{
		ImagePanel p = Sample();
		string path = Path.Combine(Path.GetTempPath(), "guib_doc.linkboy");
		// The user text comes first and the canvas text follows it; CCode splits them at the
		// "//[图形界面]," header.
		File.WriteAllText(path, "print(1)\n" + GUIcoder.VarToText(p));

		CCode c = new CCode(path);
		Assert.Equal("print(1)\n", c.UserText);
		Assert.StartsWith("//[图形界面],", c.GUIText);
		Assert.Equal("guib_doc", c.FileName);
		// FilePath always ends in "/", whatever the temp path ends in.
		Assert.Equal(Path.GetTempPath().TrimEnd('/') + "/", c.FilePath);
		Assert.True(c.ExistPython());
		Assert.False(c.isStartFile);

		// With the user text empty, the saved file holds only the canvas text and no longer counts
		// as having Python.
		c.UserText = "";
		c.isChanged = true;
		G.ccode = c;
		Assert.True(c.Save());
		Assert.False(c.isChanged);
		Assert.False(new CCode(path).ExistPython());
		Assert.Equal(GUIcoder.VarToText(p), File.ReadAllText(path));
		File.Delete(path);
	}

	[Fact]
	public void SettingsSaveAndLoadBack()
	{
		NewCanvas();
		SystemData.isBlack = true;
		SystemData.StartMode = 2;
		SystemData.ModuleLanguage = "english";
		SystemData.FormColor = Color.FromArgb(1, 2, 3);
		SystemData.Save();
		SystemData.isBlack = false;
		SystemData.StartMode = 0;
		SystemData.ModuleLanguage = "chinese";
		SystemData.FormColor = Color.White;
		// Set before Load, so asserting false afterwards proves Load clears it.
		SystemData.isChanged = true;
		SystemData.Load();
		Assert.True(SystemData.isBlack);
		Assert.Equal(2, SystemData.StartMode);
		Assert.Equal("english", SystemData.ModuleLanguage);
		Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), SystemData.FormColor.ToArgb());
		Assert.False(SystemData.isChanged);
		// Deletes the settings file and restores the statics, so other tests start from the
		// defaults.
		File.Delete(SystemData.FilePath());
		SystemData.isBlack = false;
		SystemData.StartMode = 0;
		SystemData.ModuleLanguage = "chinese";
		SystemData.FormColor = Color.White;
	}
}
