/*
 * Starts the GUI. Main runs Start and the form inside a try, so any exception is shown in a
 * message box. Start initialises OS, settings and shared state before the form exists, because the
 * form's colour and language come from SystemData. MainForm builds menus wired to ControlCenter
 * and the G forms and registers its own callbacks with them. It then opens the file on a fresh
 * ImagePanel canvas; closing saves changed settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_CCode;
using n_ControlCenter;
using n_GUIcoder;
using n_GUIset;
using n_ImagePanel;
using n_Language;
using n_MainSystemData;
using n_MyFileObject;
using n_MyObject;
using n_OS;
using n_StartFile;

namespace n_MainForm
{
	/// <summary>
	/// 图形界面程序入口
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			try {
				Application.Run(Start(args));
			}
			catch (Exception e) {
				MessageBox.Show(e.ToString());
			}
		}

		//初始化系统并创建主窗体; args 为空时打开起始文件
		public static MainForm Start(string[] args)
		{
			string file = null;
			if (args != null && args.Length > 0) {
				// Arguments are rejoined with spaces, so a path split at spaces comes back whole,
				// e.g. {"my", "file"} becomes "my file".
				file = string.Join(" ", args).Trim(' ');
			}
			// OS.Init comes before SystemData.Load because SystemData.FilePath is built from
			// OS.SystemRoot.
			OS.Init();
			SystemData.Load();
			UserData.Load();
			n_SG.SG.Init();
			// Dark mode uses grey 50,50,50 as the canvas background.
			GUIset.GUIbackColor = SystemData.isBlack ? Color.FromArgb(50, 50, 50) : Color.White;
			Language.isChinese = SystemData.ModuleLanguage == "chinese";
			G.Init();
			// With no arguments the start file is opened.
			return new MainForm(file != null ? file : StartFile.SFile);
		}
	}

	/// <summary>
	/// 主窗体: 菜单 + 画布 (G.CGPanel), 当前文件为 G.ccode
	/// </summary>
	public class MainForm : Form
	{
		public MainForm(string file)
		{
			this.Text = "linkboy " + G.VersionShow;
			this.ClientSize = new Size(1200, 800);
			this.StartPosition = FormStartPosition.CenterScreen;

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem m = AddMenu(menu, "文件");
			// A new document is made by reopening the start file.
			AddItem(m, "新建", (s, e) => OpenFile(StartFile.SFile));
			AddItem(m, "打开...", (s, e) => Open());
			// The title is refreshed only when Save reports success.
			AddItem(m, "保存", (s, e) => { if (G.ccode.Save()) ShowTitle(); });
			m = AddMenu(menu, "运行");
			AddItem(m, "编译并下载", (s, e) => ControlCenter.Auto(true, true));
			AddItem(m, "仿真", (s, e) => ControlCenter.Simulate());
			AddItem(m, "调试", (s, e) => ControlCenter.Debug(true, true));
			m = AddMenu(menu, "工具");
			AddItem(m, "模块示例", (s, e) => ShowExample());
			AddItem(m, "生成的代码", (s, e) => G.CodeViewBox.Visible = true);
			AddItem(m, "截图", (s, e) => G.ScreenBox.Run());
			AddItem(m, "激活", (s, e) => G.PassBox.Run());
			m = AddMenu(menu, "设置");
			AddItem(m, "用户设置", (s, e) => G.USetBox.Run());
			this.Controls.Add(menu);
			this.MainMenuStrip = menu;

			A.isGForm = true;
			ControlCenter.Init();
			// These ControlCenter delegates point at the methods below, which mark the canvas head
			// during compile and download and show the generated code afterwards.
			ControlCenter.D_StartCompile = StartCompile;
			ControlCenter.DealEnd = EndCompile;
			ControlCenter.deleUseSerialPort = StartDownload;
			n_Compiler.Compiler.FileLoadInit();
			n_PyCompiler.Compiler.FileLoadInit();
			G.MyRefresh = CanvasRefresh;

			OpenFile(file);
			this.FormClosing += MainFormClosing;
		}

		static ToolStripMenuItem AddMenu(MenuStrip menu, string text)
		{
			ToolStripMenuItem m = new ToolStripMenuItem(text);
			menu.Items.Add(m);
			return m;
		}

		static void AddItem(ToolStripMenuItem m, string text, EventHandler click)
		{
			m.DropDownItems.Add(text, null, click);
		}

		//在新画布上打开文件
		public void OpenFile(string file)
		{
			// Any running simulation is stopped before its canvas is replaced.
			if (G.SimulateMode) {
				ControlCenter.StopSim();
			}
			ImagePanel p = new ImagePanel();
			p.Dock = DockStyle.Fill;
			// The old canvas is removed and disposed; on the first call G.CGPanel is still null.
			if (G.CGPanel != null) {
				this.Controls.Remove(G.CGPanel);
				G.CGPanel.Dispose();
			}
			G.CGPanel = p;
			this.Controls.Add(p);
			// BringToFront makes the Fill canvas dock last, so it takes only the space the menu
			// strip leaves.
			p.BringToFront();
			G.ccode = new CCode(file);
			// A null GUIText leaves the new canvas empty.
			if (G.ccode.GUIText != null) {
				GUIcoder.TextToVar(p, p.myModuleList, p.myMidPortList, G.ccode.GUIText);
			}
			ShowTitle();
			p.Focus();
		}

		void Open()
		{
			OpenFileDialog f = new OpenFileDialog();
			f.Filter = "linkboy文件|*." + OS.LinkboyFile;
			if (f.ShowDialog() == DialogResult.OK) {
				OpenFile(f.FileName);
			}
		}

		void ShowTitle()
		{
			this.Text = "linkboy " + G.VersionShow + " - " + (G.ccode.isStartFile ? "新文件" : G.ccode.PathAndName);
		}

		//选中的模块的示例, 没有选中时为第一个模块的示例
		void ShowExample()
		{
			// The first MyFileObject is kept until a selected one turns up; e.g. with unselected A
			// then selected B it shows B, and with nothing selected it shows A.
			MyFileObject first = null;
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				MyFileObject f = mo as MyFileObject;
				if (f != null && (first == null || f.isSelect)) {
					first = f;
					if (f.isSelect) break;
				}
			}
			if (first == null) {
				G.FlashBox.Run("请先在画布上添加一个模块");
				return;
			}
			G.ExampleBox.Run(first);
		}

		void CanvasRefresh()
		{
			G.CGPanel.MyRefresh();
		}

		//控制中心: 开始编译
		void StartCompile(bool ShowForm)
		{
			G.CGPanel.GHead.isCompile = true;
			G.CGPanel.Invalidate();
		}

		//控制中心: 开始下载
		void StartDownload()
		{
			G.CGPanel.GHead.isDownLoad = true;
			// Refresh paints at once, unlike the Invalidate used when compiling starts.
			G.CGPanel.Refresh();
		}

		//控制中心: 编译结束, 显示编译的代码
		void EndCompile()
		{
			G.CodeViewBox.SetSysText(n_Compiler.Compiler.SimTempSource);
			ShowTitle();
		}

		void MainFormClosing(object sender, FormClosingEventArgs e)
		{
			// Settings are written only if their isChanged flag is set.
			G.Close();
			ControlCenter.Close();
			if (SystemData.isChanged) SystemData.Save();
			if (UserData.isChanged) UserData.Save();
		}
	}
}
