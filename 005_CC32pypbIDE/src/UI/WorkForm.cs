/*
 * Builds the editor's main window and connects it to the rest of the program. The menus call the
 * compile, simulate and download commands in ControlCenter, and the file tabs hold one FileTabPage
 * per open file, with a "+" page kept last. The floating info panel is filled by FileTabPage and
 * acted on here. Every build command first goes through BeforeBuild, which saves the current file
 * and sets CThread.DefaultL from its extension; the error list and the compile-message window read
 * that flag later.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using App;
using n_ctext;
using n_OS;
using n_myTabControl;
using n_FileTabPage;
using n_OutputBox;
using n_ErrorListBox;
using n_UnitTreeView;
using n_ArduinoSimPanel;
using n_ControlCenter;
using n_ControlCenter.n_CThread;
using n_TargetFile;

namespace n_WorkForm
{
	//文本编辑器的主窗口: 左侧结构树, 中间文件标签页, 右侧仿真主板, 下方输出信息和错误列表
	public class WorkForm : Form
	{
		public SplitContainer splitContainerMain;	//左: 结构树, 右: 其他
		public SplitContainer splitContainer1;		//上: 编辑区, 下: 信息区
		SplitContainer splitContainerSim;			//左: 文件标签页, 右: 仿真主板
		
		public myTabControl FileTab;
		FileTabPage BlankTab;						//最后的 "+" 标签页
		TabControl MesTab;
		public ArduinoSimPanel SimPanel;
		ToolStripMenuItem SimItem;
		
		//扩展信息窗口 (单词或 #include 的说明, 由 FileTabPage 填写)
		public Panel 扩展信息窗口;
		public Panel 模块信息按键;
		public Label labelExtendLabel;
		public RichTextBox richTextBoxExtend;
		public Button buttonExtendButton;
		/// <summary>
		/// Its Name holds the path to open.
		/// </summary>
		public Label label打开文件;
		/// <summary>
		/// Nine buttons in a 3×3 grid. Each one's Name contains the mark to replace, and its Text
		/// is the replacement.
		/// </summary>
		public Button buttonExtendReplace1,buttonExtendReplace2,buttonExtendReplace3,buttonExtendReplace4,buttonExtendReplace5,
			buttonExtendReplace6,buttonExtendReplace7,buttonExtendReplace8,buttonExtendReplace9;
		
		public WorkForm(string DefaultFilePath)
		{
			this.Text="linkboy 文本编辑器";
			this.ClientSize=new Size(1000,700);
			this.StartPosition=FormStartPosition.CenterScreen;
			
			Program.ControlInit();
			
			FileTab=new myTabControl();
			FileTab.Dock=DockStyle.Fill;
			SimPanel=new ArduinoSimPanel();
			//虚拟机的接口调用驱动仿真板
			n_Interface.Interface.ModuleWrite=SimPanel.ModuleWrite;
			n_Interface.Interface.ModuleRead=SimPanel.ModuleRead;
			
			MesTab=new TabControl();
			MesTab.Dock=DockStyle.Fill;
			// Each box gets MesTab so it can bring its own page forward, as ErrorListBox.ShowError
			// does.
			MesTab.TabPages.Add(OutputBox.Init(MesTab));
			MesTab.TabPages.Add(ErrorListBox.Init(MesTab));
			
			splitContainerSim=NewSplit(Orientation.Vertical,FileTab,SimPanel);
			splitContainer1=NewSplit(Orientation.Horizontal,splitContainerSim,MesTab);
			// Nesting: structure tree | ((file tabs | simulator) above the message tabs). NewSplit
			// docks both children to fill their panels.
			splitContainerMain=NewSplit(Orientation.Vertical,UnitTreeView.UnitTree,splitContainer1);
			
			UnitTreeView.UnitTree.DrawMode=TreeViewDrawMode.OwnerDrawText;
			// Selecting a tree node moves the current editor to that node.
			UnitTreeView.UnitTree.AfterSelect+=delegate { UnitTreeView.GotoSelectedNode(Program.ctext); };
			
			// Must run before the two Controls.Add calls below; moving it after them would put the
			// info panel underneath.
			InitExtend();
			this.Controls.Add(splitContainerMain);
			// Added after the Fill split because WinForms docks later-added controls first, so the
			// top-docked menu takes its strip and the split fills the rest.
			this.Controls.Add(InitMenu());
			
			splitContainerMain.SplitterDistance=180;
			// Distances are in pixels: 180 for the tree and 650 for the file tabs beside the
			// simulator.
			splitContainerSim.SplitterDistance=650;
			
			BlankTab=new FileTabPage(FileTab);
			FileTab.MouseUp+=delegate(object sender,MouseEventArgs e) {
				// A new file is started only when the "+" page is selected and the mouse is
				// released over the last tab's rectangle.
				if(FileTab.SelectedTab==BlankTab && FileTab.GetTabRect(FileTab.TabCount-1).Contains(e.Location))
					NewFile();
			};
			
			//Program.MainForm 在构造之后才设置, 所以在显示时打开文件
			this.Load+=delegate {
				Program.HideMes();
				if(DefaultFilePath!=null)
					Program.OpenFileAsType(DefaultFilePath);
			};
			this.FormClosing+=WorkForm_FormClosing;
		}
		
		SplitContainer NewSplit(Orientation o,Control c1,Control c2)
		{
			SplitContainer s=new SplitContainer();
			s.Orientation=o;
			s.Dock=DockStyle.Fill;
			c1.Dock=DockStyle.Fill;
			c2.Dock=DockStyle.Fill;
			s.Panel1.Controls.Add(c1);
			s.Panel2.Controls.Add(c2);
			return s;
		}
		
		#region 菜单
		
		MenuStrip InitMenu()
		{
			MenuStrip m=new MenuStrip();
			ToolStripMenuItem f=Menu(m,"文件");
			Item(f,"新建",Keys.Control|Keys.N,delegate { NewFile(); });
			Item(f,"打开",Keys.Control|Keys.O,delegate { OpenFile(); });
			Item(f,"保存",Keys.Control|Keys.S,delegate { SaveFile(); });
			Item(f,"关闭",Keys.Control|Keys.W,delegate { CloseFile(); });
			
			ToolStripMenuItem e=Menu(m,"编辑");
			EditItem(e,"撤销",Keys.Control|Keys.Z,delegate { Program.ctext.Undone(); });
			EditItem(e,"重做",Keys.Control|Keys.Y,delegate { Program.ctext.Redone(); });
			EditItem(e,"剪切",Keys.Control|Keys.X,delegate { Program.ctext.CutSelection(); });
			EditItem(e,"复制",Keys.Control|Keys.C,delegate { Program.ctext.SCopy(); });
			EditItem(e,"粘贴",Keys.Control|Keys.V,delegate { Program.ctext.SPaste(); });
			EditItem(e,"全选",Keys.Control|Keys.A,delegate { Program.ctext.SSelectAll(); });
			EditItem(e,"注释/取消注释",Keys.Control|Keys.K,delegate { Program.ctext.TurnNoteAndCode(); });
			EditItem(e,"格式化",Keys.Control|Keys.L,delegate { Program.ctext.FormatCode(); });
			EditItem(e,"查找和替换",Keys.Control|Keys.F,delegate { Program.FindBox.Run(); });
			
			ToolStripMenuItem c=Menu(m,"编译");
			Item(c,"检查",Keys.F7,delegate { Check(); });
			Item(c,"编译",Keys.F6,delegate { Compile(); });
			Item(c,"编译并下载",Keys.F5,delegate { CompileAndDownLoad(); });
			SimItem=Item(c,"仿真",Keys.F8,delegate { Simulate(); });
			Item(c,"下载",Keys.None,delegate { DownLoad(); });
			Item(c,"编译信息",Keys.None,delegate { Program.MesBox.Run(); });
			// The label is set each time the menu opens, from G.SimulateMode, so it reads "停止仿真"
			// while a simulation runs.
			c.DropDownOpening+=delegate { SimItem.Text=G.SimulateMode? "停止仿真": "仿真"; };
			
			ToolStripMenuItem t=Menu(m,"工具");
			Item(t,"ISP下载",Keys.None,delegate { Program.ISPBox.Run(); });
			Item(t,"编辑器设置",Keys.None,delegate { Program.SetTextBox.Run(); });
			Item(t,"编译和下载选项",Keys.None,delegate { Program.ToolBox.Run(); });
			return m;
		}
		
		ToolStripMenuItem Menu(MenuStrip m,string Text)
		{
			ToolStripMenuItem i=new ToolStripMenuItem(Text);
			m.Items.Add(i);
			return i;
		}
		ToolStripMenuItem Item(ToolStripMenuItem m,string Text,Keys k,EventHandler e)
		{
			ToolStripMenuItem i=new ToolStripMenuItem(Text);
			i.ShortcutKeys=k;
			i.Click+=e;
			m.DropDownItems.Add(i);
			return i;
		}
		//编辑命令只在有打开的文件时执行
		void EditItem(ToolStripMenuItem m,string Text,Keys k,EventHandler e)
		{
			Item(m,Text,k,delegate(object sender,EventArgs a) {
				if(Program.ctext!=null)
					e(sender,a);
			});
		}
		
		#endregion
		
		#region 文件
		
		//打开文件的标签页 (已经打开时切换到它), "+" 标签页保持在最后
		public void AddFile(string FilePath)
		{
			// Every page, the "+" page included, is cast to FileTabPage; a page whose ccode is
			// null is never matched.
			foreach(TabPage p in FileTab.TabPages)
			{
				FileTabPage t=(FileTabPage)p;
				if(t.ccode!=null && t.ccode.PathAndName==FilePath)
				{
					FileTab.SelectTab(t);
					t.SetCurrent();
					return;
				}
			}
			FileTabPage n=new FileTabPage(FilePath,FileTab,null);
			FileTab.TabPages.Remove(BlankTab);
			// Removing and appending the "+" page puts it back after the page just created.
			FileTab.TabPages.Add(BlankTab);
			FileTab.SelectTab(n);
			FileTab.LastSelectedTab=n;
			n.SetCurrent();
		}
		
		public void NewFile()
		{
			SaveFileDialog d=new SaveFileDialog();
			d.Filter="程序文件|*.txt;*.c;*.py|所有文件|*.*";
			if(d.ShowDialog()!=DialogResult.OK)
				return;
			// Writes an empty file, then opens it like any existing file.
			VIO.SaveTextFile(d.FileName,"");
			AppContext.AddNewFile(d.FileName);
		}
		
		public void OpenFile()
		{
			OpenFileDialog d=new OpenFileDialog();
			d.Filter="程序文件|*.txt;*.c;*.py;*.hex|所有文件|*.*";
			if(d.ShowDialog()==DialogResult.OK)
				Program.OpenFileAsType(d.FileName);
		}
		
		//把当前编辑器的文字写入文件
		public bool SaveFile()
		{
			FileTabPage t=FileTab.SelectedTab as FileTabPage;
			if(t==null || t.ctext==null)
				return false;
			// Copies the editor text into the code object before saving. Returns false when no
			// file page is selected or when Save fails.
			t.ccode.SetCode(t.ctext.Text);
			return t.ccode.Save();
		}
		
		public void CloseFile()
		{
			FileTab.CloseFile();
		}
		
		//关闭窗口前逐个关闭文件 (修改过的先询问是否保存), 取消时不关闭
		void WorkForm_FormClosing(object sender,FormClosingEventArgs e)
		{
			foreach(TabPage p in FileTab.TabPages)
			{
				FileTabPage t=(FileTabPage)p;
				if(t.ctext==null)
					continue;
				// Each page is made current before TryClose, so its save prompt applies to the
				// file on screen. The first refusal cancels closing, and later pages are not
				// asked.
				FileTab.SelectTab(t);
				t.SetCurrent();
				if(!t.TryClose())
				{
					e.Cancel=true;
					return;
				}
			}
		}
		
		#endregion
		
		#region 编译
		
		//编译命令都在界面线程上执行 (isThread=false): 编译器的步骤信息直接写入输出信息框,
		//在编译线程上写会和界面的绘制冲突 (Mono 的 RichTextBox 会在绘制时出错)
		
		//编译前保存修改, 按文件类型选择编译器
		bool BeforeBuild()
		{
			// With no current file there is nothing to save, and the build goes on.
			if(G.ccode==null || Program.ctext==null)
				return true;
			// A failed save stops the build.
			if(Program.ctext.isChanged && !SaveFile())
				return false;
			// The check ignores case: "main.PY" gives false and "main.c" gives true. ErrorListBox
			// and the compile-message window read this flag later.
			CThread.DefaultL=!G.ccode.PathAndName.ToLower().EndsWith(".py");
			return true;
		}
		
		public void Check()
		{
			if(BeforeBuild())
				ControlCenter.Check(true,false);
		}
		
		//只编译 (仿真之后控制中心仍处于仿真模式, 先取消)
		public void Compile()
		{
			if(!BeforeBuild())
				return;
			ControlCenter.SetSimMode=false;
			ControlCenter.Compile(true,false);
		}
		
		public void CompileAndDownLoad()
		{
			// Same call as Simulate, except that the last argument is false.
			if(BeforeBuild())
				ControlCenter.PyAuto(true,false,false);
		}
		
		//开始仿真; 正在仿真时停止
		public void Simulate()
		{
			// Stopping skips the save and the reset, yet PyAuto below still runs in both cases.
			if(G.SimulateMode)
				SimPanel.StopSim();
			else
			{
				if(!BeforeBuild())
					return;
				SimPanel.ResetSim();
			}
			ControlCenter.PyAuto(true,false,true);
		}
		
		//把编译生成的HEX文件交给ISP下载窗口; 其他目标文件由控制中心下载
		public void DownLoad()
		{
			string f=TargetFile.GetTargetFilePath();
			if(f==null)
			{
				AppContext.FlashBox.Run("还没有可以下载的目标文件, 请先编译");
				return;
			}
			// A .hex target, in any letter case, is written to disk if missing and then opened
			// through OpenFileAsType; any other target goes to ControlCenter.DownLoad(0).
			if(f.ToLower().EndsWith(".hex"))
			{
				if(!File.Exists(f))
					VIO.SaveTextFile(f,TargetFile.GetTargetFile(0));
				Program.OpenFileAsType(f);
			}
			else
				ControlCenter.DownLoad(0);
		}
		
		#endregion
		
		#region 扩展信息窗口
		
		void InitExtend()
		{
			扩展信息窗口=new Panel();
			扩展信息窗口.Size=new Size(320,220);
			扩展信息窗口.BorderStyle=BorderStyle.FixedSingle;
			扩展信息窗口.BackColor=Color.FromArgb(255,255,225);
			扩展信息窗口.Visible=false;
			
			labelExtendLabel=new Label();
			labelExtendLabel.Location=new Point(5,5);
			labelExtendLabel.Size=new Size(280,20);
			labelExtendLabel.Font=new Font(this.Font,FontStyle.Bold);
			扩展信息窗口.Controls.Add(labelExtendLabel);
			
			Button close=new Button();
			close.Text="×";
			close.Location=new Point(290,2);
			close.Size=new Size(25,22);
			close.Click+=delegate { 扩展信息窗口.Visible=false; };
			扩展信息窗口.Controls.Add(close);
			
			richTextBoxExtend=new RichTextBox();
			richTextBoxExtend.Location=new Point(5,28);
			richTextBoxExtend.Size=new Size(308,90);
			richTextBoxExtend.ReadOnly=true;
			扩展信息窗口.Controls.Add(richTextBoxExtend);
			
			Button[] b=new Button[9];
			for(int i=0;i<9;i++)
			{
				b[i]=new Button();
				// Three buttons per row: button i=4 sits at column 1, row 1, which is (108,146).
				b[i].Location=new Point(5+(i%3)*103,122+(i/3)*24);
				b[i].Size=new Size(100,22);
				b[i].Visible=false;
				b[i].Click+=ExtendReplace_Click;
				扩展信息窗口.Controls.Add(b[i]);
			}
			buttonExtendReplace1=b[0];buttonExtendReplace2=b[1];buttonExtendReplace3=b[2];
			buttonExtendReplace4=b[3];buttonExtendReplace5=b[4];buttonExtendReplace6=b[5];
			buttonExtendReplace7=b[6];buttonExtendReplace8=b[7];buttonExtendReplace9=b[8];
			
			label打开文件=new Label();
			label打开文件.Text="打开文件";
			label打开文件.ForeColor=Color.Blue;
			label打开文件.Location=new Point(5,195);
			label打开文件.AutoSize=true;
			label打开文件.Click+=delegate { 扩展信息窗口.Visible=false; Program.OpenFileAsType(label打开文件.Name); };
			扩展信息窗口.Controls.Add(label打开文件);
			
			模块信息按键=new Panel();
			模块信息按键.Location=new Point(200,190);
			模块信息按键.Size=new Size(115,26);
			buttonExtendButton=new Button();
			buttonExtendButton.Text="转到定义";
			buttonExtendButton.Dock=DockStyle.Fill;
			buttonExtendButton.Click+=delegate { GotoDefine(); };
			模块信息按键.Controls.Add(buttonExtendButton);
			扩展信息窗口.Controls.Add(模块信息按键);
			
			this.Controls.Add(扩展信息窗口);	//最先加入, 在其他控件的上面
		}
		
		//把 #include 行中的 $chip$ / $language$ / $run$ 换成所选的内容
		void ExtendReplace_Click(object sender,EventArgs e)
		{
			扩展信息窗口.Visible=false;
			CTextBox t=Program.ctext;
			Button b=(Button)sender;
			if(t==null)
				return;
			// Picks the first of "$chip$" or "$language$" found in the button's Name, and "$run$"
			// otherwise.
			string Mark=b.Name.IndexOf("$chip$")!=-1? "$chip$": (b.Name.IndexOf("$language$")!=-1? "$language$": "$run$");
			int Line=t.GetLineFromCharIndex(t.SelectionStart);
			// Only the first occurrence of the mark on the caret's line is replaced. With
			// "#include $chip$" and a button reading X, the line becomes "#include X"; a line
			// without the mark is left unchanged.
			int i=t.Lines[Line].IndexOf(Mark);
			if(i==-1)
				return;
			t.Select(t.GetFirstCharIndexFromLine(Line)+i,Mark.Length);
			t.SelectedText=b.Text;
		}
		
		//转到最近一次编译或检查时记录的定义处 (buttonExtendButton.Name 是单词序号)
		void GotoDefine()
		{
			扩展信息窗口.Visible=false;
			// Any failure here, from a non-numeric Name to a failed lookup, ends in the message
			// below.
			try
			{
				int w=int.Parse(buttonExtendButton.Name);
				string Path=n_UseFileList.UseFileList.GetPath(n_WordList.WordList.GetFileIndex(w));
				int Line=n_WordList.WordList.GetLine(w);
				AppContext.AddNewFile(Path);
				Program.ctext.Focus();
				Program.ctext.SelectBackLine(Line);
			}
			catch
			{
				AppContext.FlashBox.Run("找不到定义的位置, 请重新检查程序后再试");
			}
		}
		
		#endregion
	}
}
