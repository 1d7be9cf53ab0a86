using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using c_MyObjectSet;
using n_Debug;
using n_EventIns;
using n_EventLink;
using n_FuncIns;
using n_GNote;
using n_GUICommon;
using n_GUIset;
using n_HardModule;
using n_ImagePanel;
using n_Language;
using n_OS;
using n_RA;
using n_ValueSet;
using Xunit;

// the tests of this program share static state (G.CGPanel, OS, GUIset)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The canvas of the graphical IDE: dragging, the recycle bin, renaming, event links, resources, helpers.
public class CanvasTests
{
	/// <summary>
	/// The Init calls fill shared static state, so they run once for all tests in the process.
	/// </summary>
	static bool Inited;

	// a fresh canvas set up as the program's start sets it up
	static ImagePanel NewCanvas()
	{
		if (!Inited)
		{
			TestHost.ProgramBase();
			OS.Init();
			GUIset.Init();
			n_EXP.EXP.Init();
			typeof(ImagePanel).Assembly.GetType("n_Shape.Shape").GetMethod("Init").Invoke(null, null);
			n_SG.SG.Init();
			ImagePanel.Init();
			Inited = true;
		}
		ImagePanel p = new ImagePanel();
		p.Size = new Size(800, 600);
		// Reset for every canvas, since an earlier test may have left other values in these
		// statics.
		ImagePanel.AScale = 1024;	// the zoom and the theme are shared by every canvas
		n_MainSystemData.SystemData.isBlack = false;
		G.CGPanel = p;
		G.SimulateMode = false;
		Warning.ErrorMessage = null;
		return p;
	}

