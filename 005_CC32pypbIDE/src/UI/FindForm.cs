/*
 * A find/replace window that acts on whatever editor App.Program.FindTextBox currently returns.
 * The case checkbox switches every comparison between Ordinal and OrdinalIgnoreCase. Replace
 * relies on FindNext leaving the match selected, while ReplaceAll walks the text itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace n_FindForm
{
	//查找和替换: 作用于当前编辑器 (App.Program.FindTextBox)
	public class FindForm : Form
	{
		public TextBox textBoxFind;
		public TextBox textBoxReplace;
		public CheckBox checkBoxCase;
		
		public FindForm()
		{
			this.Text="查找和替换";
			this.FormBorderStyle=FormBorderStyle.FixedToolWindow;
			this.ClientSize=new Size(360,110);
			this.StartPosition=FormStartPosition.CenterScreen;
			this.ShowInTaskbar=false;
			
			textBoxFind=AddTextBox("查找:",10);
			textBoxReplace=AddTextBox("替换为:",40);
			
			checkBoxCase=new CheckBox();
			checkBoxCase.Text="区分大小写";
			checkBoxCase.Location=new Point(70,70);
			checkBoxCase.Checked=true;
			this.Controls.Add(checkBoxCase);
			
			AddButton("查找下一个",270,8).Click+=delegate { FindNext(); };
			AddButton("替换",270,38).Click+=delegate { Replace(); };
			AddButton("全部替换",270,68).Click+=delegate { ReplaceAll(); };
			
			n_FormSet.FormSet.HideOnClose(this);
		}
		
		TextBox AddTextBox(string Label,int y)
		{
			Label l=new Label();
			l.Text=Label;
			l.Location=new Point(10,y+3);
			l.AutoSize=true;
			this.Controls.Add(l);
			TextBox t=new TextBox();
			t.Location=new Point(70,y);
			t.Width=190;
			this.Controls.Add(t);
			return t;
		}
		
		Button AddButton(string Text,int x,int y)
		{
			Button b=new Button();
			b.Text=Text;
			b.Location=new Point(x,y);
			b.Width=80;
			this.Controls.Add(b);
			return b;
		}
		
		//打开查找窗口, 用编辑器中选中的文字作为查找内容
		public void Run()
		{
			RichTextBox r=App.Program.FindTextBox;
			// Prefills the search box only from a single-line selection.
			if(r!=null && r.SelectionLength>0 && r.SelectedText.IndexOf('\n')==-1)
				textBoxFind.Text=r.SelectedText;
			this.Show();
			this.Activate();
		}
		
		//从光标处向后查找, 到末尾后从头开始; 找到时选中它
		public bool FindNext()
		{
			RichTextBox r=App.Program.FindTextBox;
			string s=textBoxFind.Text;
			if(r==null || s=="")
				return false;
			StringComparison c=checkBoxCase.Checked? StringComparison.Ordinal: StringComparison.OrdinalIgnoreCase;
			// Searching from the end of the selection makes repeated calls move forward. In "abab"
			// with "ab" selected at 0, the next match is at 2, and the one after that wraps around
			// to 0.
			int start=r.SelectionStart+r.SelectionLength;
			// IndexOf throws when start exceeds the text length, so that case goes straight to the
			// wrap-around search.
			int i=start<=r.Text.Length? r.Text.IndexOf(s,start,c): -1;
			if(i==-1)
				i=r.Text.IndexOf(s,0,c);
			if(i==-1)
			{
				AppContext.FlashBox.Run("没有找到: "+s);
				return false;
			}
			r.Select(i,s.Length);
			r.ScrollToCaret();
			return true;
		}
		
		//选中的正是查找内容时替换它, 然后找下一个
		public void Replace()
		{
			RichTextBox r=App.Program.FindTextBox;
			if(r==null)
				return;
			StringComparison c=checkBoxCase.Checked? StringComparison.Ordinal: StringComparison.OrdinalIgnoreCase;
			// The first click only finds a match; replacing happens once the selection equals the
			// search text.
			if(r.SelectionLength>0 && string.Equals(r.SelectedText,textBoxFind.Text,c))
				r.SelectedText=textBoxReplace.Text;
			FindNext();
		}
		
		//替换全部, 返回替换的个数
		public int ReplaceAll()
		{
			RichTextBox r=App.Program.FindTextBox;
			string s=textBoxFind.Text;
			if(r==null || s=="")
				return 0;
			StringComparison c=checkBoxCase.Checked? StringComparison.Ordinal: StringComparison.OrdinalIgnoreCase;
			int n=0;
			int i=r.Text.IndexOf(s,0,c);
			while(i!=-1)
			{
				r.Select(i,s.Length);
				r.SelectedText=textBoxReplace.Text;
				n++;
				// Resumes after the inserted text, so a replacement that contains the search text,
				// such as "a" replaced with "aa", is not matched again.
				i=r.Text.IndexOf(s,i+textBoxReplace.Text.Length,c);
			}
			return n;
		}
	}
}
