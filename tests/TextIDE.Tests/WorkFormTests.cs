/*
 * Starts the text editor on its own STA thread as its entry point does, then tests it the way a
 * user would. The IDE fixture starts the message loop once for every test in the class and closes
 * it at the end. Tests reach the forms only by marshalling work to that thread through Invoke.
 * Each file is written to a fresh temporary folder and opened as a tab. Typing, keys, clicks and
 * commands then go through the editor's own methods or window procedure, asynchronous work is
 * awaited by polling, and message boxes are answered by finding their form and clicking a button.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App;
using n_FileTabPage;
using n_ErrorListBox;
using n_ControlCenter;
using n_ISPcommon;
using Xunit;

// 文本编辑器像 Main 那样启动 (isGForm=false, TInit, Init, Application.Run 在自己的线程上), 测试像用户那样使用它的命令
public class IDE : IDisposable
{
	/// <summary>
	/// This thread owns the main form and every control on it, so all access from the tests must be
	/// marshalled to it.
	/// </summary>
	Thread ui;

	public IDE()
	{
		TestHost.ProgramBase();
		// The event is set from MainForm.Load, so the constructor returns only after the form
		// exists and Invoke can reach it.
		ManualResetEvent ready = new ManualResetEvent(false);
		ui = new Thread(() => {
			//界面线程上的异常记下来, 消息循环继续, 以免后面的测试都失败
			Application.ThreadException += (s, e) => Console.WriteLine("UI: " + e.Exception.Message);
			AppContext.isGForm = false;
			AppContext.TInit(new string[0]);
			G.FlashBox.isShowMes = false;	//提示框不弹出, 以免等待点击
			Program.Init(null);
			Program.MainForm.Load += delegate { ready.Set(); };
			Application.Run(Program.MainForm);
			AppContext.Close();
		});
		// WinForms requires a single-threaded apartment thread for its message loop.
		ui.SetApartmentState(ApartmentState.STA);
		ui.Start();
		ready.WaitOne();
	}

	public void Dispose()
	{
		// As the last test shows for CloseFile, a changed file asks before closing. Clearing every
		// tab's change flag keeps Close from stopping at a question that no one would answer.
		Program.MainForm.Invoke((Action)delegate {
			foreach (FileTabPage t in Program.MainForm.FileTab.TabPages)
				if (t.ctext != null) t.ctext.isChanged = false;
			Program.MainForm.Close();
		});
		// Returns once Application.Run has ended and AppContext.Close has run.
		ui.Join();
	}
}

public class WorkFormTests : IClassFixture<IDE>
{
	const string Loop =
		"#setcpu VM\n" +
		"#include <common\\math.txt>\n" +
		"uint8 count;\n" +
		"void main()\n" +
		"{\n" +
		"\tcount = math.max( 1, 2 );\n" +
		"\twhile( count < 10 ) {\n" +
		"\t\tcount += 0;\n" +
		"\t}\n" +
		"}\n";

	static T UI<T>(Func<T> f)
	{
		// Invoke runs f on the UI thread, waits for it, and returns its result. An exception
		// thrown in f surfaces here on the test thread.
		return (T)Program.MainForm.Invoke(f);
	}
	static void UI(Action a)
	{
		Program.MainForm.Invoke(a);
	}

	//等待条件成立 (编译线程和定时器在界面线程上继续运行)
	static void Wait(Func<bool> ok)
	{
		// Checks the condition on the UI thread up to 300 times, 50 ms apart (about 15 s), then
		// asserts it one last time.
		for (int i = 0; i < 300 && !UI(ok); i++)
			Thread.Sleep(50);
		Assert.True(UI(ok));
	}

	static string Open(string name, string text)
	{
		// A new folder for every open lets tests reuse names such as m.c without touching each
		// other's files or outputs.
		string dir = Path.Combine(Path.GetTempPath(), "textide_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, name);
		File.WriteAllText(path, text);
		// The opened file becomes the selected tab, which Tab and Program.ctext then refer to.
		UI(() => Program.OpenFileAsType(path));
		return path;
	}

	static FileTabPage Tab
	{
		get { return (FileTabPage)Program.MainForm.FileTab.SelectedTab; }
	}

	static void Raise(Control c, string on, EventArgs e)
	{
		// Calls a protected On... method by reflection to raise the event without real input.
		typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
	}

	//按键和点击像 Mono 从 X 收到的那样经过文本框的窗口过程
	static void Send(Control c, int msg, int w, int l)
	{
		// For mouse messages, lParam packs y in the high 16 bits and x in the low 16 bits.
		typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { Message.Create(c.Handle, msg, (IntPtr)w, (IntPtr)l) });
	}

	//在界面线程上执行一个会弹出消息框的操作, 等消息框出现后点击它的按键 (Mono 的消息框是一个窗体)
	static void Answer(Action act, string caption, string button)
	{
		bool done = false;
		// BeginInvoke leaves this thread free to poll while the UI thread shows the modal box.
		// Invoke would block here until the box closed.
		Program.MainForm.BeginInvoke((Action)delegate { act(); done = true; });
		Form ask = null;
		// Polls for up to 100 × 50 ms (about 5 s) for a MessageBoxForm with the given caption.
		for (int i = 0; i < 100 && ask == null; i++) {
			Thread.Sleep(50);
			ask = UI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Text == caption));
		}
		Assert.NotNull(ask);
		UI(() => ask.Controls.OfType<Button>().First(b => b.Text == button).PerformClick());
		// The act only finishes after the box is closed, so this waits for the flag it sets.
		Wait(() => done);
	}

	[Fact]
	public void OpensCAndPythonFilesInTabs()
	{
		string c = Open("a.c", Loop);
		string py = Open("b.py", "x = 1\n");
		UI(() => {
			Assert.Equal(py, G.ccode.PathAndName);
			Assert.Equal("x = 1\n", Program.ctext.Text);
			Program.OpenFileAsType(c);
			Assert.Equal(c, G.ccode.PathAndName);
			Assert.Equal(Loop, Program.ctext.Text);
			Assert.Equal("", ((FileTabPage)Program.MainForm.FileTab.TabPages[Program.MainForm.FileTab.TabCount - 1]).Text);
		});
	}

	[Fact]
	public void TypingIsUndoneAndRedone()
	{
		Open("e.c", Loop);
		UI(() => {
			var t = Program.ctext;
			t.Select(t.Text.IndexOf("count;"), 0);
			t.SelectedText = "my";
			Assert.Contains("uint8 mycount;", t.Text);
			// An unsaved change shows in the tab title as "*" followed by six spaces.
			Assert.EndsWith("*      ", Tab.Text);
			t.Undone();
			Assert.Equal(Loop, t.Text);
			t.Redone();
			Assert.Contains("uint8 mycount;", t.Text);
		});
	}

	[Fact]
	public void EnterAddsOneLineWithTheIndentationAndOneUndoRemovesIt()
	{
		Open("p.c", Loop);
		UI(() => {
			var t = Program.ctext;
			// end is the newline that ends the math.max line. Enter there should insert "\n" plus
			// that line's tab, and a single Undone should remove both.
			int end = Loop.IndexOf("\n\twhile");
			t.Select(end, 0);
			// A real key press arrives as WM_KEYDOWN followed by WM_CHAR, so both are sent.
			Send(t, 0x100, (int)Keys.Enter, 0);	//WM_KEYDOWN
			Send(t, 0x102, '\r', 0);	//WM_CHAR
			Assert.Equal(Loop.Insert(end, "\n\t"), t.Text);
			t.Undone();
			Assert.Equal(Loop, t.Text);
		});
	}

	[Fact]
	public void AClickBelowTheLastLinePutsTheCaretThere()
	{
		Open("q.c", Loop);
		UI(() => {
			var t = Program.ctext;
			var at = t.GetPositionFromCharIndex(t.Text.Length);
			// Forty pixels below the end of the text, beyond the last line. The caret should land
			// at the text's end.
			Send(t, 0x201, 1, (at.Y + 40) << 16 | (at.X + 5));	//WM_LBUTTONDOWN
			Send(t, 0x202, 0, (at.Y + 40) << 16 | (at.X + 5));	//WM_LBUTTONUP
			Assert.Equal(t.Text.Length, t.SelectionStart);
		});
	}

	[Fact]
	public void FindSelectsAndReplaceAllChangesEveryOne()
	{
		Open("f.c", Loop);
		UI(() => {
			var f = Program.FindBox;
			f.textBoxFind.Text = "count";
			f.textBoxReplace.Text = "n";
			Program.ctext.Select(0, 0);
			Assert.True(f.FindNext());
			Assert.Equal(Loop.IndexOf("count"), Program.ctext.SelectionStart);
			// Loop contains "count" four times: the declaration, the assignment, the while
			// condition and the +=.
			Assert.Equal(4, f.ReplaceAll());
			Assert.DoesNotContain("count", Program.ctext.Text);
			f.Hide();
		});
	}

	[Fact]
	public void CommentTogglesAndFormatReindents()
	{
		Open("g.c", "void main()\n{\nx = 1;\n}\n");
		UI(() => {
			var t = Program.ctext;
			t.Select(t.GetFirstCharIndexFromLine(2), 0);
			t.TurnNoteAndCode();
			Assert.Equal("//x = 1;", t.Lines[2]);
			t.TurnNoteAndCode();
			Assert.Equal("x = 1;", t.Lines[2]);
			t.SSelectAll();
			t.FormatCode();
			Assert.Equal("void main()\n{\n\tx = 1;\n}\n", t.Text);
		});
	}

	[Fact]
	public void CheckFillsCompletionAndInfoPopupWithTheCompilersSymbols()
	{
		Open("h.c", Loop);
		UI(() => Program.MainForm.Check());
		// Check runs in the background, so the test waits until ControlCenter is idle before
		// reading the symbols.
		Wait(() => !ControlCenter.isBusy());
		UI(() => {
			var t = Program.ctext;
			// dot is the index of the '.' in "math.max". A '.' key press there fills the private
			// ShortList with math's members, which are read by reflection.
			int dot = t.Text.IndexOf("math.max") + 4;
			t.Select(dot, 0);
			Raise(t, "OnKeyPress", new KeyPressEventArgs('.'));
			ListBox list = (ListBox)typeof(FileTabPage).GetField("ShortList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tab);
			Assert.Contains(list.Items.Cast<object>(), i => i.ToString().Contains("max"));

			// dot + 2 lies inside "max". A left press on it shows the info window titled "math
			// max".
			var at = t.GetPositionFromCharIndex(dot + 2);
			Raise(t, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X + 1, at.Y + 2, 0));
			Assert.True(Program.MainForm.扩展信息窗口.Visible);
			Assert.Equal("math max", Program.MainForm.labelExtendLabel.Text);
		});
	}

	[Fact]
	public void CheckListsTheErrorWithItsLineAndJumpsToIt()
	{
		Open("i.c", "#setcpu VM\nuint8 a;\nvoid main()\n{\n\ta = ;\n}\n");
		UI(() => Program.MainForm.Check());
		// The error list is filled asynchronously, so the test waits for its first item.
		Wait(() => ErrorListBox.List.Items.Count > 0);
		UI(() => {
			Assert.Contains("第5行", ErrorListBox.List.Items[0].ToString());
			Program.ctext.Select(0, 0);
			ErrorListBox.GotoError(0);
			Assert.Equal(4, Program.ctext.GetLineFromCharIndex(Program.ctext.SelectionStart));
		});
	}

	[Fact]
	public void CompileSavesTheEditAndWritesTheVex()
	{
		string path = Open("j.c", Loop);
		UI(() => {
			// Inserting "my" before each of the four uses renames count to mycount. Compile should
			// first save this edit to disk, as the file check below confirms.
			Program.ctext.Select(Program.ctext.Text.IndexOf("count;"), 0);
			Program.ctext.SelectedText = "my";
			Program.ctext.Select(Program.ctext.Text.IndexOf("count ="), 0);
			Program.ctext.SelectedText = "my";
			Program.ctext.Select(Program.ctext.Text.IndexOf("count <"), 0);
			Program.ctext.SelectedText = "my";
			Program.ctext.Select(Program.ctext.Text.IndexOf("count +="), 0);
			Program.ctext.SelectedText = "my";
			Program.MainForm.Compile();
		});
		Assert.False(n_ET.ET.isErrors(), n_ET.ET.isErrors() ? n_ET.ET.Show() : "");
		Assert.Contains("uint8 mycount;", File.ReadAllText(path));
		string vex = Path.ChangeExtension(path, ".vex");
		// The .vex file next to the source holds exactly BCLength bytes of byte code.
		Assert.Equal(n_Decode.Decode.BCLength, new FileInfo(vex).Length);
	}

	[Fact]
	public void CompilingAPythonFileKeepsItsListingAndLeavesNoOldTarget()
	{
		Open("m.c", Loop);
		UI(() => Program.MainForm.Compile());
		// Compiling C leaves a target path; compiling the Python file afterwards must clear it
		// while keeping the listing in CThread.PyList.
		Assert.NotNull(n_TargetFile.TargetFile.GetTargetFilePath());
		Open("m.py", "x = 1\nwhile x < 3:\n    x = x + 1\n");
		UI(() => Program.MainForm.Compile());
		Assert.False(n_PyET.ET.isErrors());
		Assert.Contains("STORE_FAST", n_ControlCenter.n_CThread.CThread.PyList);
		Assert.Null(n_TargetFile.TargetFile.GetTargetFilePath());
	}

	[Fact]
	public void SimulateRunsTheVMAndPressingAgainStops()
	{
		Open("k.c", Loop);
		UI(() => Program.MainForm.Simulate());
		// The first Simulate starts the VM; the second one, after it is running, must stop both
		// the mode and the VM.
		Wait(() => G.SimulateMode && n_Interface.AVM.isRunning);
		UI(() => Program.MainForm.Simulate());
		Assert.False(G.SimulateMode);
		Assert.False(n_Interface.AVM.isRunning);
	}

	[Fact]
	public void DownloadHandsTheHexToTheISPWindow()
	{
		// With MEGA328 the compile writes a .hex file. Both texts are compared as bytes, so
		// differences in line layout do not matter.
		string path = Open("l.c", Loop.Replace("#setcpu VM", "#setcpu MEGA328"));
		UI(() => {
			Program.MainForm.Compile();
			Program.MainForm.DownLoad();
			Assert.True(Program.ISPBox.Visible);
			Assert.Equal(ISPcommon.HexToBytes(File.ReadAllText(Path.ChangeExtension(path, ".hex"))), ISPcommon.HexToBytes(Program.ISPBox.GetHexText()));
		});
		//下载键把HEX交给USBasp下载线 (avrdude 替身); 这里没有 avrdude, 下载失败并提示
		Button down = UI(() => Program.ISPBox.Controls[Program.ISPBox.Controls.Count - 1].Controls.OfType<Button>().First(b => b.Text == "下载"));
		Answer(() => down.PerformClick(), "", "OK");
		// AvrdudeTool.Sent records the commands handed over, and the last one must select the
		// usbasp programmer.
		Assert.Contains("-c usbasp", n_AvrdudeTool.AvrdudeTool.Sent.Last());
		UI(() => Program.ISPBox.Hide());
	}

	[Fact]
	public void SaveAndReopenKeepTheText()
	{
		string path = Open("m.c", Loop);
		UI(() => {
			Program.ctext.Select(0, 0);
			Program.ctext.SelectedText = "//top\n";
			Assert.True(Program.MainForm.SaveFile());
			Assert.DoesNotContain("*", Tab.Text);
			Program.MainForm.CloseFile();
			Program.OpenFileAsType(path);
			Assert.Equal("//top\n" + Loop, Program.ctext.Text);
		});
		Assert.Equal("//top\n" + Loop, File.ReadAllText(path));
	}

	[Fact]
	public void ClosingAChangedFileAsksFirstAndCancelKeepsIt()
	{
		string path = Open("n.c", Loop);
		UI(() => Program.ctext.SelectedText = "x");
		// Cancel keeps the file open and still marked as changed. The flag is then reset so that
		// later closes do not ask.
		Answer(() => Program.MainForm.CloseFile(), "关闭前文件保存", "Cancel");
		UI(() => {
			Assert.Equal(path, G.ccode.PathAndName);
			Assert.True(Program.ctext.isChanged);
			Program.ctext.isChanged = false;
		});
	}
}