	/// <summary>
	/// Calls the protected OnMouseDown/Move/Up handlers directly with a left-button event, so no
	/// window or real input is needed.
	/// </summary>
	static void Mouse(ImagePanel p, string ev, int x, int y)
	{
		typeof(Control).GetMethod("OnMouse" + ev, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(p, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
	}

	static void Key(ImagePanel p, char c)
	{
		typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(p, new object[] { new KeyPressEventArgs(c) });
	}

	static FuncIns NewIns(ImagePanel p, int x, int y)
	{
		FuncIns f = new FuncIns();
		f.SetUserValue(GUICommon.SearchName(p), null, Language.ModuleFunc, x, y, 0);
		p.myModuleList.Add(f);
		return f;
	}

	static HardModule NewModule(string name, params string[] res)
	{
		// Skips HardModule's constructor. Only the fields set below are filled, and all others
		// keep their defaults.
		HardModule m = (HardModule)FormatterServices.GetUninitializedObject(typeof(HardModule));
		m.Name = name;
		m.Visible = true;
		m.GroupVisible = true;
		m.ResourceList = res;
		m.ImageName = "";
		m.MacroFilePath = "";
		return m;
	}

	[Fact]
	public void DraggingANotePanningAndDroppingABlockOnTheRecycler()
	{
		ImagePanel p = NewCanvas();
		GNote n = new GNote();
		n.SetUserValue("描述", null, "注释", 400, 300, 100);
		p.myModuleList.Add(n);

		//drag the note by (30, 20)
		Mouse(p, "Down", 410, 305);
		Mouse(p, "Move", 425, 315);
		Mouse(p, "Move", 440, 325);
		Mouse(p, "Up", 440, 325);
		// The press-to-release delta of (30, 20) moves the note from (400, 300) to (430, 320).
		Assert.Equal(430, n.SX);
		Assert.Equal(320, n.SY);

		//dragging the empty canvas moves the view, not the objects
		Mouse(p, "Down", 700, 200);
		Mouse(p, "Move", 650, 150);
		Mouse(p, "Up", 650, 150);
		// A drag from (700,200) to (650,150) shifts the view by (-50,-50).
		Assert.Equal(-50, p.StartX);
		Assert.Equal(-50, p.StartY);
		Assert.Equal(430, n.SX);

		//a statement dragged out of its chain onto the recycle bin is deleted, the rest stays
		FuncIns a = NewIns(p, 300, 200);
		FuncIns b = NewIns(p, 300, 240);
		a.NextIns = b;
		b.PreIns = a;
		// Blocks sit at canvas positions, so the press point adds the view offset left by the pan.
		int sx = 305 + p.StartX, sy = 205 + p.StartY;
		Mouse(p, "Down", sx, sy);
		int bx = p.myRecycler.X + 30, by = p.myRecycler.Y + 30;
		// Six even steps from the block to 30 px inside the bin. The last step lands exactly on
		// (bx, by).
		for (int i = 1; i <= 6; i++)
			Mouse(p, "Move", sx + (bx - sx) * i / 6, sy + (by - sy) * i / 6);
		Mouse(p, "Up", bx, by);
		Assert.DoesNotContain(a, p.myModuleList.ModuleList);
		Assert.Contains(b, p.myModuleList.ModuleList);
		Assert.Null(b.PreIns);
		Assert.Contains(n, p.myModuleList.ModuleList);
	}

	[Fact]
	public void AWarningIsDrawnBesideItsBlock()
	{
		ImagePanel p = NewCanvas();
		FuncIns a = NewIns(p, 200, 200);
		p.AddMesPanel("此处有错误", 3, a);
		Bitmap bmp = new Bitmap(p.Width, p.Height);
		p.DrawToBitmap(bmp, new Rectangle(0, 0, p.Width, p.Height));
		//the balloon (warning level 3 colour) starts 20 px right of the block; above its text, 30 px in
		Color c = bmp.GetPixel(a.SX + a.Width + 50, a.MidY - 12);
		Assert.Equal(Color.FromArgb(236, 192, 189).ToArgb(), c.ToArgb());
	}

	[Fact]
	public void RenamingAVariableInItsPopupRenamesItsUses()
	{
		ImagePanel p = NewCanvas();
		n_GVar.GVar v = new n_GVar.GVar();
		v.SetUserValue("N1", null, "int32", "", "0", false, 400, 300);
		p.myModuleList.Add(v);
		FuncIns f = NewIns(p, 100, 100);
		f.MyEXP.Set("?void @FLOW 返回 ( ?int32 @VAR N1 )");

		//a click on the variable opens its popup, a click on the name box takes the keyboard
		Mouse(p, "Move", 410, 310);
		Mouse(p, "Down", 410, 310);
		Mouse(p, "Up", 410, 310);
		Assert.True(v.isHighLight);
		// The name box position is read only after the popup has opened.
		int nx = (int)v.VPanel.X + 10, ny = (int)v.VPanel.Y + 10;
		Mouse(p, "Down", nx, ny);
		Mouse(p, "Up", nx, ny);
		Key(p, 'K');

		Assert.Equal("K", v.Name);
		Assert.Equal("?void @FLOW 返回 ( ?int32 @VAR K )", f.MyEXP.Get());

		// Enter after a new click into the name box (which selects it all) keeps the name
		nx = (int)v.VPanel.X + 10; ny = (int)v.VPanel.Y + 10;
		Mouse(p, "Down", nx, ny);
		Mouse(p, "Up", nx, ny);
		Key(p, '\r');
		Assert.Equal("K", ((n_VarPanel.VarPanel)v.VPanel).NameTextBox.Text);
	}

	[Fact]
	public void EventBlocksFollowTheirModuleLinkAndRename()
	{
		ImagePanel p = NewCanvas();
		HardModule key = NewModule("key1");
		p.myModuleList.Add(key);
		EventIns e = new EventIns();
		// The event entry is the module name, an underscore and the event name. Renaming the
		// module and linking again rewrites it.
		e.SetUserValue("I1", null, "key1_按下", 100, 100, 0, true);
		p.myModuleList.Add(e);

		p.EL.Add(new ELNote("key1", "按下", "key1_按下"));
		p.EL.Link(p.myModuleList);
		Assert.Same(key, e.owner);

		key.Name = "key2";
		p.RenameModule("key1", "key2");
		p.EL.Link(p.myModuleList);
		Assert.Equal("key2_按下", e.EventEntry);
		Assert.Same(key, e.owner);

		//a deleted link leaves the event block without a module
		p.EL.Delete("key2", "按下");
		p.EL.Link(p.myModuleList);
		Assert.Null(e.owner);
	}

	[Fact]
	public void ModulesSharingAResourceAreReported()
	{
		ImagePanel p = NewCanvas();
		p.myModuleList.Add(NewModule("m1", "TIMER1"));
		p.myModuleList.Add(NewModule("m2", "TIMER2", "EA"));
		p.RefreshResourceError();
		Assert.Null(Warning.ErrorMessage);

		// Only a second TIMER1 clashes. The message names the newer module first.
		p.myModuleList.Add(NewModule("m3", "TIMER1"));
		p.RefreshResourceError();
		Assert.Contains("[m3] 和 [m1]", Warning.ErrorMessage);
	}
}
