/*
 * Shows usage examples for a module in an ExMesPanel hosted in panel2. The constructor loads the
 * full example list from a text file under the system root. Run turns a module file path into a
 * relative flag, passes it to the panel and titles the form with the example count. ResetLib swaps
 * in another list and path prefix. Closing only hides the form, so one instance can be shown again
 * by later Run calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_ExMesPanel;
using n_MyFileObject;
using n_OS;

namespace n_ExampleForm
{
	/// <summary>
	/// 模块用法示例显示窗体
	/// </summary>
	public class ExampleForm : Form
	{
	    // 图形展示面板
		public ExMesPanel GPanel;
		private SolidBrush backb;
		const int GWidth = 900;
		
		const int MesWidth = 860;
		
		private CheckBox checkBoxNew;
		private Button buttonJiMu;
		private Panel panel2;
		private Button buttonOpenLibFolder;
		private Panel panel1;
		private System.ComponentModel.IContainer components = null;

		public ExampleForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			
			GPanel = new ExMesPanel();
			
			panel2.Controls.Add(GPanel);//描述面板
			GPanel.Visible = true;
			
			
			backb = new SolidBrush(Color.WhiteSmoke);
			
			// Splitting on '\n' alone leaves any '\r' from CRLF line endings at the end of each
			// entry.
			GPanel.LibList = VIO.OpenTextFile(OS.SystemRoot + @"example\example.txt").Split('\n');
		}
		
		public void ShowOpenCheck()
		{
			checkBoxNew.Visible = true;
		}
		
		public void ResetLib(string lib,string PrePath)
		{
			GPanel.LibList = lib.Split('\n');
			GPanel.PrePath = PrePath;
		}
		
		// 主要接口
		public void Run(MyFileObject cm)
		{
			// Removes as many leading characters as OS.ModuleLibPath has, so the macro path must
			// start with that library path; a shorter path throws ArgumentOutOfRangeException.
			Run(cm.MacroFilePath.Remove(0,OS.ModuleLibPath.Length));
		}
		
		public void Run(string flag)
		{
			GPanel.SetMes(flag);
			if(GPanel.ModList != null)
				Text = "模块用法示例 (一共" + GPanel.ModList.Length + "个示例)";
			else
				Text = "此模块暂无示例";
			// Scroll goes back to the top and the width is synced before the redraw, so each
			// module's examples start at the top.
			GPanel.StartY = 0;
			GPanel.GWidth = Width;
			GPanel.Invalidate();
			Visible = true;		
			GPanel.Focus();
		}

		// 当点击关闭按钮时
	    void UnitLibFormFormClosing(object sender, FormClosingEventArgs e)
	    {
	        // Cancelling keeps the form and its panel alive for reuse; the window is only hidden.
	        e.Cancel = true;
	        Visible = false;
	    }
		
        void DescriptionFormSizeChanged(object sender, EventArgs e)
        {
            // GPanel is assigned only after InitializeComponent returns, so a size change before
            // that must be ignored.
            if(GPanel != null)
            {
            	GPanel.GWidth = Width;
	            GPanel.Invalidate();
            }
        }
        void ButtonOpenLibFolderClick(object sender, EventArgs e)
        {
        	string ExampleFile = OS.SystemRoot + @"example\应用类示例";
        	// "/Select, path" makes Explorer open the parent folder with that item highlighted.
        	string Arg = string.Format("/Select, {0}", ExampleFile);
        	System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Explorer.exe", Arg));
        }

        void ButtonJiMuClick(object sender, EventArgs e)
        {
        	string ExampleFile = OS.SystemRoot + @"arduino-ext\2路马达扩展"  ;
        	string Arg = string.Format("/Select, {0}", ExampleFile);
        	System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Explorer.exe", Arg));
        }
        
        void CheckBoxNewCheckedChanged(object sender, EventArgs e)
        {
        	// The flag is only pushed when the box changes; the designer starts the box checked.
        	GPanel.NewFormOpen = checkBoxNew.Checked;
        }
        
        protected override void Dispose(bool disposing)
        {
        	if (disposing) {
        		if (components != null) {
        			components.Dispose();
        		}
        	}
        	base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExampleForm));
        	this.panel1 = new System.Windows.Forms.Panel();
        	this.checkBoxNew = new System.Windows.Forms.CheckBox();
        	this.buttonJiMu = new System.Windows.Forms.Button();
        	this.buttonOpenLibFolder = new System.Windows.Forms.Button();
        	this.panel2 = new System.Windows.Forms.Panel();
        	this.panel1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// panel1
        	// 
        	this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(170)))), ((int)(((byte)(221)))), ((int)(((byte)(174)))));
        	this.panel1.Controls.Add(this.checkBoxNew);
        	this.panel1.Controls.Add(this.buttonJiMu);
        	this.panel1.Controls.Add(this.buttonOpenLibFolder);
        	resources.ApplyResources(this.panel1, "panel1");
        	this.panel1.Name = "panel1";
        	// 
        	// checkBoxNew
        	// 
        	this.checkBoxNew.Checked = true;
        	this.checkBoxNew.CheckState = System.Windows.Forms.CheckState.Checked;
        	resources.ApplyResources(this.checkBoxNew, "checkBoxNew");
        	this.checkBoxNew.Name = "checkBoxNew";
        	this.checkBoxNew.UseVisualStyleBackColor = true;
        	this.checkBoxNew.CheckedChanged += new System.EventHandler(this.CheckBoxNewCheckedChanged);
        	// 
        	// buttonJiMu
        	// 
        	this.buttonJiMu.BackColor = System.Drawing.Color.CornflowerBlue;
        	resources.ApplyResources(this.buttonJiMu, "buttonJiMu");
        	this.buttonJiMu.ForeColor = System.Drawing.Color.WhiteSmoke;
        	this.buttonJiMu.Name = "buttonJiMu";
        	this.buttonJiMu.UseVisualStyleBackColor = false;
        	this.buttonJiMu.Click += new System.EventHandler(this.ButtonJiMuClick);
        	// 
        	// buttonOpenLibFolder
        	// 
        	this.buttonOpenLibFolder.BackColor = System.Drawing.Color.MediumSeaGreen;
        	resources.ApplyResources(this.buttonOpenLibFolder, "buttonOpenLibFolder");
        	this.buttonOpenLibFolder.ForeColor = System.Drawing.Color.WhiteSmoke;
        	this.buttonOpenLibFolder.Name = "buttonOpenLibFolder";
        	this.buttonOpenLibFolder.UseVisualStyleBackColor = false;
        	this.buttonOpenLibFolder.Click += new System.EventHandler(this.ButtonOpenLibFolderClick);
        	// 
        	// panel2
        	// 
        	resources.ApplyResources(this.panel2, "panel2");
        	this.panel2.Name = "panel2";
        	// 
        	// ExampleForm
        	// 
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.BackColor = System.Drawing.Color.White;
        	this.Controls.Add(this.panel2);
        	this.Controls.Add(this.panel1);
        	this.Name = "ExampleForm";
        	this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnitLibFormFormClosing);
        	this.SizeChanged += new System.EventHandler(this.DescriptionFormSizeChanged);
        	this.panel1.ResumeLayout(false);
        	this.ResumeLayout(false);
        }
	}
}
