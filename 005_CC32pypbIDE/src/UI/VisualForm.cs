/*
 * A form that is never shown and only owns the editor's right-click menu. Each item forwards to
 * the current App.Program.ctext, and the wrapper in Add skips the action when no editor is open.
 */
using System;
using System.Windows.Forms;
using App;

namespace n_VisualForm
{
	//放置编辑器右键菜单的窗体 (不显示), 每个文件的编辑器都使用这个菜单
	public class VisualForm : Form
	{
		public ContextMenuStrip contextM;
		
		public VisualForm()
		{
			this.ShowInTaskbar=false;
			contextM=new ContextMenuStrip();
			Add("撤销",delegate { Program.ctext.Undone(); });
			Add("重做",delegate { Program.ctext.Redone(); });
			contextM.Items.Add(new ToolStripSeparator());
			Add("剪切",delegate { Program.ctext.CutSelection(); });
			Add("复制",delegate { Program.ctext.SCopy(); });
			Add("粘贴",delegate { Program.ctext.SPaste(); });
			Add("全选",delegate { Program.ctext.SSelectAll(); });
			contextM.Items.Add(new ToolStripSeparator());
			Add("注释/取消注释",delegate { Program.ctext.TurnNoteAndCode(); });
			Add("格式化",delegate { Program.ctext.FormatCode(); });
			Add("查找和替换",delegate { Program.FindBox.Run(); });
		}
		
		void Add(string Text,EventHandler e)
		{
			ToolStripMenuItem m=new ToolStripMenuItem(Text);
			// Program.ctext is checked at click time, so this menu, built once, follows whichever
			// file is current.
			m.Click+=delegate(object sender,EventArgs a) {
				if(Program.ctext!=null)
					e(sender,a);
			};
			contextM.Items.Add(m);
		}
	}
}
