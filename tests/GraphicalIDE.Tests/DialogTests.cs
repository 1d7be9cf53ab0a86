/*
 * Tests each dialog through its own Run while a callback set up by Drive fills in controls and
 * presses OK or Cancel once the form shows. Every test gets a fresh DialogTests instance, so the
 * constructor rebuilds the canvas state first. Some tests read or write shared statics (G.CGPanel,
 * SystemData) and put back what they change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_GVar;
using n_ImagePanel;
using n_MainSystemData;
using n_SG_MySprite;
using Xunit;

// The dialogs of the graphical IDE: what their Run returns for what the user sets.
public class DialogTests
{
	public DialogTests()
	{
		// The expression-editor test adds its variable to G.CGPanel, so that canvas must be set up
		// before any test body runs.
		DocumentTests.NewCanvas();
	}

	// shows the dialog through its Run, sets its controls once shown, then presses OK (or Cancel)
	static T Drive<T>(Form f, Action<Func<string, Control>> set, Func<T> run, bool ok = true)
	{
		// The handler must be able to remove itself, so it is declared before it is assigned.
		EventHandler shown = null;
		shown = (s, e) => {
			// VisibleChanged also fires when the dialog hides after OK, so only the showing is
			// handled.
			if (!f.Visible) return;
			f.VisibleChanged -= shown;
			// BeginInvoke posts the edits to run inside Run's message loop once the form is up;
			// calling them here would run them before the dialog finishes showing.
			f.BeginInvoke((Action)(() => {
				set(name => f.Controls.Find(name, true)[0]);
				((Button)(ok? f.AcceptButton: f.CancelButton)).PerformClick();
			}));
		};
		f.VisibleChanged += shown;
		return run();
	}

	[Fact]
	public void TextFormReturnsEditedLinesOrNullOnCancel()
	{
		var f = new n_TextForm.TextForm();
		// The dialog hands back the edited text with "\r\n" turned into "\n", as the expected
		// "1\n2" shows.
		Assert.Equal("1\n2", Drive(f, c => c("textBoxValue").Text = "1\r\n2", () => f.Run("0")));
		var g = new n_TextForm.TextForm();
		// With ok false the Cancel button is pressed, and Run then returns null even though the
		// text was edited.
		Assert.Null(Drive(g, c => c("textBoxValue").Text = "9", () => g.Run("0"), false));
	}

	[Fact]
	public void UserFunctionFormBuildsSignatureAndEventMark()
	{
		var f = new n_UserFuncEXPForm.UserFuncEXPForm();
		string r = Drive(f, c => {
			((ComboBox)c("comboBoxType")).SelectedItem = "?int32";
			c("textBoxName").Text = "求和";
			c("textBoxArgs").Text = "?int32 a  ?int32 b";
			((CheckBox)c("checkBoxEvent")).Checked = true;
		}, () => f.Run("?void 函数"));
		// The double space in the arguments comes back as single spaces, and the checked event box
		// puts "*" in front of the return type.
		Assert.Equal("*?int32 求和 ?int32 a ?int32 b", r);
	}

	[Fact]
	public void ExpressionEditorOffersCanvasVariablesAndConstants()
	{
		ImagePanel p = G.CGPanel;
		// The constructor is skipped; only Name and VarType are set, which is all the editor's
		// list needs to show "变量 V1".
		GVar v = (GVar)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(GVar));
		v.Name = "V1";
		v.VarType = "int32";
		p.myModuleList.Add(v);
		var f = new n_scommonEXPForm.scommonEXPForm();
		int index;
		string r = Drive(f, c => {
			ListBox l = (ListBox)c("listBoxItem");
			l.SelectedItem = "变量 V1";
		}, () => f.Run(null, out index, "?int32", "@NULL", null, null, null, false));
		Assert.Equal("@VAR V1", r);
		Assert.Null(f.cM);
		// The same form is reused; typing a constant gives an @WORD value in place of a variable.
		Assert.Equal("@WORD 5", Drive(f, c => c("textBoxConst").Text = "5", () => f.Run(null, out index, "?int32", "@NULL", null, null, null, false)));
	}

	[Fact]
	public void SpriteFormWritesValueSetAndHitType()
	{
		MySprite s = new MySprite(0, 0, 10, 10);
		var f = new n_SpriteSetForm.SpriteSetForm();
		string r = Drive(f, c => {
			c("textBoxImage").Text = "a.png|b.png";
			((NumericUpDown)c("numericRolX")).Value = 0.25m;
			c("textBoxBounce").Text = "80";
			((ComboBox)c("comboBoxEage")).SelectedIndex = 1;
		}, () => f.Run(s, "RolY=0.75,FowardAngle=90"));
		// RolY and FowardAngle come from the value passed to Run and are kept, while the edited
		// fields are written around them in a fixed key order.
		Assert.Equal("Image=a.png|b.png,RolX=0.25,RolY=0.75,FowardAngle=90,Bounce=80", r);
		// The edge-hit combo index is also stored on the sprite itself, not only in the returned
		// string.
		Assert.Equal(1, s.DL_EageHitType);
	}

	[Fact]
	public void ProtocolFormChecksBytes()
	{
		var f = new n_protocolEXPForm.protocolEXPForm();
		Assert.Equal("@WORD [1,0x02,255]", Drive(f, c => {
			// Run("[7]") shows the byte list without its brackets; the result keeps 0x02 as it was
			// typed.
			Assert.Equal("7", c("textBoxData").Text);
			c("textBoxData").Text = "1, 0x02,255";
		}, () => f.Run("[7]")));
	}

	[Fact]
	public void KeyboardFormKeepsKeyAndInterval()
	{
		var f = new n_KeyboardForm.KeyboardForm();
		Assert.Equal("A 300", Drive(f, c => ((NumericUpDown)c("numericTick")).Value = 300, () => f.Run("A 200")));
	}

	[Fact]
	public void LatticeFormEncodesEditedPoints()
	{
		var f = new n_LatticeForm.LatticeForm();
		int w = 3, h = 9;
		string v = "";
		bool ok = Drive(f, c => { f.MPanel.PointSet[1][0] = true; f.MPanel.PointSet[2][8] = true; }, () => f.RunBitmap("", ref w, ref h, ref v));
		Assert.True(ok);
		Assert.Equal("V1_RightDown,0,0,3,0,9,0,0,0,0,\n0,1,0,\n0,0,1,", v);
		Assert.Equal(3 * 9 + 1, f.GetBitmap(w, h, v).Width);
	}

	[Fact]
	public void MemoryChoiceDefaultsFirst()
	{
		var f = new n_extendEXPForm.extendEXPForm();
		Assert.Equal("@VAR 默认", Drive(f, c => ((ListBox)c("listBoxItem")).SelectedIndex = 0, () => f.Run("?memory")));
	}

	[Fact]
	public void TimeFormGivesDurationOrClockTime()
	{
		var f = new n_timeEXPForm.timeEXPForm();
		Assert.Equal("@WORD 500", Drive(f, c => ((NumericUpDown)c("numericMs")).Value = 500, () => f.Run(true)));
		Assert.Equal("2019,2,24,13,5,0", Drive(f, c => ((DateTimePicker)c("dateTimePicker1")).Value = new DateTime(2019, 2, 24, 13, 5, 0), () => f.Run(false)));
	}

	[Fact]
	public void SettingsFormWritesSystemData()
	{
		SystemData.CreateHEXFile = false;
		SystemData.isChanged = false;
		var f = new n_USetForm.USetForm();
		Assert.True(Drive(f, c => ((CheckBox)c("checkBoxCreateHEXFile")).Checked = true, () => f.Run()));
		Assert.True(SystemData.CreateHEXFile);
		Assert.True(SystemData.isChanged);
		// CreateHEXFile is static, so it is reset here for the other tests.
		SystemData.CreateHEXFile = false;
	}

	// the note editor: its text box above its buttons (layout from NoteForm.resx), 确定 returns the edited text
	[Fact]
	public void NoteFormReturnsEditedText()
	{
		var f = new n_NoteForm.NoteForm();
		bool apart = false;
		// The handler is written out here instead of using Drive because it also measures the
		// layout before clicking.
		f.VisibleChanged += (s, e) => {
			if (!f.Visible) return;
			f.BeginInvoke((Action)(() => {
				Control t = f.Controls.Find("richTextBox1", true)[0];
				// The rectangles are compared in screen coordinates, since the text box and the
				// button may sit in different parent controls.
				apart = !t.RectangleToScreen(t.ClientRectangle).IntersectsWith(f.button确定.RectangleToScreen(f.button确定.ClientRectangle));
				t.Text = "按下按钮时点亮指示灯";
				f.button确定.PerformClick();
			}));
		};
		Assert.Equal("按下按钮时点亮指示灯", f.Run(null, "请在此输入您的注释信息"));
		Assert.True(apart);
	}

	// the examples of a module (example/example.txt) in the list under the form's button bar (ExampleForm.resx)
	[Fact]
	public void ExampleFormListsTheModulesExamples()
	{
		var f = new n_ExampleForm.ExampleForm();
		f.Run("module/LED/Pack.B");
		f.Visible = false;
		Assert.Equal(new[] { "指示灯和按键.linkboy" }, f.GPanel.ModList);
		Control bar = f.Controls.Find("panel1", false)[0];
		// The example list must start below the button bar and have room to show.
		Assert.True(f.GPanel.Parent.Top >= bar.Bottom && f.GPanel.Height > 0);
	}
}
