/*
 * Shows the last build's output in its own read-only window. Run gathers the output box text, the
 * error list when there are errors, and CThread.PyList when DefaultL is false, then shows the
 * form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_OutputBox;

namespace n_CompileMessageForm
{
	//编译信息窗口: 在单独的窗口里显示最近一次编译的输出信息和错误
	public class CompileMessageForm : Form
	{
		RichTextBox MesText;
		
		public CompileMessageForm()
		{
			this.Text="编译信息";
			this.ClientSize=new Size(500,300);
			this.StartPosition=FormStartPosition.CenterScreen;
			this.ShowInTaskbar=false;
			
			MesText=new RichTextBox();
			MesText.Dock=DockStyle.Fill;
			MesText.ReadOnly=true;
			MesText.BackColor=Color.White;
			this.Controls.Add(MesText);
			
			n_FormSet.FormSet.HideOnClose(this);
		}
		
		public void Run()
		{
			string s=OutputBox.OText.Text;
			if(n_ET.ET.isErrors())
				s+="\n"+n_ET.ET.Show();
			if(!n_ControlCenter.n_CThread.CThread.DefaultL && n_ControlCenter.n_CThread.CThread.PyList!=null)
				s+="\n"+n_ControlCenter.n_CThread.CThread.PyList;
			MesText.Text=s;
			this.Show();
			this.Activate();
		}
	}
}
